namespace MessageObject.Helpers
{
    /// <summary>
    /// Section names of Config.ini.
    /// </summary>
    public class CONTAST
    {
        public const string OtherParam = "OtherParam";
        public const string TrueWebAddressSet = "TrueWebAddressSet";
        public const string GetLoginWebAddress = "GetLoginWebAddress";
        public const string CheckControls = "CheckControls";
        public const string SpecialSignature = "SpecialSignature";
        public const string Versions = "Versions";
        public const string OtherInfo = "OtherInfo";
        public const string OpenBidAddressSet = "OpenBidAddressSet";
    }
}
