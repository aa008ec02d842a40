using System;

namespace Renmera.Common
{
    /// <summary>
    /// Base of the service's own exceptions; Code is the error code given, or null.
    /// </summary>
    public class RenmeraException : Exception
    {
        public RenmeraException(string message) : base(message)
        {
        }

        public RenmeraException(string code, string message) : base(message)
        {
            Code = code;
        }

        public RenmeraException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public string Code { get; private set; }
    }

    /// <summary>
    /// Wraps a failure after which the job may be tried again.
    /// </summary>
    public class RetryableException : Exception
    {
        public RetryableException(Exception innerException)
            : base(innerException == null ? "Retryable failure" : innerException.Message, innerException)
        {
        }
    }
}
