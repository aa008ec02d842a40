using Renmera.Common;

namespace RenleRio
{
    /// <summary>
    /// Custom Request exception for the PCEHR services
    /// </summary>
    public class PcehrException : RenmeraException
    {
        /// <summary>
        /// Initilise the exception with a message
        /// </summary>
        /// <param name="message"></param>
        public PcehrException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// Set the error message with an error code for the message
        /// </summary>
        /// <param name="code"></param>
        /// <param name="message"></param>
        public PcehrException(string code, string message)
            : base(code, message)
        {

        }
    }
}
