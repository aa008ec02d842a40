/*
 * Exception hierarchy for Argus messaging under ClinicalException. Callers can catch every Argus
 * failure through ArgusException or single out connection failures, unknown addresses and send
 * failures. No type adds state, and every constructor forwards unchanged to its base.
 */
using System;

namespace RenleRio.Messaging.Argus
{
   
    public class ArgusException : ClinicalException
    {
        public ArgusException(string message) : base(message)
        {
        }

        public ArgusException(string code, string message) : base(code, message)
        {
        }

        public ArgusException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ArgusConnectionFailureException : ArgusException
    {
        public ArgusConnectionFailureException(string message) : base(message)
        {
        }

        public ArgusConnectionFailureException(string code, string message) : base(code, message)
        {
        }

        public ArgusConnectionFailureException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Has no code-and-message constructor, unlike the two types above.
    /// </summary>
    public class ArgusAddressNotFoundException : ArgusException
    {
        public ArgusAddressNotFoundException(string message)
            : base(message)
        {
        }

        public ArgusAddressNotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }

    /// <summary>
    /// Can only be built from a message; it takes no code and no inner exception.
    /// </summary>
    public class ArgusSendException : ArgusException 
    {

        public ArgusSendException(string message)
            : base(message)
        {
        }

}
}
