/*
 * Tests the crypto helpers and the tokens built on them: TripleDES4CA with an instance key or a
 * static key of any length, Mac's URL-safe HMAC-SHA1 signing, TokenAuth tokens with an expiry, and
 * GuidTokenEncoder's key bytes. It also covers CertRest and CommitData, which post tokens and
 * encrypted data to a served endpoint. Field reads one form field back out of a recorded request.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using GuidEncoding;
using MessageObject;
using MessageObject.DateBean;
using MessageObject.Helpers;
using MessageObject.Util;
using TokenGeneration;
using Xunit;

public class CryptoTokenTests : LibraryTest
{
    [Fact]
    public void TripleDES4CARoundTripsWithBothKeyForms()
    {
        // The instance form takes a 24-character key, the length of a three-key Triple DES key.
        // The static Encrypt3DES and Decrypt3DES accept a key of any length.
        TripleDES4CA des = new TripleDES4CA("0123456789abcdefghijklmn");
        string sealed1 = des.EncryptionStringData("cert data");
        Assert.Equal("cert data", des.DecryptionStringdata(sealed1));

        string sealed2 = TripleDES4CA.Encrypt3DES("{\"deviceNum\":\"1\"}", "any length key");
        Assert.Equal("{\"deviceNum\":\"1\"}", TripleDES4CA.Decrypt3DES(sealed2, "any length key"));
        // Input that is not base64 decrypts to an empty string rather than throwing.
        Assert.Equal("", TripleDES4CA.Decrypt3DES("not base64 %", "any length key"));
        Assert.Equal("{\"name\":\"北京公司\"}", TripleDES4CA.Decrypt3DES(TripleDES4CA.Encrypt3DES("{\"name\":\"北京公司\"}", "k"), "k"));
        // The digest comes back as 32 lowercase hex digits.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", TripleDES4CA.GetMD5("abc"));
    }

    [Fact]
    public void MacSignsWithUrlSafeHmacSha1()
    {
        Mac mac = new Mac("ak", Encoding.UTF8.GetBytes("key"));
        Assert.Equal("3nybhbi3iqa8ino29wqQcBydtNk=", mac._sign(Encoding.UTF8.GetBytes("The quick brown fox jumps over the lazy dog")));
        // base64 of 0xFB 0xFF is "+/8=", which goes URL-safe.
        Assert.EndsWith("@-_8=", mac.SignWithData(new byte[] { 0xFB, 0xFF }));
        Assert.StartsWith("ak@", mac.SignWithData(new byte[] { 1 }));
    }

    [Fact]
    public void TokenAuthChecksSignatureAndExpiry()
    {
        Mac mac = new Mac("ak", Encoding.UTF8.GetBytes("secret"));
        string token = TokenAuth.CreateToken(mac, 300);
        string[] parts = token.Split('@');

        Assert.True(TokenAuth.Check(token, "secret"));
        Assert.False(TokenAuth.Check(token, "other"));
        // This keeps the first two parts but swaps in the encoded data of another value, so the
        // signature no longer covers what the token carries.
        Assert.False(TokenAuth.Check(parts[0] + "@" + parts[1] + "@" + mac.SignWithData(Encoding.UTF8.GetBytes("9999999999")).Split('@')[2], "secret"));
        // A negative lifetime makes the token already expired when it is checked.
        Assert.False(TokenAuth.Check(TokenAuth.CreateToken(mac, -10), "secret"));
        // Dropping the access key part, or leaving it empty, fails the check too.
        Assert.False(TokenAuth.Check(parts[1] + "@" + parts[2], "secret"));
        Assert.False(TokenAuth.Check("@" + parts[1] + "@" + parts[2], "secret"));
    }

    [Fact]
    public void TokenFactorySignsWithTheTablesKeyAndSecret()
    {
        // The table supplies both the access key and the secret that the token is signed with.
        Table("5826=access", "5878=table secret");

        string token = TokenFactory.CreateAuthToken();

        Assert.StartsWith("access@", token);
        Assert.True(TokenAuth.Check(token, "table secret"));
    }

    [Fact]
    public void GuidTokenEncoderPicksOddBytesFromTheEndWithTheHighBitCleared()
    {
        Guid guid = new Guid(new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15 });

        // With 0, the expected bytes are those at indexes 15, 13, ..., 1, unchanged. With 255,
        // each expected byte is that byte XOR 255 with bit 7 cleared, so 15 gives 240 and then
        // 112.
        Assert.Equal(new byte[] { 112, 114, 116, 118, 120, 122, 124, 126 }, GuidTokenEncoder.EncodeToToken(guid, 255));
        Assert.Equal(new byte[] { 15, 13, 11, 9, 7, 5, 3, 1 }, GuidTokenEncoder.EncodeToToken(guid, 0));
        Assert.Equal("AAECAwQFBgcICQoLDA0ODw==", GuidTokenEncoder.GuidToBase64(guid));
    }

    private static string Field(string posted, string name)
    {
        // A recorded request reads "METHOD content-type body". The third space-separated part is
        // split on '&' and then only on the first '=', so in "POST t a=1&b=x=y" the field b is
        // "x=y".
        return posted.Split(' ')[2].Split('&').Select(p => p.Split(new[] { '=' }, 2)).First(p => p[0] == name)[1];
    }

    [Fact]
    public void CertRestPostsTokenAndSealedDataAndCommitDataSealsWithTheKeyInP2()
    {
        // Key and the two URLs are private static fields of CertRest. Reflection reads and sets
        // them so the requests go to the local server.
        FieldInfo certRest(string name) => typeof(CertRest).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
        string key = (string)certRest("Key").GetValue(null);
        // The served answer is encrypted with CertRest's own key, and DoCertUpdate returns it
        // decrypted.
        certRest("certUpdateUrl").SetValue(null, Serve(200, "text/plain", TripleDES4CA.Encrypt3DES("{\"code\":\"0\"}", key), out var update));
        new Ini().SetValue(CONTAST.OtherInfo, "CertRestAppSecret", "deployed secret");

        Assert.Equal("{\"code\":\"0\"}", CertRest.DoCertUpdate("updateCert", "{\"sn\":\"01AB\"}"));
        Assert.True(TokenAuth.Check(Uri.UnescapeDataString(Field(update.Result, "access_token")), "deployed secret"));
        Assert.Equal("{\"sn\":\"01AB\"}", TripleDES4CA.Decrypt3DES(Uri.UnescapeDataString(Field(update.Result, "data")), key));

        certRest("commitDataUrl").SetValue(null, Serve(200, "text/plain", "", out var commit));
        CommitData.CollectData(new DeviceDataEnity { deviceNum = "D1", dogNum = "G2" });
        // The data key comes from p2. Its base64 holds a Guid, and that Guid's EncodeToToken bytes
        // with 255, read as UTF-8, form the 3DES key.
        string text = TripleDES4CA.Decrypt3DES(Field(commit.Result, "data"),
            Encoding.UTF8.GetString(GuidTokenEncoder.EncodeToToken(new Guid(Convert.FromBase64String(Field(commit.Result, "p2"))), 255)));
        Assert.Contains("\"deviceNum\":\"D1\",\"signatureCert\":null,\"dogNum\":\"G2\"", text);
        // p1 is the MD5 of the decrypted JSON, and p3 is "1" here.
        Assert.Equal(TripleDES4CA.GetMD5(text), Field(commit.Result, "p1"));
        Assert.Equal("1", Field(commit.Result, "p3"));
    }
}
