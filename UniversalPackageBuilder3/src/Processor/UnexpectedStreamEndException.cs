using System;
using System.Runtime.Serialization;

namespace UniversalPackageBuilder3.Processor
{
    /// <summary>
    /// Raised when a stream ends before the expected data. The parameterless form uses a default
    /// message.
    /// </summary>
    public class UnexpectedStreamEndException : ApplicationException
    {
        public UnexpectedStreamEndException() : base("异常的文件结束") { }

        public UnexpectedStreamEndException(string message) : base(message) { }

        public UnexpectedStreamEndException(string message, Exception innerException) : base(message, innerException) { }

        protected UnexpectedStreamEndException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
