/*
 * Exception type that carries an ERR_TYPE, an optional description and a tag supplied by the
 * caller. The two shorter constructors chain to the three-argument one, and ToString prints all
 * three values.
 */
using System;

namespace com.next.errors
{
    public class NMError : Exception {
        /// <summary>
        /// Copies only e.Message into ErrMessage and sets the type to EXCEPTION_MESSAGE. The
        /// wrapped exception is not kept, and e must not be null because its Message is read.
        /// </summary>
        public NMError(Exception e, string errorTag) : this(ERR_TYPE.EXCEPTION_MESSAGE, e.Message, errorTag) {

        }

        public NMError(ERR_TYPE errorType, string errorTag) : this(errorType, null, errorTag) {

        }

        public NMError(ERR_TYPE errorType, string errorDescription, string errorTag) {
            this.ErrorType = errorType;
            this.ErrMessage = errorDescription;
            this.ErrorTag = errorTag;
        }

        public string ErrMessage { get; private set; }
        public string ErrorTag { get; private set; }
        public ERR_TYPE ErrorType { get; private set; }

        public override string ToString()
        {
            return string.Format("[NMError: ErrMessage={0} ErrorTag={1} ErrorType={2}]", ErrMessage, ErrorTag, ErrorType.ToString ());
        }
    }
}
