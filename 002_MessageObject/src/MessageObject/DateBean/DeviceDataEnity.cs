/*
 * Adds five device and certificate string properties to the data that CommitData serializes.
 */
namespace MessageObject.DateBean
{
    public class DeviceDataEnity : CommitDataEnity
    {
        string _deviceNum;
        string _signatureCert;
        string _dogNum;
        string _encryptionCert;
        string _distinguishedName;

        /// <summary>
        /// Json.NET writes these public properties under their declared names, so the JSON keys
        /// keep this mixed casing, deviceNum beside DistinguishedName; the private fields are not
        /// written.
        /// </summary>
        public string deviceNum { get => _deviceNum; set => _deviceNum = value; }
        public string signatureCert { get => _signatureCert; set => _signatureCert = value; }
        public string dogNum { get => _dogNum; set => _dogNum = value; }
        public string encryptionCert { get => _encryptionCert; set => _encryptionCert = value; }
        public string DistinguishedName { get => _distinguishedName; set => _distinguishedName = value; }
    }
}
