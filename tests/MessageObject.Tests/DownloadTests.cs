/*
 * Tests the download and install helpers: the FAQ fetch and its time-window filter, unzipping an
 * installer, the private Download routine, starting the CA client, WebDownload's content-type
 * filter and HttpRequestClient. Requests go to local servers created by Serve. The recorded
 * request lets a test wait for the call or read what was sent. Some helpers write under
 * Application.StartupPath instead of the test's folder, so Dispose removes those files before the
 * base cleanup runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using HttpRequests;
using ICSharpCode.SharpZipLib.Zip;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.DateBean;
using MessageObject.Helpers;
using Xunit;

public class DownloadTests : LibraryTest
{
    private static readonly string FaqPath = Path.Combine(Application.StartupPath, "MinoTixFAQ.exe");

    /// <summary>
    /// The FAQ executable and the TrueTemp folder sit beside the test binaries, outside Temp, so
    /// they are removed here. base.Dispose runs last.
    /// </summary>
    public override void Dispose()
    {
        File.Delete(FaqPath);
        string temp = Path.Combine(Application.StartupPath, "TrueTemp");
        if (Directory.Exists(temp))
        {
            Directory.Delete(temp, true);
        }
        base.Dispose();
    }

    /// <summary>
    /// Builds a JSON fragment with starttime and endtime offset from now by the given numbers of
    /// days. For example, Window(-1, 1) spans yesterday to tomorrow.
    /// </summary>
    private static string Window(int fromDays, int toDays)
    {
        return "\"starttime\":\"" + DateTime.Now.AddDays(fromDays).ToString("yyyy-MM-dd HH:mm:ss")
            + "\",\"endtime\":\"" + DateTime.Now.AddDays(toDays).ToString("yyyy-MM-dd HH:mm:ss") + "\"";
    }

    [Fact]
    public void DownFaqtxtFetchesTheFaqThatGetfaqinfoReadsKeepingEntriesInTheirWindow()
    {
        // The four entries are: one with no window, one around now, one wholly in the past and one
        // wholly in the future. Only the first two survive the filter.
        string faq = "{\"faqhelp\":[{\"faqtitle\":\"always\"},{\"faqtitle\":\"now\"," + Window(-1, 1)
            + "},{\"faqtitle\":\"past\"," + Window(-3, -2) + "},{\"faqtitle\":\"future\"," + Window(2, 3) + "}]}";
        DetectionContext.Instance.Download_UrlFAQ = Serve(200, "application/json", faq, out var request);
        Table("1840=\\");

        DownloadSetup.DownFaqtxt(null);
        request.Wait();

        Assert.Equal(new[] { "always", "now" }, FaqOperate.getfaqinfo().faqhelp.Select(i => i.faqtitle));
    }

    [Fact]
    public void GetfaqinfoGivesNullWithoutAFaqFile()
    {
        Table("1840=\\");
        Assert.Null(FaqOperate.getfaqinfo());
    }

    [Fact]
    public void GetSetupDownloadsNothingWhereTheArchitectureIsUnknown()
    {
        // Mono has no WMI, so GetProcessorArchitecture gives "" and GetSetup returns early.
        DetectionContext.Instance.Download_UrlIEx64 = Serve(200, "application/zip", "", out var request);
        DetectionContext.Instance.Download_UrlIEx86 = DetectionContext.Instance.Download_UrlIEx64;

        DownloadSetup.GetSetup(null);

        // No request arriving within 500 ms counts as no download at all.
        Assert.False(request.Wait(500));
    }

    /// <summary>A zip holding one entry, setup.exe, with the given bytes.</summary>
    private static byte[] Zip(byte[] setup)
    {
        MemoryStream zip = new MemoryStream();
        using (ZipOutputStream stream = new ZipOutputStream(zip))
        {
            stream.PutNextEntry(new ZipEntry("setup.exe"));
            stream.Write(setup, 0, setup.Length);
        }
        // Disposing ZipOutputStream finishes the archive and closes the MemoryStream, but ToArray
        // still returns the bytes of a closed MemoryStream.
        return zip.ToArray();
    }

    [Fact]
    public void UnZipWritesTheEntryUnderTheDriversExeName()
    {
        string zip = Path.Combine(Temp, "driver.zip");
        File.WriteAllBytes(zip, Zip(new byte[] { 77, 90, 1, 2 }));

        // The single entry is saved under the third argument's name with .zip turned into .exe,
        // not under its own name, setup.exe.
        Assert.True(DownloadSetup.UnZip(zip, Path.Combine(Temp, "out"), "driver.zip"));
        Assert.Equal(new byte[] { 77, 90, 1, 2 }, File.ReadAllBytes(Path.Combine(Temp, "out", "driver.exe")));
        // A missing zip returns false instead of throwing.
        Assert.False(DownloadSetup.UnZip(Path.Combine(Temp, "absent.zip"), Temp, "driver.zip"));
    }

    [Fact]
    public void DownloadLandsAZipInstallerAsItsExeInTheTempFolder()
    {
        // The file name is appended to the served URL so Download can derive driver.exe from it.
        string url = Serve(200, "application/zip", Zip(new byte[] { 77, 90, 3, 4 }), out _) + "driver.zip";

        // Download is private and static, so it is called through reflection with the URL as its
        // only argument.
        typeof(DownloadSetup).GetMethod("Download", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { url });

        string temp = Path.Combine(Application.StartupPath, "TrueTemp");
        Assert.Equal(new byte[] { 77, 90, 3, 4 }, File.ReadAllBytes(Path.Combine(temp, "driver.exe")));
        // The intermediate zip is gone from ZipTemp once it has been extracted.
        Assert.Empty(Directory.GetFiles(Path.Combine(temp, "ZipTemp")));
    }

    [Fact]
    public void StartCAClientStartsTheCspClientWhenItIsNotRunning()
    {
        string marker = Path.Combine(Temp, "client-ran");
        string script = MarkerScript(marker);
        // A process name that is not running makes StartCAClient launch CAClientPath, which here
        // is a script that writes the marker file.
        DetectionContext.Instance.CSPName = "mo-test-not-running";
        DetectionContext.Instance.CAClientPath = script;

        DownloadSetup.StartCAClient(null);

        Assert.True(WaitFor(marker));
    }

    [Fact]
    public void WebDownloadSavesTheBodyUnlessItsTypeIsExcluded()
    {
        Table("5728=text/html");
        string file = Path.Combine(Temp, "setup.bin");

        Assert.True(WebDownload.DownLoad(Serve(200, "application/octet-stream", "payload", out _), file));
        Assert.Equal("payload", File.ReadAllText(file));
        // The excluded "text/html" also rejects "text/html; charset=utf-8", and a rejected answer
        // leaves no file behind.
        Assert.False(WebDownload.DownLoad(Serve(200, "text/html; charset=utf-8", "<html/>", out _), Path.Combine(Temp, "page.bin")));
        Assert.False(File.Exists(Path.Combine(Temp, "page.bin")));

        // Each refused answer gives its connection back, so a third to the same server is not
        // left waiting for one of the two.
        string pages = Serve(200, "text/html", "<html/>", out _, 3);
        // Running the three downloads inside a task lets Wait fail the test after ten seconds
        // instead of hanging. All three must be rejected.
        var saved = System.Threading.Tasks.Task.Run(() => Enumerable.Range(0, 3).Count(i => WebDownload.DownLoad(pages, Path.Combine(Temp, "page.bin"))));
        Assert.True(saved.Wait(10000));
        Assert.Equal(0, saved.Result);
    }

    [Fact]
    public void HttpRequestClientPostsItsBodyAndRejectsOtherStatuses()
    {
        Table("4604=application/json", "5742=utf-8", "5756=HTTP {0}");

        HttpRequestClient client = new HttpRequestClient(Serve(200, "text/plain", "done", out var request), HttpVerbs.HttpMethod.POST, "{\"a\":\"中\"}");
        Assert.Equal("done", client.Send());
        Assert.Equal("POST application/json {\"a\":\"中\"}", request.Result);

        // A GET sends no body even when one is passed in.
        new HttpRequestClient(Serve(200, "text/plain", "", out var get), HttpVerbs.HttpMethod.GET, "ignored").Send();
        Assert.Equal("GET application/json ", get.Result);
        // A 201 is not accepted: its status name fills the table's format, giving "HTTP Created".
        // A 500 surfaces as a WebException from the request itself.
        Assert.Equal("HTTP Created", Assert.Throws<ApplicationException>(() => new HttpRequestClient(Serve(201, "text/plain", "", out _)).Send()).Message);
        Assert.Throws<WebException>(() => new HttpRequestClient(Serve(500, "text/plain", "", out _)).Send());
    }
}
