using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application; using Newtonsoft.Json;namespace MessageObject.DateBean
{
    

    /// <summary>
    /// One FAQ entry as read from JSON; property names are lower case so they match the JSON keys
    /// by name.
    /// </summary>
    public class FaqInfoItem
    {
        public string faqtype
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._faqtype;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._faqtype = value;
            }
        }

        /// <summary>
        /// Held as text and parsed later with Convert.ToDateTime, so its format follows the current
        /// culture.
        /// </summary>
        public string starttime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._starttime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._starttime = value;
            }
        }

        /// <summary>
        /// Only read when starttime is set; an entry with starttime but no endtime compares against
        /// DateTime.MinValue and is dropped.
        /// </summary>
        public string endtime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._endtime;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._endtime = value;
            }
        }

        public string faqtitle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._faqtitle;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._faqtitle = value;
            }
        }

        public string faqcontent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._faqcontent;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this._faqcontent = value;
            }
        }

        /// <summary>
        /// Kept as a plain string and never checked here as a link.
        /// </summary>
        public string faqurl
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this._faqurl;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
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
