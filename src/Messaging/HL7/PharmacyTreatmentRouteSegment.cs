/*
 * Declares the RXR segment type as an HL7Segment that adds no fields, only its type code.
 */
namespace RenleRio.Messaging.HL7
{
    public class PharmacyTreatmentRouteSegment : HL7Segment
    {
        public PharmacyTreatmentRouteSegment(HL7Encoding encoding) : base(encoding)
        {
        }

        #region HL7Segment members

        public override string SegmentType => "RXR";

        #endregion
    }
}
