using System;

namespace RenleRio.Messaging.HL7
{
    public class TranscriptionDocumentSegment : HL7Segment
    {
        /// <summary>
        /// Every new TXA starts with set ID 1 and the current local time as activity time; callers
        /// override these when needed.
        /// </summary>
        public TranscriptionDocumentSegment(HL7Encoding encoding) : base(encoding)
        {
            // default set ID is 1
            this.SetId = "1";
            this.ActivityDateTime = DateTime.Now;
        }

        #region HL7Segment members

        /// <summary>
        ///     Gets the record type (which is always TXA) for this segment.
        /// </summary>
        public override string SegmentType
        {
            get { return "TXA"; }
        }

        /// <summary>
        ///     Gets and sets a sequentially incremented count for every Observation Request Observation Result (PR1) group
        /// </summary>
        public string SetId
        {
            get { return GetField(1); }
            set { SetField(1, value); }
        }

        /// <summary>
        ///     Gets and sets the types of document and sub-types
        /// </summary>
        public string DocumentType
        {
            get { return GetField(2); }
            set { SetField(2, value); }
        }

        /// <summary>
        ///     Sets the content/mime type of the attached document
        /// </summary>
        public DocumentContentPresentation DocumentContentPresentation
        {
            // Only OtherApplicationData is mapped ("AP"); any other value throws HL7Exception.
            set
            {
                switch (value)
                {
                    case DocumentContentPresentation.OtherApplicationData:
                        SetField(3, "AP");
                        break;
                    default:
                        throw new HL7Exception("DocumentContentPresentation " + value + " not supported");
                }
            }
        }

        /// <summary>
        ///     Gets and sets the date/timestamp.
        /// </summary>
        public DateTime? ActivityDateTime
        {
            // Reads back through the HL7 date conversion, so a null value set here reads back as
            // whatever that conversion gives for the stored text.
            get { return HL7Segment.ConvertHL7DateTimeToDateTime(GetField(4)); }
            set { SetField(4, ConvertDateTimeToHL7DateTime(value)); }
        }

        /// <summary>
        ///     Gets and sets the unique document number
        /// </summary>
        public string UniqueDocumentNumber
        {
            get { return GetField(12); }
            set { SetField(12, value); }
        }

        /// <summary>
        ///     Gets and sets the unique document file name
        /// </summary>
        public string UniqueDocumentFileName
        {
            get { return GetField(16); }
            set { SetField(16, value); }
        }

        /// <summary>
        ///     Gets and sets the completion status
        /// </summary>
        public DocumentCompletionStatus DocumentCompletionStatus
        {
            // Only LegallyAuthenticated is mapped ("LA"); any other value throws HL7Exception.
            set
            {
                switch (value)
                {
                    case DocumentCompletionStatus.LegallyAuthenticated:
                        SetField(17, "LA");
                        break;
                    default:
                        throw new HL7Exception("DocumentCompletionStatus " + value + " not supported");
                }
            }
        }

        #endregion
    }
}
