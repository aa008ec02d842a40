/*
 * Thrown by the HL7 classes for bad indices or unsupported values.
 */
using System;

namespace RenleRio.Messaging.HL7
{
    public class HL7Exception : ApplicationException
    {
        public HL7Exception(string message)
            : base(message)
        {
        }
    }
}
