/*
 * Builds the OBX observation result segment that carries a document: formatted text, base64
 * binary, or a base64 zip identified by a LOINC code. The constructor sets set id 1, final status
 * and the current time. Each Add method writes the value type in field 2, the identifier and its
 * coding in field 3, and the content in field 5.
 */
using System;
using System.Globalization;

namespace RenleRio.Messaging.HL7
{
    public class ObservationResultSegment : HL7Segment
    {
        public ObservationResultSegment(HL7Encoding encoding)
            : base(encoding)
        {
            SetId = 1;
            ObservationResultStatus = ObservationResultStatus.FinalResult;
            ObservationDateTime = DateTime.Now;
        }

        public override string SegmentType
        {
            get { return "OBX"; }
        }

        public int? SetId
        {
            get
            {
                var field = GetField(1);
                if (field.Length > 0)
                {
                    int value;
                    if (Int32.TryParse(field, out value))
                        return value;
                    else
                        throw new HL7Exception("Invalid OBR SetID");
                }
                else
                    return null;
            }

            set { SetField(1, value != null ? value.Value.ToString(CultureInfo.InvariantCulture) : ""); }
        }

        public void AddFormattedTextDocument(string documentType, string document)
        {
            SetField(2, "FT");
            SetField(3, documentType);
            SetField(3, 2, "Display format in " + documentType);
            SetField(3, 3, "AUSPDI");
            // Only the exact, case-sensitive type RTF is flattened. Environment.NewLine sequences
            // become spaces first, then any carriage return left over does too.
            SetField(5, documentType.Equals("RTF") ? document.Replace(Environment.NewLine, " ").Replace("\r", " ") : document);
        }

        public void AddBinaryDocument(string documentType, byte[] document)
        {
            SetField(2, "ED");
            SetField(3, documentType);
            SetField(3, 2, "Display format in " + documentType);
            SetField(3, 3, "AUSPDI");
            // Field 5 is filled from component 2 onward with application, the lowercased type,
            // Base64 and the encoded bytes without line breaks. A PDF type gives pdf in component
            // 3.
            SetField(5, 2, "application");
            SetField(5, 3, documentType.ToLower());
            SetField(5, 4, "Base64");
            SetField(5, 5, Convert.ToBase64String(document, Base64FormattingOptions.None));
        }

        public void AddBinaryDocument(string documentType, string document)
        {
            // Text is encoded as UTF-8 first. For RTF, only Environment.NewLine sequences are
            // replaced here, whereas the formatted-text method also replaces lone carriage
            // returns.
            var documentBytes = System.Text.Encoding.UTF8.GetBytes(documentType.Equals("RTF") ? document.Replace(Environment.NewLine, " ") : document);
            AddBinaryDocument(documentType, documentBytes);
        }

        public void AddCdaZipDocument(string loincCode, string loincDescription, byte[] document)
        {
            SetField(2, "ED");
            SetField(3, 1, loincCode);
            SetField(3, 2, loincDescription);
            SetField(3, 3, "LN");
            SetField(5, 2, "application");
            SetField(5, 3, "zip");
            SetField(5, 4, "base64");
            SetField(5, 5, Convert.ToBase64String(document, Base64FormattingOptions.None));
        }

        public ObservationResultStatus ObservationResultStatus
        {
            set
            {
                // Only FinalResult is supported, and it writes F to field 11; any other status
                // throws.
                switch (value)
                {
                    case ObservationResultStatus.FinalResult:
                        SetField(11, "F");
                        break;
                    default:
                        throw new HL7Exception("Observation Result Status " + value.ToString() + " not implemented");
                }
            }
        }

        public DateTime? ObservationDateTime
        {
            get { return ConvertHL7DateTimeToDateTime(GetField(14)); }
            set { SetField(14, ConvertDateTimeToHL7DateTime(value)); }
        }
    }
}
