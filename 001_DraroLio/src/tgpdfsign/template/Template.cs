/*
 * Reads an XML template that sets the page size, a base font, tables and images, then builds a PDF
 * from JSON data with it. LoadByXML must run first: it fills the shared fields, and the private
 * loaders return 0 on success and a positive number on failure. CreatePDFJSON then lays each table
 * out into a new document, closes the file, and passes the path to AddImage. AddImage stamps the
 * images over the finished pages through a temporary copy. The public methods turn these results
 * into codes in the 5000 range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DraroLio.zalbenix.util;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace DraroLio.tgpdfsign.template
{
    class Template
    {
        /// <summary>
        /// Set only when LoadInfo finds and parses an info element. A template without info loads
        /// with result 0, but CreatePDFJSON then returns 5011.
        /// </summary>
        private bool init;

        /// <summary>
        /// Stays A4 unless the info element has a page_size.
        /// </summary>
        private Rectangle pageSize;

        /// <summary>
        /// Default font for every table that has no font attributes of its own. Its size and style
        /// come from the info/font element.
        /// </summary>
        private TemplateFont baseFont;

        /// <summary>
        /// Null until LoadTables succeeds. Tables are written to the document in XML order.
        /// </summary>
        private List<TemplateTable> tables;

        /// <summary>
        /// Stays null when the template has no images element, and AddImage then stamps nothing.
        /// </summary>
        private List<TemplateImage> images;

        public Template()
        {
            pageSize = PageSize.A4;
            baseFont = new TemplateFont();
        }

        private XmlDocument GetTemplateFile(string templatePath)
        {
            if(StringUtil.IsNull(templatePath))
            {
                return null;
            }

            XmlDocument result = new XmlDocument();
            // With no resolver, external DTDs and entities in the template are not fetched while
            // loading.
            result.XmlResolver = null;
            try
            {
                // A failed load returns null, as an empty path does.
                result.Load(templatePath);
            }
            catch (Exception e)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Maps codes 0–3 and 5–10 to the A-series size with that number. Code 4 and any other
        /// value fall to A4, so 3 gives A3 and 11 gives A4. Always returns 0.
        /// </summary>
        private int LoadPageSize(int size)
        {
            switch(size)
            {
                case 0:
                    pageSize = PageSize.A0;
                    break;
                case 1:
                    pageSize = PageSize.A1;
                    break;
                case 2:
                    pageSize = PageSize.A2;
                    break;
                case 3:
                    pageSize = PageSize.A3;
                    break;
                case 5:
                    pageSize = PageSize.A5;
                    break;
                case 6:
                    pageSize = PageSize.A6;
                    break;
                case 7:
                    pageSize = PageSize.A7;
                    break;
                case 8:
                    pageSize = PageSize.A8;
                    break;
                case 9:
                    pageSize = PageSize.A9;
                    break;
                case 10:
                    pageSize = PageSize.A10;
                    break;
                default:
                    pageSize = PageSize.A4;
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when a value fails to convert, for example a page_size of "A3" or a
        /// non-numeric font size. Returns 0 both when info is missing and when it parses, but only
        /// the parsed case sets init.
        /// </summary>
        private int LoadInfo(XmlElement root)
        {
            XmlElement info = null;
            XmlElement child = null;
            try
            {
                info = XmlUtil.GetElement(root, "info");
                if (info == null)
                {
                    return 0;
                }

                child = XmlUtil.GetElement(info, "page_size");
                if(child != null)
                {
                    LoadPageSize(Convert.ToInt32(child.InnerText));
                }

                child = XmlUtil.GetElement(info, "font");
                if(child != null)
                {
                    string strTemp = null;
                    strTemp = child.GetAttribute("size");
                    if (!StringUtil.IsNull(strTemp))
                    {
                         baseFont.Size = Convert.ToSingle(strTemp);
                    }
                    strTemp = child.GetAttribute("style");
                    if (!StringUtil.IsNull(strTemp))
                    {
                        baseFont.Style = Convert.ToInt32(strTemp);
                    }
                }

            }
            catch (Exception e)
            {
                return 1;
            }
            init = true;
            return 0;
        }

        /// <summary>
        /// The tables element is required and must hold at least one table, else the result is 1.
        /// The first table that fails to load gives 2 and leaves the list holding only the tables
        /// before it. GetElementsByTagName matches table elements at any depth under tables.
        /// </summary>
        private int LoadTables(XmlElement root)
        {
            XmlElement info = XmlUtil.GetElement(root, "tables");
            if (info == null)
            {
                return 1;
            }
            XmlNodeList tableList = info.GetElementsByTagName("table");
            if (tableList == null || tableList.Count <= 0)
            {
                return 1;
            }
            tables = new List<TemplateTable>();
            for (int i = 0; i < tableList.Count; ++i)
            {
                TemplateTable t = new TemplateTable();
                if (t.LoadByXML((XmlElement)tableList.Item(i)) > 0)
                {
                    return 2;
                }
                tables.Add(t);
            }
            return 0;
        }

        /// <summary>
        /// Unlike tables, images are optional: a missing element or an empty list returns 0. A bad
        /// image still fails the load with 2.
        /// </summary>
        private int LoadImages(XmlElement root)
        {
            XmlElement info = XmlUtil.GetElement(root, "images");
            if(info == null)
            {
                return 0;
            }

            XmlNodeList imgList = info.GetElementsByTagName("image");
            if(imgList == null || imgList.Count <= 0)
            {
                return 0;
            }
            images = new List<TemplateImage>();
            for (int i = 0; i < imgList.Count; ++i)
            {
                TemplateImage t = new TemplateImage();
                if (t.LoadByXML((XmlElement)imgList.Item(i)) > 0)
                {
                    return 2;
                }
                images.Add(t);
            }
            return 0;
        }

        /// <summary>
        /// Loads the sections in the order info, tables, images and stops at the first failure. The
        /// results map to codes: 5000 when the file cannot be read or parsed, then 5003, 5004 and
        /// 5005 for each section.
        /// </summary>
        public int LoadByXML(string templatePath)
        {
            XmlDocument doc = new XmlDocument();
            // Blocks resolution of external DTDs and entities, as in GetTemplateFile.
            doc.XmlResolver = null;
            try
            {
                doc.Load(templatePath);
            }
            catch (Exception e)
            {
                return 5000;
            }
            if (doc == null)
            {
                return 5002;
            }
            XmlElement root = doc.DocumentElement;

            if (LoadInfo(root) > 0)
            {
                return 5003;
            }
            if (LoadTables(root) > 0)
            {
                return 5004;
            }
            if (LoadImages(root) > 0)
            {
                return 5005;
            }
            return 0;
        }

        /// <summary>
        /// PdfReader reads filePath while the stamper writes, so the stamped output goes to a file
        /// in the TEMP directory. That file is then copied over the original and deleted. Returns 1
        /// on any exception. If the failure comes before File.Copy, the original file is left as it
        /// was.
        /// </summary>
        private int AddImage(string filePath)
        {
            int result = 0;

            PdfReader reader = null;
            PdfStamper stamp = null;
            FileStream fs = null;
            string tempDir = Environment.GetEnvironmentVariable("TEMP");
            string dtnow = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            // The name ends in a local timestamp down to the second, so two calls within the same
            // second build the same temp path.
            string tempPath = tempDir + "\\tempstampfile" + dtnow + ".pdf";
            try
            {
                fs = new FileStream(tempPath, FileMode.Create);
                reader = new PdfReader(filePath);
                stamp = new PdfStamper(reader, fs);
                // The page count lets each image check its page number and loop over every page
                // when its page is 0.
                int n = reader.NumberOfPages;
                if(images != null)
                {
                    for(int i = 0; i < images.Count; ++i)
                    {
                        TemplateImage t = images[i];
                        t.AddImage(stamp, n);
                    }
                }
                // The stamper writes the output when it closes, so it must close before the
                // stream. All three must close before File.Copy reads the temp file.
                stamp.Close();
                reader.Close();
                fs.Close();
                File.Copy(tempPath, filePath, true);
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
            }
            catch (Exception e)
            {
                result = 1;
            }
            finally
            {
                // The success path already closed these, so repeat closes may throw; those
                // exceptions are ignored. The stamper writes to the stream, so the stream closes last.
                try
                {
                    if (null != stamp)
                    {
                        stamp.Close();
                        stamp = null;
                    }
                    if (null != reader)
                    {
                        reader.Close();
                        reader = null;
                    }
                    if (null != fs)
                    {
                        fs.Close();
                    }
                }
                catch (Exception e)
                {
                    
                }
            }
            return result;
        }
        
        /// <summary>
        /// Returns 5011 when no template info was loaded and 5012 when the JSON fails to decode.
        /// Returns 5015 when stamping images fails and 5019 for any other exception while writing
        /// tables. An existing file at filePath is replaced.
        /// </summary>
        public int CreatePDFJSON(string filePath, string jsonData)
        {
            if(!init)
            {
                return 5011;
            }
            object jsonObj = null;
            try
            {
                // The decoded object goes unchanged to every table, and TemplateTR casts it to a
                // Hashtable. The JSON text must therefore be an object at the top level.
                jsonObj = JSON.JsonDecode(jsonData);
            }
            catch (Exception e)
            {
                return 5012;
            }

            System.IO.FileStream pdfStream = null;
            try
            {
                Document document = new Document(pageSize);

                pdfStream = new System.IO.FileStream(filePath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                PdfWriter.GetInstance(document, pdfStream);
                document.Open();
                if (tables != null)
                {
                    TemplateTable tTable = null;
                    for (int i=0; i < tables.Count; ++i)
                    {
                        tTable = tables[i];

                        if (tTable != null)
                        {
                            // GetFont is called once per table, so the font file is loaded again
                            // for each table.
                            tTable.AddTableJSON(document, baseFont.GetFont(), jsonObj);
                        }
                    }
                }
                
                // The document and its file must be closed before AddImage reopens the file for
                // stamping; closing the document leaves the stream open.
                document.Close();
                pdfStream.Close();
                if (AddImage(filePath) > 0)
                {
                    return 5015;
                }
                
            }
            catch (Exception e)
            {
                // On this path the document is not closed, only its stream.
                if (pdfStream != null)
                {
                    pdfStream.Close();
                }
                return 5019;
            }
            return 0;
        }
    }
}
