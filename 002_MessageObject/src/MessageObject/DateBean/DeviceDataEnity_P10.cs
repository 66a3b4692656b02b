/*
 * Extends the device data with one more string property, CertificateRequest.
 */
namespace MessageObject.DateBean
{
    public class DeviceDataEnity_P10 : DeviceDataEnity
    {
        string _certificateRequest;

        public string CertificateRequest { get => _certificateRequest; set => _certificateRequest = value; }
    }
}
