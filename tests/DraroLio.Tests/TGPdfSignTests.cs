/*
 * Tests the TGPdfSign control end to end: rendering JSON into a PDF through a template file, the
 * messages for error codes, the server address settings and Word-to-PDF conversion. Every test
 * gets a fresh control and its own temporary folder from ControlTest. On disposal, ControlTest
 * returns the sign project and timestamp to their defaults. Output PDFs are read back with PdfPig
 * and checked against their page text.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DraroLio;
using DraroLio.tgpdfsign.config;
using DraroLio.zalbenix.config;
using UglyToad.PdfPig;
using Xunit;

// The control's settings are process-wide, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new control for each test, a folder for its files, and the settings put back after.
/// </summary>
public abstract class ControlTest : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits with no dashes, so each test instance has a distinct
    /// folder whose name is a plain path segment.
    /// </summary>
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "tgpdfsign-test-" + Guid.NewGuid().ToString("N"));
    protected readonly TGPdfSign Control = new TGPdfSign();

    protected ControlTest()
    {
        Directory.CreateDirectory(Dir);
    }

    public virtual void Dispose()
    {
        // Only the project and the timestamp are reset. A host or port set by SetRemoteServer
        // stays in force for later tests.
        Control.SetSignProject("tgsign");
        Control.SetTimestamp("");
        Directory.Delete(Dir, true);
    }

    /// <summary>
    /// PdfPig numbers pages from 1. Words are joined with single spaces, so a check such as "数量 12
    /// 件" matches three adjacent words.
    /// </summary>
    protected static string PdfText(string path, int page = 1)
    {
        using (PdfDocument document = PdfDocument.Open(path))
        {
            return string.Join(" ", document.GetPage(page).GetWords().Select(w => w.Text));
        }
    }
}

public class TGPdfSignTests : ControlTest
{

    [Fact]
    public void Convert2PDFJsonRendersTheTemplateWithTheData()
    {
        string template = Path.Combine(Dir, "tpl.xml");
        File.WriteAllText(template, TemplateTests.Layout);
        string pdf = Path.Combine(Dir, "out.pdf");

        // 0 means the PDF was written. 5000 comes back for a template path that does not exist,
        // and 5012 for JSON that stops after its opening brace.
        Assert.Equal(0, Control.Convert2PDFJson(template, TemplateTests.Data, pdf));
        Assert.Contains("北京公司", PdfText(pdf));

        Assert.Equal(5000, Control.Convert2PDFJson(Path.Combine(Dir, "absent.xml"), "{}", pdf));
        Assert.Equal(5012, Control.Convert2PDFJson(template, "{", pdf));
    }

    [Fact]
    public void GetErrorMsgHasItsOwnMessageForEveryCode()
    {
        string unknown = Control.GetErrorMsg(42);
        // GetFields returns only public fields, and GetValue(null) with the cast to int needs each
        // of them to be a static int. The literal codes add values that ErrorConfig does not name.
        int[] codes = typeof(ErrorConfig).GetFields().Select(f => (int)f.GetValue(null))
            .Concat(new[] { 5000, 5002, 5003, 5004, 5005, 5011, 5012, 5015, 5019, 5114, 5115 }).ToArray();

        Assert.All(codes, code => Assert.NotEqual(unknown, Control.GetErrorMsg(code)));
        // The count of distinct messages must equal the count of codes. This also fails if a
        // literal repeats an ErrorConfig value, because the same code gives the same message
        // twice.
        Assert.Equal(codes.Length, codes.Select(Control.GetErrorMsg).Distinct().Count());
        Assert.Equal("模板文件无法读取", Control.GetErrorMsg(5000));
    }

    [Fact]
    public void SettingsPointTheServerAddresses()
    {
        Assert.Equal(0, Control.SetRemoteServer("127.0.0.1", 8181));
        // Switching between "esign" and "tgsign" changes both the first path segment and the
        // resource name, as the two expected URIs show.
        Assert.Equal(0, Control.SetSignProject("esign"));
        Assert.Equal("http://127.0.0.1:8181/esign/rest/user!SOF_GetCloudCert.xml", ServerURLConfig.CertOfAccountURI);
        Assert.Equal(0, Control.SetSignProject("tgsign"));
        Assert.Equal("http://127.0.0.1:8181/tgsign/rest/sign-rest!SOF_GetCloudCert.xml", ServerURLConfig.CertOfAccountURI);

        // Rejected calls leave the earlier host, port and project in place, which the
        // SealOfCertURI check below relies on.
        Assert.Equal(ErrorConfig.PARAM_ERROR, Control.SetSignProject("other"));
        Assert.Equal(ErrorConfig.PARAM_ERROR, Control.SetRemoteServer("", 8181));
        Assert.Equal(ErrorConfig.PARAM_ERROR, Control.SetRemoteServer("127.0.0.1", 0));
        Assert.Equal("http://127.0.0.1:8181/tgsign/rest/seal-rest!SOF_GetCertSeals.xml", ServerURLConfig.SealOfCertURI);
    }

    [Fact]
    public void ConvertWordToPdfHandsTheDocumentToLibreOffice()
    {
        string docx = Path.Combine(Dir, "letter.docx");
        using (ZipArchive zip = ZipFile.Open(docx, ZipArchiveMode.Create))
        {
            // A minimal package: content types, the root relationship pointing at
            // word/document.xml, and a body with one run of text.
            Entry(zip, "[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'><Default Extension='rels' ContentType='application/vnd.openxmlformats-package.relationships+xml'/><Override PartName='/word/document.xml' ContentType='application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml'/></Types>");
            Entry(zip, "_rels/.rels", "<Relationships xmlns='http://schemas.openxmlformats.org/package/2006/relationships'><Relationship Id='r1' Type='http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument' Target='word/document.xml'/></Relationships>");
            Entry(zip, "word/document.xml", "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body><w:p><w:r><w:t>Converted letter</w:t></w:r></w:p></w:body></w:document>");
        }
        string pdf = Path.Combine(Dir, "letter.pdf");

        Assert.Equal(0, Control.ConvertWordToPdf(docx, pdf));
        Assert.Equal("Converted letter", PdfText(pdf));
        Assert.Equal(ErrorConfig.FILE_NOT_EXIST, Control.ConvertWordToPdf(Path.Combine(Dir, "absent.docx"), pdf));

        // Without LibreOffice on the PATH the conversion fails with its own code.
        string path = Environment.GetEnvironmentVariable("PATH");
        // PATH now points only at the test's empty folder. The finally block restores it even when
        // the assertion fails.
        Environment.SetEnvironmentVariable("PATH", Dir);
        try
        {
            Assert.Equal(ErrorConfig.CONVERT_ERROR, Control.ConvertWordToPdf(docx, pdf));
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
        }
    }

    private static void Entry(ZipArchive zip, string name, string xml)
    {
        // UTF8Encoding(false) writes no byte order mark. Disposing the writer closes the entry
        // stream, and a ZipArchive in Create mode allows only one open entry at a time.
        using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false)))
        {
            writer.Write(xml);
        }
    }
}
