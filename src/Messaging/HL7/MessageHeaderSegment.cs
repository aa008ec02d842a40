/*
 * Builds the MSH header segment. Each property reads or writes a fixed field number, or one
 * component of it, through the base segment's GetField and SetField. The constructor fills in the
 * sending application, the current timestamp, version 2.3.1, acknowledgement types, country,
 * language and character set. InitializeAsHL724 partly overrides these for version 2.4. Some
 * properties overlap: SendingFacility and SendingHpiOFacility both use field 4, ReceivingFacility
 * and ReceivingHpiOFacility both use field 6, and Language and CharacterSet both use field 19.
 */
using System;
using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    public class MessageHeaderSegment : HL7Segment
    {
        public MessageHeaderSegment(HL7Encoding encoding)
            : base(encoding)
        {
            SendingApplication = "Renmera";
            MessageDateTime = DateTime.Now;
            HL7Version = "2.3.1";
            ProcessingId = "P";
            AcceptAcknowledgementType = "NE";
            ApplicationAcknowledgementType = "AL";
            CountryCode = "AU";
            Language = "EN";
            CharacterSet = "ISO639";
        }

        public void InitializeAsHL724()
        {
            //this needs to be called after New() e.g.; var referralMsg = new HL7ReferralMessage(); var messageHeaderSegment = referralMessage.New();
            HL7Version = "2.4";
            // Components 2 and 3 of field 12 are filled in next to the version. The character set
            // that the constructor wrote in field 19, component 3, is then blanked.
            SetField(12, 2, "AUS");
            SetField(12, 3, "HL7AU-OO-REF-SIMPLIFIED-201706-L1");
            CountryCode = "AUS";
            CharacterSet = "";
        }

        public override string SegmentType
        {
            get { return "MSH"; }
        }

        public string SendingApplication
        {
            get { return GetField(3); }
            set { SetField(3, value); }
        }

        public string SendingFacility
        {
            get { return GetField(4); }
            set { SetField(4, value); }
        }

        public string SendingHpiOFacility
        {
            get { return GetHpiOFacility(4); }
            set { SetHpiOFacility(value, 4); }
        }

        public string ReceivingHpiOFacility
        {
            get { return GetHpiOFacility(6); }
            set { SetHpiOFacility(value, 6); }
        }

        private void SetHpiOFacility(string hpiO, int fieldindex)
        {
            // Blank or whitespace input leaves the field untouched, and the value must not be null
            // because Trim is called on it. Otherwise components 1 to 3 receive the identifier,
            // the same identifier behind a fixed prefix, and ISO.
            if (hpiO.Trim().Equals(""))
                return;
            SetField(fieldindex, 1, hpiO);
            SetField(fieldindex, 2, "1.2.36.1.2001.1003.0." + hpiO); //Requested by Nehta
            SetField(fieldindex, 3, "ISO");
        }

        private string GetHpiOFacility(int fieldindex)
        {
            // All three components must be non-blank, or this throws. The result joins them with
            // no separator, so components A, B and ISO give ABISO.
            if (GetField(fieldindex, 1).Trim().Equals("") || GetField(fieldindex, 2).Trim().Equals("") || GetField(fieldindex, 3).Trim().Equals(""))
                throw new HL7Exception("Incorrect HpiO Facility");
            return GetField(fieldindex, 1) + GetField(fieldindex, 2) + GetField(fieldindex, 3);
        }

        public string ReceivingApplication
        {
            get { return GetField(5); }
            set { SetField(5, value); }
        }

        public string ReceivingFacility
        {
            get { return GetField(6); }
            set { SetField(6, value); }
        }

        public DateTime? MessageDateTime
        {
            get { return ConvertHL7DateTimeToDateTime(GetField(7)); }
            set { SetField(7, ConvertDateTimeToHL7DateTime(value)); }
        }

        public string MessageType
        {
            get { return GetField(9); }
            set { SetField(9, value); }
        }

        public void SetMessageType(string messageTypeId, string triggerEventId, string messageStructureId)
        {
            SetField(9, 1, messageTypeId);
            SetField(9, 2, triggerEventId);
            SetField(9, 3, messageStructureId);
        }

        public string MessageId
        {
            get { return GetField(10); }
            set { SetField(10, value); }
        }

        public void GenerateRandomMessageId()
        {
            // Each call stores a new GUID string and replaces any earlier id.
            MessageId = Guid.NewGuid().ToString();
        }

        public string ProcessingId
        {
            get { return GetField(11); }
            set { SetField(11, value); }
        }

        public string HL7Version
        {
            get { return GetField(12); }
            set { SetField(12, value); }
        }

        public string AcceptAcknowledgementType
        {
            get { return GetField(15); }
            set { SetField(15, value); }
        }

        public string ApplicationAcknowledgementType
        {
            get { return GetField(16); }
            set { SetField(16, value); }
        }

        public string CountryCode
        {
            get { return GetField(17); }
            set { SetField(17, value); }
        }

        public string Language
        {
            get { return GetField(19); }
            set { SetField(19, value); }
        }

        public string CharacterSet
        {
            get { return GetField(19, 3); }
            set { SetField(19, 3, value); }
        }

        public override string GetHL7TextLine()
        {
            // MSH is rendered differently from other segments. The field separator itself stands
            // in for field 1 and the four encoding characters stand in for field 2. With the
            // default encoding the line starts MSH|^~\& and the base rendering continues from
            // field 3.
            return SegmentType + Encoding.FieldSeparator + Encoding.ComponentSeparator + Encoding.RepeatCharacter
                + Encoding.EscapeCharacter + Encoding.SubComponentSeparator + GetHL7TextLine(3);
        }
    }
}
