/*
 * Loads the FAQ list from a JSON file next to the executable and drops entries whose time window
 * does not include the current local time. getfaqinfo reads the text through ReadFaqJson,
 * deserializes it into FaqInfo and filters faqhelp in place. Any exception makes it return null,
 * including a missing file, a missing faqhelp list or a date that cannot be parsed.
 */
using MessageObject;
using MessageObject.DateBean;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using log4net;

namespace MessageObject.DateBean
{
    public class FaqInfo
    {
        public List<FaqInfoItem> faqhelp
        {
            get
            {
                return this._faqhelp;
            }
            set
            {
                this._faqhelp = value;
            }
        }

        private List<FaqInfoItem> _faqhelp;
    }

    public class FaqOperate
    {
        public static FaqInfo getfaqinfo()
        {
            try
            {
                string downloadFaq = DetectionContext.Instance.Download_UrlFAQ;
                string faqjson = FaqOperate.ReadFaqJson(downloadFaq);
                FaqInfo faqInfo = JsonConvert.DeserializeObject<FaqInfo>(faqjson);
                for (int i = 0; i < faqInfo.faqhelp.Count; i++)
                {
                    if (faqInfo.faqhelp[i].starttime != null)
                    {
                        DateTime now = DateTime.Now;
                        DateTime start = Convert.ToDateTime(faqInfo.faqhelp[i].starttime);
                        DateTime end = Convert.ToDateTime(faqInfo.faqhelp[i].endtime);
                        // Keeps an entry only when start <= now <= end, so both ends of the window
                        // count as inside it.
                        if (DateTime.Compare(now, start) < 0 || DateTime.Compare(now, end) > 0)
                        {
                            faqInfo.faqhelp.Remove(faqInfo.faqhelp[i]);
                            // Stepping back keeps the next entry, which shifts into slot i, from
                            // being skipped. With A, B and C where A has expired, B is checked
                            // next at index 0.
                            i--;
                        }
                    }
                }
                return faqInfo;
            }
            catch (Exception)
            {
            }
            return null;
        }

        private static string ReadFaqJson(string Url)
        {
            // Startup directory, then a lookup-table separator string, then the configured FAQ
            // file name.
            string faqPath = Application.StartupPath + StringLookup.StringTable.N5b4i3QKVl(1840) + DetectionContext.Instance.FAQ_NAME;
            try
            {
                if (File.Exists(faqPath))
                {
                    StreamReader streamReader = new StreamReader(faqPath, Encoding.UTF8);
                    string result = streamReader.ReadToEnd();
                    streamReader.Close();
                    return result;
                }
                // A missing file gives an empty string, which deserializes to null, so getfaqinfo
                // then fails on faqhelp and returns null.
                return "";
            }
            catch (Exception)
            {
            }
            // A read error gives null, which DeserializeObject rejects, so getfaqinfo also returns
            // null.
            return null;
        }

        protected static readonly log4net.ILog logger = log4net.LogManager.GetLogger(StringLookup.StringTable.N5b4i3QKVl(5704));
    }

}
