/*
 * Thrown and caught inside CaptureWindow.btOk_Click when SignatureConfirm returns under 100, which
 * restarts signing. All four constructors pass straight to Exception, and the protected one
 * supports deserialization for the [Serializable] type.
 */
using System;
using System.Runtime.Serialization;

namespace SignoAPI
{
    [Serializable]
    class SignatureTooShortException : Exception
    {
        public SignatureTooShortException()
        {
        }

        public SignatureTooShortException(string message) : base(message)
        {
        }

        public SignatureTooShortException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected SignatureTooShortException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
