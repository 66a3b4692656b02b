/*
 * Models one template row: a group of cells plus style settings that the cells inherit. AddTRJSON
 * resolves the row's style against the table's values (-1 or null means inherit). For type 1 it
 * repeats all its cells once for each element of a JSON array; otherwise the cells are added once
 * with the data object passed in. Cells go into the PdfPTable in order, and the table's column
 * count decides where PDF rows break.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using DraroLio.zalbenix.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    class TemplateTR
    {
        private int hAlign;
        private int vAlign;
        private TemplateFont font;
        /// <summary>
        /// 1 makes the row repeat over an array; any other value adds the cells once.
        /// </summary>
        private int type;
        /// <summary>
        /// For type 1, the key in the data object that holds the array to repeat over.
        /// </summary>
        private string param;
        private TemplateBgColor bgColor;
        private int tdCount;
        private List<TemplateTD> tds;

        public TemplateTR()
        {
            hAlign = -1;
            vAlign = -1;
        }

        /// <summary>
        /// The type 1 check runs before the style attributes are read, so a row of type 1 without a
        /// param returns 2 at once. Any value that fails to convert gives 1.
        /// </summary>
        private int LoadInfo(XmlElement tr)
        {
            string strTemp = null;
            try
            {
                strTemp = tr.GetAttribute("type");
                if(!StringUtil.IsNull(strTemp))
                {
                    type = Convert.ToInt32(strTemp);
                }
                strTemp = tr.GetAttribute("param");
                if(!StringUtil.IsNull(strTemp))
                {
                    param = strTemp;
                }
                if (1 == type && StringUtil.IsNull(param))
                {
                    return 2;
                }
                strTemp = tr.GetAttribute("halign");
                if (!StringUtil.IsNull(strTemp))
                {
                    hAlign = Convert.ToInt32(strTemp);
                }
                strTemp = tr.GetAttribute("valign");
                if (!StringUtil.IsNull(strTemp))
                {
                    vAlign = Convert.ToInt32(strTemp);
                }
                strTemp = tr.GetAttribute("font_size");
                if (!StringUtil.IsNull(strTemp))
                {
                    if (null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Size = Convert.ToSingle(strTemp);
                }
                strTemp = tr.GetAttribute("font_style");
                if (!StringUtil.IsNull(strTemp))
                {
                    if (null == font)
                    {
                        font = new TemplateFont();
                    }
                    font.Style = Convert.ToInt32(strTemp);
                }
                strTemp = tr.GetAttribute("bgcolor");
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

        private int LoadTds(XmlElement tr)
        {
            // GetElementsByTagName also matches td elements nested deeper than direct children.
            XmlNodeList tdList = tr.GetElementsByTagName("td");
            if (tdList == null || tdList.Count <= 0)
            {
                // A row without cells fails, and then its whole table fails.
                return 1;
            }
            tdCount = tdList.Count;
            tds = new List<TemplateTD>();
            for (int i = 0; i < tdCount; ++i)
            {
                TemplateTD td = new TemplateTD();
                if (td.LoadByXML((XmlElement)tdList.Item(i)) > 0)
                {
                    return 2;
                }
                tds.Add(td);
            }
            return 0;
        }

        public int LoadByXML(XmlElement tr)
        {
            if (LoadInfo(tr) > 0)
            {
                return 1;
            }
            if (LoadTds(tr) > 0)
            {
                return 2;
            }
            return 0;
        }

        public void AddTRJSON(PdfPTable pdfTable, Font parentFont, int parentHAlign,
            int parentVAlign, float parentBorder, TemplateBgColor parentBgColor,
            Object jsonObject)
        {
            Font curFont = (null == font) ? parentFont : font.GetFont();
            int curHAlign = (hAlign < 0) ? parentHAlign : hAlign;
            int curVAlign = (vAlign < 0) ? parentVAlign : vAlign;
            TemplateBgColor curBgColor = (null == bgColor) ? parentBgColor : bgColor;
            
            // The data must be a decoded JSON object; another kind of value throws on this cast.
            Hashtable trHash = (Hashtable)jsonObject;
            TemplateTD td = null;
            if (1 == type)
            {
                // For example, param "items" with {"items":[{"name":"a"},{"name":"b"}]} and two
                // cells adds four cells: both for "a", then both for "b". The cells' params are
                // looked up inside each element.
                ArrayList paramList = (ArrayList)trHash[this.param];
                for (int j = 0; j < paramList.Count; ++j)
                {
                    Hashtable paramHash = (Hashtable)paramList[j];
                    for (int i = 0; i < tds.Count; ++i)
                    {
                        td = tds[i];
                        if (null != td)
                        {
                            // The row has no border of its own, so the table's border passes
                            // straight through to the cells.
                            td.AddTDJSON(pdfTable, curFont, curHAlign, curVAlign, parentBorder, curBgColor, paramHash);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < tds.Count; ++i)
                {
                    td = tds[i];
                    if (null != td)
                    {
                        td.AddTDJSON(pdfTable, curFont, curHAlign, curVAlign, parentBorder, curBgColor, trHash);
                    }
                }
            }
        }
    }
}
