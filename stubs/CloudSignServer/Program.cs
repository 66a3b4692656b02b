// Stand-in for the cloud signing server that CloudServer (001_DraroLio) talks to. It cannot be had
// here, so this small console program does its work for real on 127.0.0.1: users given on the
// command line, each with a key pair, a certificate that this server issues and a drawn seal;
// cloud PKCS#7 signing of a digest; sign records; SMS codes (printed on the console); seal upload;
// and an RFC 3161 timestamp responder at /tsa. It answers the paths that ServerURLConfig builds,
// under /esign and /tgsign, with <outDatas> XML.
//
//   mono CloudSignServer.exe PORT [--user MOBILE:PASSWORD]...
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.Utilities.Collections;
using Org.BouncyCastle.X509;
using Attribute = Org.BouncyCastle.Asn1.Cms.Attribute;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;

class Program
{
    class Seal
    {
        public string Sid, CertId, Data;
        public int Type;
    }

    class User
    {
        public string Mobile, Password, CertB64, CertId;
        /// <summary>The last code sent by SMS, which a check takes as well as the password.</summary>
        public string Code;
        public AsymmetricKeyParameter Key;
        public X509Certificate Cert;
        public List<Seal> Seals = new List<Seal>();
    }

    static readonly SecureRandom random = new SecureRandom();
    static readonly Dictionary<string, User> users = new Dictionary<string, User>();
    static readonly Dictionary<string, string> signLogs = new Dictionary<string, string>();
    static AsymmetricCipherKeyPair caKeys, tsaKeys;
    static X509Certificate caCert, tsaCert;
    static int serial, sealCount, signCount;

