/*
 * Exception used by ELSServices, built from a message or from a code and a message.
 */
namespace RenleRio
{
    using Renmera.Common;


    internal class ELSException : RenmeraException
    {
        public ELSException(string message)
            : base(message)
        { }

        public ELSException(string code, string message)
            : base(code, message)
        { }
    }

}
