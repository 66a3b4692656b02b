/*
 * Runs Control's cloud signing calls against the CloudSignServer program. SignServer starts that
 * program under mono on a free loopback port with two users and collects its console lines.
 * SigningTests shares one such server across all its tests as an xUnit class fixture. Before each
 * test, the constructor points Control at that port and writes a fresh two-page contract.pdf,
 * which the test signs and then reads back through Control.SignatureInfo and iTextSharp. Checks of
 * what the server did go through its console lines, which give each request path with its retcode
 * and print each SMS code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using DraroLio.tgpdfsign.config;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

/// <summary>
/// Starts stubs/CloudSignServer on a free loopback port with two users, for the signing tests.
/// </summary>
public class SignServer : IDisposable
{
    public readonly int Port;
    public readonly List<string> Log = new List<string>();
    private readonly Process process;

    public SignServer()
    {
        // Binding port 0 lets the OS pick a free port. The listener is then stopped so that the
        // server process can bind the same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string bin = Path.GetDirectoryName(typeof(SignServer).Assembly.Location);
        // From tests/DraroLio.Tests/bin/Debug/net48, the five steps up reach the root, and
        // Parent.Name gives Debug. So the server runs from
        // stubs/CloudSignServer/bin/Debug/net48/CloudSignServer.exe.
        string exe = Path.GetFullPath(Path.Combine(bin, "../../../../../stubs/CloudSignServer/bin",
            new DirectoryInfo(bin).Parent.Name, "net48/CloudSignServer.exe"));
        ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " --user 13800000000:secret --user 13900000000:other");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        process = Process.Start(info);
        // Output lines arrive on another thread, hence the lock. Data is null once the stream
        // ends, which is why every search skips null lines.
        process.OutputDataReceived += (sender, e) => { lock (Log) { Log.Add(e.Data); } };
        process.BeginOutputReadLine();
        // The loop has no body: each Logged call waits up to two seconds, so this waits at most
        // about 30 seconds for the "listening" line. After that the constructor returns whether or
        // not the line was seen.
        for (int i = 0; i < 15 && !Logged("listening"); i++)
        {
        }
    }

    /// <summary>Whether the server has printed the text, waiting a little for its output.</summary>
    public bool Logged(string text)
    {
        // Polls 20 times, 100 ms apart, for up to two seconds in all.
        for (int i = 0; i < 20; i++)
        {
            lock (Log)
            {
                if (Log.Any(line => line != null && line.Contains(text)))
                {
                    return true;
                }
            }
            Thread.Sleep(100);
        }
        return false;
    }

    public void Dispose()
    {
        process.Kill();
    }
}

public class SigningTests : ControlTest, IClassFixture<SignServer>
{
    private readonly SignServer server;
    private readonly string pdf;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every test against the one
    /// shared server.
    /// </summary>
    public SigningTests(SignServer server)
    {
        this.server = server;
        Control.SetRemoteServer("127.0.0.1", server.Port);
        Control.SetAppAccount("", "");
        pdf = Path.Combine(Dir, "contract.pdf");
        using (FileStream output = new FileStream(pdf, FileMode.Create))
        {
            Document document = new Document(PageSize.A4);
            PdfWriter.GetInstance(document, output);
            document.Open();
            document.Add(new Paragraph("Page one"));
            document.NewPage();
            document.Add(new Paragraph("Page two"));
            document.Close();
        }
    }

    /// <summary>
    /// Asks for a signature on page 2 at (100, 200). The seal argument is spliced in as raw JSON,
    /// so it must start with a comma.
    /// </summary>
    private string Params(string password = "secret", string file = null, string seal = "")
    {
        return "{\"signType\":1,\"cert\":{\"mobile\":\"13800000000\",\"userPwd\":\"" + password + "\",\"authType\":\"1\"},"
            + "\"file\":{\"fileName\":\"" + (file ?? pdf) + "\",\"posPage\":\"2\",\"posX\":100,\"posY\":200}" + seal + "}";
    }

    private XmlDocument Xml(string text)
    {
        XmlDocument document = new XmlDocument();
        document.LoadXml(text);
        return document;
    }

    private float[] Position(int index)
    {
        PdfReader reader = new PdfReader(pdf);
        AcroFields fields = reader.AcroFields;
        // The positions come back as page, left, bottom, right, top. The assert on the last
        // signature checks that nothing was appended to the file after the final signing.
        float[] position = fields.GetFieldPositions(fields.GetSignatureNames()[index]);
        Assert.True(fields.SignatureCoversWholeDocument(fields.GetSignatureNames().Last()));
        reader.Close();
        return position;
    }

    [Fact]
    public void CloudSignAddsAVerifiedSignatureWithTheSealWhereAsked()
    {
        XmlDocument signed = Xml(Control.CloudSign(Params()));

        Assert.NotEmpty(signed.SelectSingleNode("/Signature/sid").InnerText);
        Assert.NotEmpty(signed.SelectSingleNode("/Signature/certB64").InnerText);
        XmlDocument info = Xml(Control.SignatureInfo(pdf));
        Assert.Equal("13800000000", info.SelectSingleNode("//Signature/signer").InnerText);
        Assert.Equal("true", info.SelectSingleNode("//Signature/verify").InnerText);
        Assert.Null(info.SelectSingleNode("//Signature/timestamp"));
        // page, left, bottom, right, top: the drawn seal is 120 by 120
        Assert.Equal(new float[] { 2, 100, 200, 220, 320 }, Position(0));
        Assert.Contains("Page two", PdfText(pdf, 2));
        // The server logs "path -> retcode", so this shows the sign log was updated through the
        // default /tgsign paths.
        Assert.True(server.Logged("/tgsign/rest/sign-rest!SOF_UpdateSignLog.xml -> 0"));

        // A second signing of the same file; both signatures must still verify.
        Control.CloudSign(Params());
        XmlNodeList verified = Xml(Control.SignatureInfo(pdf)).SelectNodes("//Signature/verify");
        Assert.Equal(new[] { "true", "true" }, verified.Cast<XmlNode>().Select(n => n.InnerText));
    }

    [Fact]
    public void CloudSignReturnsCodesForBadAccountsAndParams()
    {
        // The server returns retcode 2 for a wrong password and 1 for an unknown account. These
        // come back as the two ErrorConfig codes, turned into strings.
        Assert.Equal(ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR.ToString(), Control.CloudSign(Params("wrong")));
        Assert.Equal("密码错误", Control.GetErrorMsg(ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR));
        Assert.Equal(ErrorConfig.NETWORK_SERVER_NULL_USER.ToString(), Control.CloudSign(Params().Replace("13800000000", "13700000000")));
        Assert.Equal(ErrorConfig.FILE_NOT_EXIST.ToString(), Control.CloudSign(Params(file: Path.Combine(Dir, "absent.pdf"))));
        Assert.Equal(ErrorConfig.PARAM_ERROR.ToString(), Control.CloudSign("{\"cert\":{\"mobile\":\"13800000000\"}}"));
        // None of the failed calls above left a signature in the file.
        Assert.Equal("<Signatures></Signatures>", Control.SignatureInfo(pdf));
        Assert.Equal(ErrorConfig.FILE_NOT_EXIST.ToString(), Control.SignatureInfo(Path.Combine(Dir, "absent.pdf")));

        // Port 1 on loopback is used as an address where no server answers.
        Control.SetRemoteServer("127.0.0.1", 1);
        Assert.Equal(ErrorConfig.NETWORK_SERVER_ERROR.ToString(), Control.CloudSign(Params()));
    }

    [Fact]
    public void CloudApproveSignsWithTheImageItCarries()
    {
        string image;
        using (Bitmap bitmap = new Bitmap(80, 40))
        using (MemoryStream png = new MemoryStream())
        {
            Graphics.FromImage(bitmap).FillRectangle(Brushes.Blue, 0, 0, 80, 40);
            bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            image = Convert.ToBase64String(png.ToArray());
        }

        // An 80 by 40 blue PNG is sent as the seal. The server echoes an uploaded image back in
        // its seal list, so sealData must equal it.
        XmlDocument signed = Xml(Control.CloudApprove(Params(seal: ",\"seal\":{\"sealType\":0,\"image\":\"" + image + "\"}")));

        Assert.Equal(image, signed.SelectSingleNode("/Signature/sealData").InnerText);
        // The seal's box follows the image's pixel size: 100 + 80 = 180 and 200 + 40 = 240.
        Assert.Equal(new float[] { 2, 100, 200, 180, 240 }, Position(0));
        Assert.Equal("true", Xml(Control.SignatureInfo(pdf)).SelectSingleNode("//Signature/verify").InnerText);
        // Without a seal image, CloudApprove refuses the parameters.
        Assert.Equal(ErrorConfig.PARAM_ERROR.ToString(), Control.CloudApprove(Params()));
    }

    [Fact]
    public void SendSignPwdAsksTheServerForACode()
    {
        Assert.Equal(0, Control.SendSignPwd("13800000000"));
        Assert.True(server.Logged("SMS to 13800000000: code"));
        string sms;
        lock (server.Log)
        {
            // The server accepts the latest SMS code in place of the password, so the code is read
            // from the last SMS line and used as userPwd.
            sms = server.Log.Last(line => line != null && line.StartsWith("SMS to 13800000000: code "));
        }
        Assert.StartsWith("<Signature>", Control.CloudSign(Params(sms.Substring(sms.LastIndexOf(' ') + 1))));
        // The server draws codes from 100000 to 999999, so "000000" can never match and is refused
        // as a wrong password.
        Assert.Equal(ErrorConfig.NETWORK_SERVER_PASSWORD_ERROR.ToString(), Control.CloudSign(Params("000000")));
        // The server returns retcode 1 for an unknown telephone. SendSignPwd returns an int, so
        // here it is compared without ToString.
        Assert.Equal(ErrorConfig.NETWORK_SERVER_APP_NULL, Control.SendSignPwd("13700000000"));
    }

    [Fact]
    public void SetTimestampAddsTheTimestampServersToken()
    {
        // Points the timestamp at the server's own /tsa responder.
        Assert.Equal(0, Control.SetTimestamp("http://127.0.0.1:" + server.Port + "/tsa"));

        Control.CloudSign(Params());

        XmlDocument info = Xml(Control.SignatureInfo(pdf));
        Assert.Equal("true", info.SelectSingleNode("//Signature/verify").InnerText);
        Assert.Equal(DateTime.Now.Year.ToString(), info.SelectSingleNode("//Signature/timestamp").InnerText.Substring(0, 4));
    }

    [Fact]
    public void SetSignProjectEsignSignsThroughTheEsignPaths()
    {
        Assert.Equal(0, Control.SetSignProject("esign"));

        Assert.StartsWith("<Signature>", Control.CloudSign(Params()));

        // With the esign project, the requests go to /esign/rest/sign and /esign/rest/user rather
        // than /tgsign.
        Assert.True(server.Logged("/esign/rest/sign!SOF_SignDataByCloud.xml -> 0"));
        Assert.True(server.Logged("/esign/rest/user!SOF_GetCloudCert.xml -> 0"));
    }
}
