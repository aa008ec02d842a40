/*
 * Builds the OBR observation request segment. Each property maps to a fixed field or component
 * through the base segment's field helpers, and the set id defaults to 1. Several setters have no
 * getter. OrderNumber and OrderApplicationID both write into field 3, and providers go into field
 * 16 or as repeated entries in field 28.
 */
using System;
using System.Globalization;
using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    public class ObservationRequestSegment : HL7Segment
    {
        public ObservationRequestSegment(HL7Encoding encoding)
            : base(encoding)
        {
            SetId = 1;
        }

        public override string SegmentType
        {
            get { return "OBR"; }
        }

        public int? SetId
        {
            get
            {
                // An empty field reads as null, and non-numeric text throws. Writing null stores
                // an empty field, and numbers are written with the invariant culture.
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

        public DateTime? CollectedDateTime
        {
            get { return ConvertHL7DateTimeToDateTime(GetField(7)); }
            set { SetField(7, ConvertDateTimeToHL7DateTime(value)); }
        }

        public DateTime? RequestedDateTime
        {
            get { return ConvertHL7DateTimeToDateTime(GetField(6)); }
            set
            {
                SetField(6, ConvertDateTimeToHL7DateTime(value));
                // The same requested time is also written to component 4 of field 27, so both
                // places stay in step. The getter reads only field 6.
                SetField(27, 4, ConvertDateTimeToHL7DateTime(value));
            }
        }

        public string TestName
        {
            set { SetField(4, 2, value); }
        }

        public string OrderNumber
        {
            set { SetField(3, value); }
        }

        public string OrderApplicationID
        {
            get { return GetField(3, 2); }
            set { SetField(3, 2, value); }
        }

        public string OrderPhone
        {
            set { SetField(17, value); }
        }

        public void SetOrderingProviderName(Provider providerName)
        {
            SetProvider(16, providerName);
        }

        public void AddCopyToProviderName(Provider providerName)
        {
            int freeField = FieldRepeatFreeSlot(28);
            // The guard throws once FieldRepeatFreeSlot for field 28 returns a value above 5.
            // Otherwise the provider is added as another entry there.
            if (freeField > 5)
                throw new HL7Exception("AddCopyToProviderName (OBR-28) only supports up to 5 copy tos");
            AddProvider(28, providerName);
        }

        public DateTime? ResultReportStatusChangeDateTime
        {
            get { return ConvertHL7DateTimeToDateTime(GetField(22)); }
            set { SetField(22, ConvertDateTimeToHL7DateTime(value)); }
        }

        public string ClinicalInfo
        {
            get { return GetField(13); }
            set { SetField(13, value); }
        }
    }
}
