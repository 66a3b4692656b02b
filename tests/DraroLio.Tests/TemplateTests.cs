/*
 * Tests the Template class directly. LoadByXML parses a layout file and returns 0 or the code for
 * the section that fails. CreatePDFJSON fills the loaded layout with JSON data and writes a PDF.
 * Layout and Data are public so the control tests can reuse them. Each instance works in its own
 * temporary folder, which is deleted on disposal.
 */
using System;
using System.IO;
using System.Linq;
using DraroLio.tgpdfsign.template;
using DraroLio.zalbenix.util;
using UglyToad.PdfPig;
using Xunit;

public class TemplateTests : IDisposable
{
    private readonly string dir = Path.Combine(Path.GetTempPath(), "tpl-test-" + Guid.NewGuid().ToString("N"));

    public TemplateTests()
    {
        Directory.CreateDirectory(dir);
    }

    public void Dispose()
    {
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// In this layout the row with type='1' and param='items' repeats once per element of the items
    /// array. Cell type 1 prints a parameter, type 2 puts the parameter into its text at (tg_mk),
    /// and type 3 puts the current date there. The param "buyer,name" reaches the nested name. The
    /// rendering test's assertions show each of these.
    /// </summary>
    public const string Layout = @"<template>
  <info><page_size>4</page_size><font size='11'/></info>
  <tables>
    <table column='3' widths='1,2,1' border='1'>
      <tr bgcolor='1'><td colspan='3'><type>0</type><text>采购合同 Contract</text></td></tr>
      <tr type='1' param='items'>
        <td><type>1</type><param>name</param></td>
        <td bgcolor='8'><type>2</type><text>数量 (tg_mk) 件</text><param>count</param></td>
        <td><type>0</type><text>-</text></td>
      </tr>
      <tr><td colspan='2'><type>3</type><text>日期 (tg_mk)</text></td><td><type>1</type><param>buyer,name</param></td></tr>
    </table>
    <table column='2'><tr><td><type>0</type><text>甲方</text></td><td><type>1</type><param>party</param></td></tr></table>
  </tables>
  <images><image><name>seal.png</name><scale width='60' height='60'/><position posX='400' posY='500' posPage='1'/></image></images>
</template>";

    /// <summary>
    /// The two items give two repeated rows, so "12" and "7" each show up in their own quantity
    /// text.
    /// </summary>
    public const string Data = "{\"party\":\"北京公司\",\"buyer\":{\"name\":\"Buyer Ltd\"},\"items\":[{\"name\":\"苹果\",\"count\":\"12\"},{\"name\":\"Pear\",\"count\":\"7\"}]}";

    private string Write(string name, string text)
    {
        string path = Path.Combine(dir, name);
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void RendersTablesRowsPerArrayItemAndTheSealImage()
    {
        Template template = new Template();
        Assert.Equal(0, template.LoadByXML(Write("tpl.xml", Layout)));
        string pdf = Path.Combine(dir, "out.pdf");

        Assert.Equal(0, template.CreatePDFJSON(pdf, Data));

        using (PdfDocument document = PdfDocument.Open(pdf))
        {
            string text = string.Join(" ", document.GetPage(1).GetWords().Select(w => w.Text));
            Assert.Contains("采购合同", text);
            Assert.Contains("Contract", text);
            Assert.Contains("苹果", text);
            Assert.Contains("Pear", text);
            Assert.Contains("数量 12 件", text);
            Assert.Contains("数量 7 件", text);
            Assert.Contains(DateTime.Now.ToShortDateString(), text);
            Assert.Contains("Buyer Ltd", text);
            Assert.Contains("北京公司", text);
            Assert.Single(document.GetPage(1).GetImages());
        }
    }

    [Theory]
    [InlineData("<template><info><page_size>big</page_size></info><tables/></template>", 5003)]
    [InlineData("<template><info/><tables><table column='4' widths='1,2,1'><tr><td/></tr></table></tables></template>", 5004)]
    [InlineData("<template><info/><tables><table><tr><td/></tr></table></tables><images><image><scale/></image></images></template>", 5005)]
    [InlineData("<template><info/><tables><table><tr type='1'><td/></tr></table></tables></template>", 5004)]
    [InlineData("<template><info/><tables/></template>", 5004)]
    public void LoadByXMLNamesTheSectionThatFails(string layout, int code)
    {
        Assert.Equal(code, new Template().LoadByXML(Write("bad.xml", layout)));
    }

    [Fact]
    public void LoadAndCreateReturnTheirCodes()
    {
        Assert.Equal(5000, new Template().LoadByXML(Path.Combine(dir, "absent.xml")));

        Template noInfo = new Template();
        // A layout without an info section still loads. The missing section only shows up at
        // creation, as 5011.
        Assert.Equal(0, noInfo.LoadByXML(Write("noinfo.xml", "<template><tables><table><tr><td><text>t</text></td></tr></table></tables></template>")));
        Assert.Equal(5011, noInfo.CreatePDFJSON(Path.Combine(dir, "a.pdf"), "{}"));

        Template template = new Template();
        template.LoadByXML(Write("tpl.xml", Layout));
        Assert.Equal(5012, template.CreatePDFJSON(Path.Combine(dir, "b.pdf"), "{\"party\":"));
        // Two objects in a row are rejected just like truncated input, so the whole text must be a
        // single JSON value.
        Assert.Equal(5012, template.CreatePDFJSON(Path.Combine(dir, "b.pdf"), "{} {}"));
        // items is not an array here.
        Assert.Equal(5019, template.CreatePDFJSON(Path.Combine(dir, "c.pdf"), "{\"party\":\"p\",\"items\":\"x\"}"));
    }

    [Fact]
    public void ParseStringToXMLGivesNullForTextThatIsNotXml()
    {
        // Text that does not parse as XML yields null rather than an exception.
        Assert.Equal("t", XmlUtil.ParseStringToXML("<a>t</a>").DocumentElement.InnerText);
        Assert.Null(XmlUtil.ParseStringToXML("<a>"));
    }
}
