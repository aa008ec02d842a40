/*
 * Represents an HL7 EVN segment. Field 1 holds the event type code, and field 2 holds the recorded
 * date/time, which is set to the current local time on construction.
 */
using System;

namespace RenleRio.Messaging.HL7
{
    public class EventSegment : HL7Segment
    {
        public EventSegment(HL7Encoding encoding)
            : base(encoding)
        {
      
            RecordDateTime = System.DateTime.Now;
        }

        public override string SegmentType
        {
            get { return "EVN"; }
        }

        /// <summary>
        /// Event Type Code
        /// </summary>
        public string EventTypeCode
        {
            get { return GetField(1); }
            set { SetField(1, value); }
        }

        /// <summary>
        /// Recorded Date/Time
        /// </summary>
        public DateTime? RecordDateTime
        {
            // Converts between DateTime? and the HL7 text in field 2 through the base class
            // helpers.
            get { return HL7Segment.ConvertHL7DateTimeToDateTime(GetField(2)); }
            set { SetField(2, ConvertDateTimeToHL7DateTime(value)); }
        }
    }
}
