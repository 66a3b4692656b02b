namespace MessageObject.DateBean
{
    /// <summary>
    /// The data that CommitData collects; DeviceDataEnity carries the fields.
    /// </summary>
    public class CommitDataEnity
    {
    }
}
