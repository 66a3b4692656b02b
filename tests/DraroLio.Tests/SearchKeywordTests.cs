/*
 * Tests Control.SearchKeyword on a PDF written here with iTextSharp. The PDF holds three lines in
 * Helvetica 12 that contain "seal": two on page one and one on page two, each at a known baseline.
 * The answer is parsed as Keywords/Keyword XML with posPage, posX and posY, and each place is
 * compared with the point where the keyword's text begins. A search that finds nothing, or that
 * gets bad input, gives an empty list or an error code as a string.
 */
using System.IO;
using System.Linq;
using System.Xml;
using DraroLio.tgpdfsign.config;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

public class SearchKeywordTests : ControlTest
{
    /// <summary>
    /// FileMode.Create overwrites places.pdf in Dir, so every call gives the same file.
    /// </summary>
    private string MakePdf()
    {
        string pdf = Path.Combine(Dir, "places.pdf");
        using (FileStream output = new FileStream(pdf, FileMode.Create))
        {
            Document document = new Document(PageSize.A4);
            PdfWriter writer = PdfWriter.GetInstance(document, output);
            document.Open();
            BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false);
            Write(writer.DirectContent, font, 100, 700, "Buyer seal here");
            Write(writer.DirectContent, font, 300, 400, "Seller seal");
            document.NewPage();
            Write(writer.DirectContent, font, 150, 500, "Witness seal");
            document.Close();
        }
        return pdf;
    }

    private static void Write(PdfContentByte content, BaseFont font, float x, float y, string text)
    {
        content.BeginText();
        content.SetFontAndSize(font, 12);
        // The text matrix puts the start of the baseline at x, y, in points from the page's
        // lower-left corner.
        content.SetTextMatrix(x, y);
        content.ShowText(text);
        content.EndText();
    }

    [Fact]
    public void SearchKeywordGivesEveryPlaceInPdfPoints()
    {
        XmlDocument places = new XmlDocument();
        places.LoadXml(Control.SearchKeyword(MakePdf(), "seal"));

        float[][] found = places.SelectNodes("/Keywords/Keyword").Cast<XmlNode>().Select(k => new[] {
            float.Parse(k["posPage"].InnerText), float.Parse(k["posX"].InnerText), float.Parse(k["posY"].InnerText) }).ToArray();
        BaseFont font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, false);
        // Each expected x is where "seal" starts: the line's start plus the width of the words
        // before it. For example, "Buyer " at 12 points is 2890/1000 × 12 = 34.68 wide, so x is
        // about 134.7. The places are expected in the order they were written.
        float[][] written = {
            new[] { 1, 100 + font.GetWidthPoint("Buyer ", 12), 700 },
            new[] { 1, 300 + font.GetWidthPoint("Seller ", 12), 400 },
            new[] { 2, 150 + font.GetWidthPoint("Witness ", 12), 500 } };
        Assert.Equal(3, found.Length);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(written[i][0], found[i][0]);
            Assert.InRange(found[i][1], written[i][1] - 1, written[i][1] + 1);
            // The lower-left corner of the glyph box sits on or just under the baseline.
            Assert.InRange(found[i][2], written[i][2] - 3, written[i][2] + 1);
        }
    }

    [Fact]
    public void SearchKeywordAnswersAnEmptyListOrACode()
    {
        string pdf = MakePdf();
        Assert.Equal("<Keywords></Keywords>", Control.SearchKeyword(pdf, "stamp"));
        Assert.Equal(ErrorConfig.FILE_NOT_EXIST.ToString(), Control.SearchKeyword(Path.Combine(Dir, "absent.pdf"), "seal"));
        Assert.Equal(ErrorConfig.PARAM_ERROR.ToString(), Control.SearchKeyword(pdf, ""));
    }
}
