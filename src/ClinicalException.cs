/*
 * Exception for clinical-side failures; it adds no state of its own and hands the message, code or
 * inner exception straight to the RenmeraException base constructors.
 */
using System;
using Renmera.Common;

namespace RenleRio
{
    public class ClinicalException : RenmeraException
    {
        public ClinicalException(string message) : base(message)
        {
        }

        public ClinicalException(string code, string message) : base(code, message)
        {
        }

        public ClinicalException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

   
}
