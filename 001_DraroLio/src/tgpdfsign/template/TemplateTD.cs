/*
 * Models one table cell. Its attributes carry layout and style, and its child elements carry
 * content. AddTDJSON resolves each unset setting (-1 or null) to the value passed down from the
 * row and builds the cell text by type. Type 0 is literal text and type 1 is a value from the JSON
 * data. Type 2 puts that value in place of the "(tg_mk)" marker in the text, and type 3 puts the
 * current date there.
 */
using System;
using System.Collections;
using System.Xml;
using DraroLio.zalbenix.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    class TemplateTD
    {
        /// <summary>
        /// A value of -1, for hAlign and vAlign alike, means the row's alignment is used.
        /// </summary>
        private int hAlign;
        private int vAlign;
        /// <summary>
        /// Null means the row's font is used.
        /// </summary>
        private TemplateFont font;
        private int rowspan;
        private int colspan;
        /// <summary>
        /// -1 means the row's border width is used. Each side width left at -1 keeps the overall
        /// width.
        /// </summary>
        private float border;
        private float borderLeft;
        private float borderRight;
        private float borderTop;
        private float borderBottom;
        /// <summary>
        /// Zero means no minimum height is set on the cell.
        /// </summary>
        private float minHeight;
        /// <summary>
        /// Defaults to 0, which is literal text.
        /// </summary>
        private int type;
        private string text;
        /// <summary>
        /// A comma-separated key path into the JSON data, read by GetParamText.
        /// </summary>
        private string param;
        /// <summary>
        /// Null means the row's background color is used.
        /// </summary>
        private TemplateBgColor bgColor;
        public TemplateTD()
        {
            hAlign = -1;
            vAlign = -1;
            rowspan = 1;
            colspan = 1;
            border = -1;
            borderLeft = -1;
            borderRight = -1;
            borderTop = -1;
            borderBottom = -1;
        }

        /// <summary>
        /// Any attribute that fails to convert makes the result 1. Attributes that are absent keep
        /// their inherit defaults.
        /// </summary>
        private int LoadInfo(XmlElement td)
        {
            string strTemp = null;
            try
            {
                strTemp = td.GetAttribute("halign");
                if (!StringUtil.IsNull(strTemp))
                {
                    hAlign = Convert.ToInt32(strTemp);
                }
                strTemp = td.GetAttribute("valign");
                if (!StringUtil.IsNull(strTemp))
                {
                    vAlign = Convert.ToInt32(strTemp);
                }
                strTemp = td.GetAttribute("font_size");
                if (!StringUtil.IsNull(strTemp))
                {
                    // The font is created by whichever of font_size and font_style comes first.
                    // The other then keeps the TemplateFont default (size 10, style 0) instead of
                    // the row's value.
                    if (null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("font_style");
                if (!StringUtil.IsNull(strTemp))
                {
                    if (null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(strTemp);
                }
                strTemp = td.GetAttribute("rowspan");
                if (!StringUtil.IsNull(strTemp))
                {
                    rowspan = Convert.ToInt32(strTemp);
                }
                strTemp = td.GetAttribute("colspan");
                if (!StringUtil.IsNull(strTemp))
                {
                    colspan = Convert.ToInt32(strTemp);
                }
                strTemp = td.GetAttribute("border");
                if (!StringUtil.IsNull(strTemp))
                {
                    border = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("border_left");
                if (!StringUtil.IsNull(strTemp))
                {
                    borderLeft = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("border_right");
                if (!StringUtil.IsNull(strTemp))
                {
                    borderRight = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("border_top");
                if (!StringUtil.IsNull(strTemp))
                {
                    borderTop = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("border_bottom");
                if (!StringUtil.IsNull(strTemp))
                {
                    borderBottom = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("min_height");
                if (!StringUtil.IsNull(strTemp))
                {
                    minHeight = Convert.ToSingle(strTemp);
                }
                strTemp = td.GetAttribute("bgcolor");
                if (!StringUtil.IsNull(strTemp))
                {
                    if(null == bgColor)
                    {
                        bgColor = new TemplateBgColor();
                    }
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
        /// Types 1 and 2 need a param and return 2 without one. Type 3 does not, since it uses the
        /// date. A type that fails to convert gives 1.
        /// </summary>
        private int LoadContent(XmlElement td)
        {
            XmlElement info = null;
            try
            {
                info = XmlUtil.GetElement(td, "type");
                if (info != null)
                {
                    type = Convert.ToInt32(info.InnerText);
                }
                info = XmlUtil.GetElement(td, "text");
                if (info != null)
                {
                    text = info.InnerText;
                    // A literal backslash-n written in the XML text becomes a real line break in
                    // the cell.
                    text = text.Replace("\\n", "\n");
                }
                info = XmlUtil.GetElement(td, "param");
                if (info != null)
                {
                    param = info.InnerText;
                }
                if ((type == 1 || type == 2) && StringUtil.IsNull(param))
                {
                    return 2;
                }
            }
            catch (System.Exception e)
            {
                return 1;
            }
            return 0;
        }

        public int LoadByXML(XmlElement td)
        {
            if (LoadInfo(td) > 0)
            {
                return 1;
            }
            if (LoadContent(td) > 0)
            {
                return 2;
            }
            return 0;
        }

        /// <summary>
        /// Walks nested JSON objects along the key path. For example, "order,customer,name" reads
        /// data["order"]["customer"]["name"]. Every key but the last must name an object, and the
        /// last must name a string. A missing middle key or a non-string value throws, which
        /// CreatePDFJSON reports as 5019.
        /// </summary>
        private string GetParamText(Hashtable jsonObject)
        {
            string result = "";
            string[] strKeyArray = param.Split(',');
            Hashtable lastHash = jsonObject;
            for(int i = 1; i < strKeyArray.Length; ++i)
            {
                lastHash = (Hashtable)lastHash[strKeyArray[i - 1]];
            }
            result = (string)lastHash[strKeyArray[(strKeyArray.Length - 1)]];
            return result;
        }

        /// <summary>
        /// Replaces the first "(tg_mk)" in text, which is 7 characters long. For example, "Total:
        /// (tg_mk) USD" with "12" gives "Total: 12 USD". The text must contain the marker for the
        /// Substring calls to work.
        /// </summary>
        private string CatParamText(string content)
        {
            string result = "";
            int index = text.IndexOf("(tg_mk)");
            string head = text.Substring(0, index);
            string tail = text.Substring(index + 7);
            result = head + content + tail;
            return result;
        }

        public void AddTDJSON(PdfPTable pdfTable, Font parentFont, int parentHAlign, 
            int parentVAlign, float parentBorder, TemplateBgColor parentBgColor,
            Hashtable jsonObject)
        {
            // A cell's own font is loaded from the font file on every call.
            Font curFont = (null == font) ? parentFont : font.GetFont();
            int curHAlign = (hAlign < 0) ? parentHAlign : hAlign;
            int curVAlign = (vAlign < 0) ? parentVAlign : vAlign;
            TemplateBgColor curBgColor = (null == bgColor) ? parentBgColor : bgColor;
            float curBorder = (border < 0) ? parentBorder : border;
            PdfPCell cell = null;
            string paramText = null;
            if (0 == type)
            {
                cell = new PdfPCell(new Paragraph(text, curFont));
            }
            else if (1 == type || 2 == type)
            {
                // The data lookup runs only for types 1 and 2; type 0 and type 3 never read JSON.
                paramText = GetParamText(jsonObject);
            }

            if (1 == type)
            {   //直接显示替换数据
                cell = new PdfPCell(new Paragraph(paramText, curFont));
            }else if(2 == type)
            {   //替换数据替换(tg_mk)
                cell = new PdfPCell(new Paragraph(CatParamText(paramText), curFont));
            }
            else if(3 == type)
            {   //显示(tg_mk)为当前系统日期
                cell = new PdfPCell(new Paragraph(CatParamText(System.DateTime.Now.ToShortDateString()), curFont));
            }
            // A cell exists here only when type is 0 to 3. The overall width is set first so that
            // the side widths below can override it one side at a time.
            cell.BorderWidth = curBorder;
            if (borderLeft >= 0)
            {
                cell.BorderWidthLeft = borderLeft;
            }
            if (borderRight >= 0)
            {
                cell.BorderWidthRight = borderRight;
            }
            if (borderTop >= 0)
            {
                cell.BorderWidthTop = borderTop;
            }
            if (borderBottom >= 0)
            {
                cell.BorderWidthBottom = borderBottom;
            }
            cell.HorizontalAlignment = curHAlign;
            cell.VerticalAlignment = curVAlign;
            // TemplateTable starts with a white background and LoadBgInt always sets a color, so
            // through the table→row→cell chain this value is never null.
            cell.BackgroundColor = curBgColor.BgColor;
            cell.Colspan = colspan;
            cell.Rowspan = rowspan;
            if (minHeight > 0)
            {
                cell.MinimumHeight = minHeight;
            }
            pdfTable.AddCell(cell);
        }
    }
}
