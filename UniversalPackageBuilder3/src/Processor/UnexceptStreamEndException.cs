/*
 * Exception type for a stream that ends before the expected data. The parameterless constructor
 * supplies a fixed default message, and the protected constructor supports serialization.
 */
using System;
using System.Runtime.Serialization;

namespace UniversalPackageBuilder3.Processor
{
    public class UnexceptStreamEndException : ApplicationException
    {
        public UnexceptStreamEndException() : base("异常的文件结束") { }

        public UnexceptStreamEndException(string message) : base(message) { }

        public UnexceptStreamEndException(string message, Exception innerException) : base(message, innerException) { }

        protected UnexceptStreamEndException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
