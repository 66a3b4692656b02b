/*
 * Exception that carries an application error code alongside its message, with an optional inner
 * exception for wrapping a lower-level failure.
 */
namespace MessageObject.Bizlogic
{
    using System;

    public class DeException : Exception
    {
        private string errorCode;
        public string ErrorCode
        {
            get
            {
                return this.errorCode;
            }
            set
            {
                this.errorCode = value;
            }
        }

        /// <summary>
        /// Both constructors set the code through the property; a null code is accepted unchanged.
        /// </summary>
        public DeException(string strErrorCode, string strExcepitonMsg) : base(strExcepitonMsg)
        {
            this.ErrorCode = strErrorCode;
        }

        public DeException(string strErrorCode, string strExcepitonMsg, Exception ex) : base(strExcepitonMsg, ex)
        {
            this.ErrorCode = strErrorCode;
        }
    }
}
