/*
 * Serializes an entity to JSON and encrypts it with a key derived from a fresh GUID. The result is
 * posted through CertRest.DoCommitData, with the GetMD5 result of the plain JSON as p1 and the
 * GUID in Base64 as p2.
 */
using System;
using System.Text;
using MessageObject.DateBean;
using Newtonsoft.Json;
using MessageObject.Helpers;

namespace MessageObject
{
    public class CommitData
    {
        public static void CollectData(CommitDataEnity content)
        {
            string commitData = JsonConvert.SerializeObject(content);
            string commitData_md5 = TripleDES4CA.GetMD5(commitData);
            // A new GUID on each call gives each upload a different encryption key.
            Guid key = Guid.NewGuid();
            string tokenKey = Encoding.UTF8.GetString(GuidEncoding.GuidTokenEncoder.EncodeToToken(key, 255));
            string guidBase64 = GuidEncoding.GuidTokenEncoder.GuidToBase64(key);
            string commitData_new = TripleDES4CA.Encrypt3DES(commitData, tokenKey);
            string postData = "data=" + commitData_new + "&p1=" + commitData_md5 + "&p2=" + guidBase64 + "&p3=1";
            CertRest.DoCommitData(postData);
        }
    }
}
