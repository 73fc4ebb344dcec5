using System;

namespace SalCDK
{
    /// <summary>
    /// CSalException extends System.Exception to encapsulate exception
    /// information found within the SalCDK library
    /// </summary>
    public class CSalException : Exception
    {
        private string sourceClass;

        /// <summary>
        /// Set by the thrower after construction; it is not part of Message.
        /// </summary>
        public string SourceClass
        {
            get { return sourceClass; }
            set { sourceClass = value; }
        }
        private string sourceFcn;

        public string SourceFcn
        {
            get { return sourceFcn; }
            set { sourceFcn = value; }
        }

        /// <summary>
        /// msg becomes Message, and inner is kept as InnerException.
        /// </summary>
        public CSalException(Exception inner, string msg)
            : base(msg, inner)
        {

        }
    }
}
