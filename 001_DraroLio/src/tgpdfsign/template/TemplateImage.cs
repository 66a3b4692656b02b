/*
 * Describes one image to stamp onto an existing PDF. LoadByXML reads its name, size and position
 * from an image element. Template.AddImage later calls AddImage with an open stamper and the page
 * count. The pixels come from the program's embedded resources, found by the name without its
 * extension, not from a file on disk.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Resources;
using System.Xml;
using DraroLio.zalbenix.util;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    class TemplateImage
    {
        private string name;
        private float width;
        private float height;
        private int align;
        private float posX;
        private float posY;
        private int posPage;

        /// <summary>
        /// Defaults: 100 by 100 units, lower-left corner at (100, 100), on page 1.
        /// </summary>
        public TemplateImage()
        {
            width = 100;
            height = 100;
            posX = 100;
            posY = 100;
            posPage = 1;
        }

        /// <summary>
        /// The name child is required, and without it the result is 2. A scale or position
        /// attribute that fails to convert gives 1. Missing attributes keep the constructor
        /// defaults.
        /// </summary>
        public int LoadByXML(XmlElement image)
        {
            string strTemp = null;
            XmlElement info = null;
            try
            {
                info = XmlUtil.GetElement(image, "name");
                if(info == null)
                {
                    return 2;
                }
                name = info.InnerText;
                info = XmlUtil.GetElement(image, "scale");
                if(info != null)
                {
                    strTemp = info.GetAttribute("width");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        width = Convert.ToSingle(strTemp);
                    }
                    strTemp = info.GetAttribute("height");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        height = Convert.ToSingle(strTemp);
                    }
                }
                info = XmlUtil.GetElement(image, "position");
                if (info != null)
                {
                    strTemp = info.GetAttribute("align");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        align = Convert.ToInt32(strTemp);
                    }
                    strTemp = info.GetAttribute("posX");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        posX = Convert.ToSingle(strTemp);
                    }
                    strTemp = info.GetAttribute("posY");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        posY = Convert.ToSingle(strTemp);
                    }
                    strTemp = info.GetAttribute("posPage");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        posPage = Convert.ToInt32(strTemp);
                    }
                }
            }
            catch (System.Exception e)
            {
                return 1;
            }
            return 0;
        }

        private void AddSingleImage(PdfStamper stamp, int page)
        {
            PdfContentByte over = stamp.GetOverContent(page);
            ResourceManager rm = Properties.Resources.ResourceManager;
            // Drops the extension, so "logo.png" looks up resource "logo". The name must contain a
            // dot for Substring to get a valid length.
            string imgName = name.Substring(0, name.LastIndexOf('.'));
            Bitmap imgBitMap = (Bitmap)rm.GetObject(imgName, Properties.Resources.Culture);
            System.IO.MemoryStream png = new System.IO.MemoryStream();
            // The resource bitmap is re-encoded as PNG bytes so that iText can build its own image
            // from them.
            imgBitMap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            imgBitMap.Dispose();
            iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(png.ToArray());
            img.Alignment = align;
            img.ScaleAbsolute(width, height);
            // Places the image's lower-left corner in PDF user units, measured from the
            // bottom-left of the page.
            img.SetAbsolutePosition(posX, posY);
            over.AddImage(img);
        }

        /// <summary>
        /// A posPage of 0 puts the image on every page from 1 to totlePage. A value from 1 to
        /// totlePage puts it on that page only. A negative value or one past the last page adds
        /// nothing; for example, posPage 5 on a 3-page file is skipped.
        /// </summary>
        public void AddImage(PdfStamper stamp, int totlePage)
        {
            if (posPage < 0 || posPage > totlePage)
            {
                return;
            }
            if (0 == posPage)
            {
                for (int i = 1; i <= totlePage; ++i)
                {
                    AddSingleImage(stamp, i);
                }
            }
            else
            {
                AddSingleImage(stamp, posPage);
            }
        }
    }
}
