namespace MessageObject.Bizlogic
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Exception that carries an application error code alongside the message.
    /// </summary>
    public class DeException : Exception
    {
        private string errorCode;
        public string ErrorCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.errorCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                this.errorCode = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeException(string strErrorCode, string strExcepitonMsg) : base(strExcepitonMsg)
        {
            this.ErrorCode = strErrorCode;
        }

        /// <summary>
        /// Keeps the causing exception as InnerException while adding the error code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeException(string strErrorCode, string strExcepitonMsg, Exception ex) : base(strExcepitonMsg, ex)
        {
            this.ErrorCode = strErrorCode;
        }
    }
}
