/*
 * Declares the RXO segment type as an HL7Segment with no fields of its own, built on the message's
 * shared encoding.
 */
using Renmera.Common;

// ReSharper disable once CheckNamespace
namespace RenleRio.Messaging.HL7
{
    public class PharmacyTreatmentOrderSegment : HL7Segment
    {
        public PharmacyTreatmentOrderSegment(HL7Encoding encoding) : base(encoding)
        {
        }

        #region HL7Segment members

        public override string SegmentType => "RXO";

        #endregion
    }
}