    static int Main(string[] args)
    {
        int port;
        if (args.Length == 0 || !int.TryParse(args[0], out port))
        {
            Console.Error.WriteLine("usage: CloudSignServer.exe PORT [--user MOBILE:PASSWORD]...");
            return 1;
        }
        caKeys = NewKeys();
        caCert = Issue("CN=CloudSignServer stand-in CA", caKeys.Public, caKeys.Private, caKeys.Public, null);
        tsaKeys = NewKeys();
        tsaCert = Issue("CN=CloudSignServer stand-in TSA", tsaKeys.Public, caKeys.Private, caKeys.Public, KeyPurposeID.id_kp_timeStamping);
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            string[] user = args[i + 1].Split(new[] { ':' }, 2);
            if (args[i] == "--user" && user.Length == 2)
            {
                CreateUser(user[0], user[1]);
            }
        }

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("listening on http://127.0.0.1:" + port + "/ with " + users.Count + " users");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                Reply(context, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
            }
        }
    }

    static AsymmetricCipherKeyPair NewKeys()
    {
        RsaKeyPairGenerator generator = new RsaKeyPairGenerator();
        generator.Init(new KeyGenerationParameters(random, 2048));
        return generator.GenerateKeyPair();
    }

    static X509Certificate Issue(string subject, AsymmetricKeyParameter publicKey, AsymmetricKeyParameter issuerKey,
        AsymmetricKeyParameter issuerPublic, KeyPurposeID purpose)
    {
        X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
        generator.SetSerialNumber(BigInteger.ValueOf(++serial));
        generator.SetIssuerDN(new X509Name("CN=CloudSignServer stand-in CA"));
        generator.SetSubjectDN(new X509Name(subject));
        generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
        generator.SetNotAfter(DateTime.UtcNow.AddYears(2));
        generator.SetPublicKey(publicKey);
        if (purpose != null)
        {
            generator.AddExtension(X509Extensions.ExtendedKeyUsage, true, new ExtendedKeyUsage(purpose));
        }
        return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", issuerKey));
    }

    static User CreateUser(string mobile, string password)
    {
        AsymmetricCipherKeyPair keys = NewKeys();
        User user = new User { Mobile = mobile, Password = password, Key = keys.Private };
        user.Cert = Issue("CN=" + mobile, keys.Public, caKeys.Private, caKeys.Public, null);
        user.CertB64 = Convert.ToBase64String(user.Cert.GetEncoded());
        user.CertId = user.Cert.SerialNumber.ToString();
        user.Seals.Add(NewSeal(user, 1, DrawSeal(mobile)));
        users[mobile] = user;
        return user;
    }

    static Seal NewSeal(User user, int type, string png)
    {
        return new Seal { Sid = "seal" + (++sealCount), CertId = user.CertId, Type = type, Data = png };
    }

    /// <summary>A red ring with the user's mobile inside, as base64 PNG.</summary>
    static string DrawSeal(string mobile)
    {
        using (Bitmap bitmap = new Bitmap(120, 120))
        using (Graphics graphics = Graphics.FromImage(bitmap))
        using (Pen pen = new Pen(Color.Red, 5))
        using (Font font = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold))
        using (MemoryStream png = new MemoryStream())
        {
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.DrawEllipse(pen, 4, 4, 111, 111);
            StringFormat center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            graphics.DrawString(mobile, font, Brushes.Red, new RectangleF(0, 0, 120, 120), center);
            bitmap.Save(png, ImageFormat.Png);
            return Convert.ToBase64String(png.ToArray());
        }
    }

    static void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        byte[] body;
        using (MemoryStream input = new MemoryStream())
        {
            context.Request.InputStream.CopyTo(input);
            body = input.ToArray();
        }
        if (path == "/tsa")
        {
            Reply(context, 200, "application/timestamp-reply", Timestamp(body));
            return;
        }
        if (!path.StartsWith("/esign/rest/") && !path.StartsWith("/tgsign/rest/") || !path.Contains("!"))
        {
            Reply(context, 404, "text/plain", Encoding.UTF8.GetBytes("not found"));
            return;
        }
        XmlDocument request = new XmlDocument { XmlResolver = null };
        request.LoadXml(Encoding.UTF8.GetString(body));
        string method = path.Substring(path.IndexOf('!') + 1).Replace(".xml", "");
        StringBuilder output = new StringBuilder();
        int retcode = Handle(method, request, output);
        Console.WriteLine(path + " -> " + retcode);
        Reply(context, 200, "text/xml; charset=UTF-8", Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"UTF-8\"?><outDatas><retcode>"
            + retcode + "</retcode>" + output + "</outDatas>"));
    }

    static void Reply(HttpListenerContext context, int status, string type, byte[] body)
    {
        context.Response.StatusCode = status;
        context.Response.ContentType = type;
        context.Response.ContentLength64 = body.Length;
        context.Response.KeepAlive = false;
        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }

    static string In(XmlDocument request, string name)
    {
        XmlNodeList nodes = request.GetElementsByTagName(name);
        return nodes.Count > 0 ? nodes[0].InnerText.Trim() : "";
    }

    /// <summary>0, or 1 for an unknown account and 2 for a wrong password.</summary>
    static int CheckUser(XmlDocument request, out User user)
    {
        if (!users.TryGetValue(In(request, "account"), out user))
        {
            return 1;
        }
        string password = In(request, "password");
        return user.Password == password || user.Code == password ? 0 : 2;
    }

    static User ByCert(string certB64)
    {
        return users.Values.FirstOrDefault(u => u.CertB64 == certB64);
    }

    static void AppendSeals(StringBuilder output, IEnumerable<Seal> seals)
    {
        output.Append("<seallist>");
        foreach (Seal seal in seals)
        {
            output.Append("<seal><sid>").Append(seal.Sid).Append("</sid><certId>").Append(seal.CertId)
                .Append("</certId><type>").Append(seal.Type).Append("</type><data>").Append(seal.Data).Append("</data></seal>");
        }
        output.Append("</seallist>");
    }

    /// <summary>
    /// Does the endpoint's work, writes its answer's elements into output and returns its retcode;
    /// 9 for a request that cannot be served.
    /// </summary>
    static int Handle(string method, XmlDocument request, StringBuilder output)
    {
        User user;
        int check;
        string id;
        switch (method)
        {
            case "SOF_CreateUser":
                string mobile = In(request, "mobile").Length > 0 ? In(request, "mobile") : In(request, "account");
                if (mobile.Length == 0 || !mobile.All(char.IsDigit))
                {
                    return 1;
                }
                if (users.ContainsKey(mobile))
                {
                    return 2;
                }
                CreateUser(mobile, In(request, "password"));
                return 0;
            case "SOF_GetCloudCert":
                check = CheckUser(request, out user);
                if (check == 0)
                {
                    output.Append("<Cert>").Append(user.CertB64).Append("</Cert>");
                }
                return check;
            case "SOF_GetCertSeals":
                user = ByCert(In(request, "userCert"));
                if (user == null)
                {
                    return 1;
                }
                AppendSeals(output, user.Seals);
                return 0;
            case "SOF_UploadCertSeal":
                user = ByCert(In(request, "userCert"));
                if (user == null)
                {
                    return 1;
                }
                string image = In(request, "image");
                using (Image.FromStream(new MemoryStream(Convert.FromBase64String(image))))
                {
                }
                // An image not kept (isSave 0) serves this signing only: the answer lists it alone.
                Seal seal = NewSeal(user, 2, image);
                if (In(request, "isSave") == "1")
                {
                    user.Seals.Add(seal);
                }
                AppendSeals(output, new[] { seal });
                return 0;
            case "SOF_SignDataByCloud":
                check = CheckUser(request, out user);
                if (check == 0)
                {
                    byte[] signedData = SignDigest(user, Convert.FromBase64String(In(request, "inData")));
                    output.Append("<SignedData>").Append(Convert.ToBase64String(signedData)).Append("</SignedData>");
                }
                return check;
            case "SOF_AddSignLog":
                id = "sign" + (++signCount);
                signLogs[id] = request.OuterXml;
                output.Append("<signID>").Append(id).Append("</signID>");
                return 0;
            case "SOF_UpdateSignLog":
                id = In(request, "signID");
                if (!signLogs.ContainsKey(id))
                {
                    return 9;
                }
                signLogs[id] = request.OuterXml;
                output.Append("<signID>").Append(id).Append("</signID>");
                return 0;
            case "SOF_SendPwdMsg":
                if (!users.TryGetValue(In(request, "telephone"), out user))
                {
                    return 1;
                }
                user.Code = random.Next(100000, 1000000).ToString();
                Console.WriteLine("SMS to " + user.Mobile + ": code " + user.Code);
                return 0;
            default:
                return 9;
        }
    }

    /// <summary>
    /// Puts the given digest in as the messageDigest attribute, in place of the digest of the
    /// (empty) content, so that the signature covers the content the client hashed.
    /// </summary>
    class DigestAttributes : CmsAttributeTableGenerator
    {
        private readonly byte[] digest;

        public DigestAttributes(byte[] digest)
        {
            this.digest = digest;
        }

        public AttributeTable GetAttributes(IDictionary<CmsAttributeTableParameter, object> parameters)
        {
            Asn1EncodableVector attributes = new Asn1EncodableVector();
            attributes.Add(new Attribute(CmsAttributes.ContentType, new DerSet((DerObjectIdentifier)parameters[CmsAttributeTableParameter.ContentType])));
            attributes.Add(new Attribute(CmsAttributes.SigningTime, new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(DateTime.UtcNow))));
            attributes.Add(new Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(digest))));
            return new AttributeTable(attributes);
        }
    }

    /// <summary>A detached PKCS#7 over the digest, signed with the user's key, carrying the user's certificate.</summary>
    static byte[] SignDigest(User user, byte[] digest)
    {
        CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
        generator.AddSignerInfoGenerator(new SignerInfoGeneratorBuilder()
            .WithSignedAttributeGenerator(new DigestAttributes(digest))
            .Build(new Asn1SignatureFactory("SHA256WITHRSA", user.Key), user.Cert));
        generator.AddCertificates(CollectionUtilities.CreateStore(new[] { user.Cert }));
        return generator.Generate(new CmsProcessableByteArray(new byte[0]), false).GetEncoded();
    }

    /// <summary>RFC 3161: a timestamp token over the request's imprint, signed by this server's TSA key.</summary>
    static byte[] Timestamp(byte[] query)
    {
        TimeStampRequest request = new TimeStampRequest(query);
        TimeStampTokenGenerator tokens = new TimeStampTokenGenerator(tsaKeys.Private, tsaCert, Org.BouncyCastle.Asn1.Nist.NistObjectIdentifiers.IdSha256.Id, "1.2.3.4.1");
        tokens.SetCertificates(CollectionUtilities.CreateStore(new[] { tsaCert }));
        TimeStampResponseGenerator responses = new TimeStampResponseGenerator(tokens, TspAlgorithms.Allowed);
        return responses.Generate(request, BigInteger.ValueOf(DateTime.UtcNow.Ticks), DateTime.UtcNow).GetEncoded();
    }
}
