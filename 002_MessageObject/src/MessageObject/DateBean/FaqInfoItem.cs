/*
 * Holds one FAQ entry as read by Newtonsoft.Json, which binds each property to the JSON key of the
 * same name. All six values are plain strings, and only starttime and endtime are parsed later, by
 * FaqOperate.getfaqinfo, to decide whether the entry is shown.
 */
using Newtonsoft.Json;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace MessageObject.DateBean
{
    public class FaqInfoItem
    {
        public string faqtype
        {
            get
            {
                return this._faqtype;
            }
            set
            {
                this._faqtype = value;
            }
        }

        /// <summary>
        /// A non-null starttime turns on the time-window check, and endtime must then be set too.
        /// Convert.ToDateTime turns a null endtime into DateTime.MinValue, so the entry would
        /// always count as expired and be dropped.
        /// </summary>
        public string starttime
        {
            get
            {
                return this._starttime;
            }
            set
            {
                this._starttime = value;
            }
        }

        /// <summary>
        /// Read only when starttime is not null, and must be in a form Convert.ToDateTime accepts
        /// or the whole load fails.
        /// </summary>
        public string endtime
        {
            get
            {
                return this._endtime;
            }
            set
            {
                this._endtime = value;
            }
        }

        public string faqtitle
        {
            get
            {
                return this._faqtitle;
            }
            set
            {
                this._faqtitle = value;
            }
        }

        public string faqcontent
        {
            get
            {
                return this._faqcontent;
            }
            set
            {
                this._faqcontent = value;
            }
        }

        public string faqurl
        {
            get
            {
                return this._faqurl;
            }
            set
            {
                this._faqurl = value;
            }
        }

        private string _faqtype;

        private string _starttime;

        private string _endtime;

        private string _faqtitle;

        private string _faqcontent;

        private string _faqurl;
    }

}
