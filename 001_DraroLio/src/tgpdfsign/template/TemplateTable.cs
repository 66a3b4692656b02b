/*
 * Models one template table. Its attributes set the column count, relative widths, spacing and the
 * style at the root of the inheritance chain, and its tr children list the rows. AddTableJSON
 * builds a PdfPTable, passes the table's settings and the whole JSON object down to each row, and
 * adds the finished table to the document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DraroLio.zalbenix.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    class TemplateTable
    {
        /// <summary>
        /// Defaults to 0, which is left alignment in iText. Rows and cells that set nothing end up
        /// with this value.
        /// </summary>
        private int hAlign;
        private int vAlign;
        /// <summary>
        /// Defaults to 0, so cells have no border unless the table or a cell sets one.
        /// </summary>
        private float border;
        /// <summary>
        /// Percentage of the available page width; defaults to 100.
        /// </summary>
        private float width;
        /// <summary>
        /// Number of columns; cells wrap to a new PDF row after this many.
        /// </summary>
        private int column;
        /// <summary>
        /// Relative column widths. When given, their count must equal column.
        /// </summary>
        private float[] widths;
        private float spaceBefore;
        private float spaceAfter;
        private TemplateFont font;
        /// <summary>
        /// Starts white, so every cell in the chain gets a non-null background.
        /// </summary>
        private TemplateBgColor bgColor;
        private int trCount;
        private List<TemplateTR> trs;

        public TemplateTable()
        {
            vAlign = iTextSharp.text.Element.ALIGN_BOTTOM;
            width = 100.0f;
            column = 4;
            spaceBefore = 15;
            spaceAfter = 0;
            bgColor = new TemplateBgColor(BaseColor.White);
        }

        /// <summary>
        /// The widths count is checked against column after both are read. For example, widths
        /// "1,2,1" with column 4 returns 2. Any value that fails to convert gives 1.
        /// </summary>
        private int LoadInfo(XmlElement table)
        {
            string strTemp = null;
            try
            {
                strTemp = table.GetAttribute("widths");
                if (!StringUtil.IsNull(strTemp))
                {
                    string[] strWidths = strTemp.Split(',');
                    widths = new float[strWidths.Length];
                    for (int i = 0; i < strWidths.Length; ++i)
                    {
                        widths[i] = Convert.ToSingle(strWidths[i]);
                    }
                }

                strTemp = table.GetAttribute("column");
                if (!StringUtil.IsNull(strTemp))
                {
                    column = Convert.ToInt32(strTemp);
                }
                if(null != widths)
                {
                    if (widths.Length > 0)
                    {
                        if (widths.Length != column)
                        {
                            return 2;
                        }
                    }
                }
                strTemp = table.GetAttribute("halign");
                if (!StringUtil.IsNull(strTemp))
                {
                    hAlign = Convert.ToInt32(strTemp);
                }
                strTemp = table.GetAttribute("valign");
                if (!StringUtil.IsNull(strTemp))
                {
                    vAlign = Convert.ToInt32(strTemp);
                }
                strTemp = table.GetAttribute("font_size");
                if(!StringUtil.IsNull(strTemp))
                {
                    if(null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(strTemp);
                }
                strTemp = table.GetAttribute("font_style");
                if (!StringUtil.IsNull(strTemp))
                {
                    if (null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(strTemp);
                }
                strTemp = table.GetAttribute("border");
                if (!StringUtil.IsNull(strTemp))
                {
                    border = Convert.ToSingle(strTemp);
                }
                strTemp = table.GetAttribute("width");
                if (!StringUtil.IsNull(strTemp))
                {
                    width = Convert.ToSingle(strTemp);
                }
                strTemp = table.GetAttribute("spacebefore");
                if (!StringUtil.IsNull(strTemp))
                {
                    spaceBefore = Convert.ToSingle(strTemp);
                }
                strTemp = table.GetAttribute("spaceafter");
                if (!StringUtil.IsNull(strTemp))
                {
                    spaceAfter = Convert.ToSingle(strTemp);
                }
                strTemp = table.GetAttribute("bgcolor");
                if (!StringUtil.IsNull(strTemp))
                {
                    // Changes the white default in place instead of replacing it.
                    bgColor.LoadBgInt(Convert.ToInt32(strTemp));
                }
            }
            catch (System.Exception e)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// A table needs at least one tr, and the first row that fails to load stops it with 2.
        /// Nested tr elements are matched as well.
        /// </summary>
        private int LoadTrs(XmlElement table)
        {
            XmlNodeList trList = table.GetElementsByTagName("tr");
            if (trList == null || trList.Count <= 0)
            {
                return 1;
            }
            trCount = trList.Count;
            trs = new List<TemplateTR>();
            for (int i = 0; i < trCount; ++i)
            {
                TemplateTR tr = new TemplateTR();
                if (tr.LoadByXML((XmlElement)trList.Item(i)) > 0)
                {
                    return 2;
                }
                trs.Add(tr);
            }
            return 0;
        }

        /// <summary>
        /// Template.LoadTables turns either failure into its own 2, which LoadByXML reports as
        /// 5004.
        /// </summary>
        public int LoadByXML(XmlElement table)
        {
            if (LoadInfo(table) > 0)
            {
                return 1;
            }
            if (LoadTrs(table) > 0)
            {
                return 2;
            }
            return 0;
        }

        public void AddTableJSON(Document document, Font parentFont, Object jsonObject)
        {
            PdfPTable table = new PdfPTable(column);
            table.WidthPercentage = width;
            if (null != widths)
            {
                // The widths are proportions; for example, 1,2,1 gives the middle column half the
                // table width.
                table.SetWidths(widths);
            }
            table.SpacingBefore = spaceBefore;
            table.SpacingAfter = spaceAfter;

            // The table's own font, or else the template's base font, is what rows and cells
            // inherit.
            Font curFont = (null == font) ? parentFont : font.GetFont();

            TemplateTR tr = null;
            for (int i = 0; i < trs.Count; ++i)
            {
                tr = trs[i];
                if (tr != null)
                {
                    // The table's alignment, border and color are the root values that rows and
                    // cells fall back to.
                    tr.AddTRJSON(table, curFont, hAlign, vAlign, border, bgColor, jsonObject);
                }
            }
            // The table is added to the document only after all rows have put in their cells.
            document.Add(table);
        }
    }
}
