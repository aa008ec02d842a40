/*
 * Unit tests of the HL7 v2 message and segment builders: the exact text of an MDM document message
 * and a REF header, escaping of delimiters and line breaks, how provider identifiers fill PV1-9,
 * repeats in PID and PV1 fields, and conversion of dates to and from HL7 timestamps. Segments are
 * built with a fresh HL7Encoding and whole lines are compared, so any change to field order or
 * empty-field padding shows as a string mismatch. Date fields are set to null where present so the
 * expected text does not depend on the clock.
 */
using System;
using RenleRio.Messaging.Common;
using RenleRio.Messaging.HL7;
using Xunit;

namespace RenleRio.Tests
{
    /// <summary>
    /// The HL7 v2 text the secure-messaging and HL7 file jobs write (Hl7MessageSender builds these messages).
    /// </summary>
    public class Hl7Tests
    {
        [Fact]
        public void MdmMessage_as_the_smd_job_builds_it_gives_fixed_field_positions_and_cr_after_each_segment()
        {
            var msg = new HL7ManagementDocumentMessage();
            MessageHeaderSegment hdr = msg.New();
            // Null dates leave their fields empty; the others below are nulled for the same
            // reason.
            hdr.MessageDateTime = null;
            hdr.SendingHpiOFacility = "8003621566684455";
            hdr.ReceivingHpiOFacility = "";            // blank: MSH-6 stays empty
            hdr.ReceivingApplication = "Clinic";
            hdr.MessageId = "42";
            EventSegment evt = msg.AddEventSegment();
            evt.EventTypeCode = "T02";
            evt.RecordDateTime = null;
            TranscriptionDocumentSegment txa = msg.AddTranscriptionDocumentSegment();
            txa.ActivityDateTime = null;
            txa.DocumentType = "NEHTA";
            // Enum values are written as their two-letter codes, AP here and LA for the completion
            // status, as the expected TXA line shows.
            txa.DocumentContentPresentation = DocumentContentPresentation.OtherApplicationData;
            txa.UniqueDocumentNumber = "DOC1";
            txa.UniqueDocumentFileName = "PACKAGE.ZIP";
            txa.DocumentCompletionStatus = DocumentCompletionStatus.LegallyAuthenticated;
            ObservationResultSegment obx = msg.AddObservationResultSegment();
            obx.ObservationDateTime = null;
            // The bytes 1, 2, 3 become "AQID" in base64 inside OBX-5, typed as application/zip.
            obx.AddCdaZipDocument("57133-1", "Referral Note", new byte[] { 1, 2, 3 });

            // The sending facility is written as the HPI-O, an ISO OID ending in that same HPI-O,
            // and "ISO"; every segment ends with a carriage return only.
            Assert.Equal(
                "MSH|^~\\&|Renmera|8003621566684455^1.2.36.1.2001.1003.0.8003621566684455^ISO|Clinic||||MDM^T02^MDM_T02|42|P|2.3.1|||NE|AL|AU||EN^^ISO639\r" +
                "EVN|T02|\r" +
                "TXA|1|NEHTA|AP|||||||||DOC1||||PACKAGE.ZIP|LA\r" +
                "OBX|1|ED|57133-1^Referral Note^LN||^application^zip^base64^AQID||||||F|||\r",
                msg.GetMessage());
            // The header segment built by New stays reachable through the message after building.
            Assert.Equal("42", msg.MessageHeaderSegment.MessageId);
            // An MDM message has no place for an observation request segment, so adding one throws
            // HL7Exception.
            Assert.Throws<HL7Exception>(() => msg.AddObservationRequestSegment());
        }

        [Fact]
        public void ReferralMessage_header_as_hl7_2_4_carries_ref_i12_and_the_au_profile()
        {
            var msg = new HL7ReferralMessage();
            MessageHeaderSegment hdr = msg.New();
            hdr.MessageDateTime = null;
            hdr.SendingFacility = "SENDER";
            hdr.ReceivingFacility = "RCV";
            hdr.MessageId = "7";
            // Compared with the MDM header, this sets version 2.4 with the AU profile components,
            // the country to AUS and the language without a coding system.
            hdr.InitializeAsHL724();

            Assert.Equal("MSH|^~\\&|Renmera|SENDER||RCV|||REF^I12^REF_I12|7|P|2.4^AUS^HL7AU-OO-REF-SIMPLIFIED-201706-L1|||NE|AL|AUS||EN^^\r",
                msg.GetMessage());
        }

        [Fact]
        public void Values_are_escaped_so_delimiters_and_line_breaks_cannot_split_the_message()
        {
            var evt = new EventSegment(new HL7Encoding());
            // Each delimiter maps to its HL7 escape: | to \F\, ^ to \S\, ~ to \R\, \ to \E\, & to
            // \T\, and LF and CR become the hex escapes \X000A\ and \X000D\.
            Assert.Equal("a\\F\\b\\S\\c\\R\\d\\E\\e\\T\\f\\X000A\\g\\X000D\\h", evt.EncodeLine("a|b^c~d\\e&f\ng\rh"));

            evt.EventTypeCode = "|x\r\n";
            evt.RecordDateTime = null;
            // Property setters escape too, so a value with a field separator and CRLF stays inside
            // EVN-1.
            Assert.Equal("EVN|\\F\\x\\X000D\\\\X000A\\|", evt.GetHL7TextLine());
        }

        /// <summary>
        /// With both HPI-I and HPI-O, PV1-9 holds HPII@HPIO typed NPIO; with HPI-I alone it is
        /// typed NPI; without HPI-I the provider number typed AUSHICPR is used even when an HPI-O
        /// is given; with nothing only the name is written.
        /// </summary>
        [Theory]
        [InlineData("8003610000000001", "8003620000000002", "", "8003610000000001@8003620000000002^Smith^John^A^^Dr^^^AUSHIC^^^^NPIO")]
        [InlineData("8003610000000001", "", "123456AB", "8003610000000001^Smith^John^A^^Dr^^^AUSHIC^^^^NPI")]
        [InlineData("", "8003620000000002", "123456AB", "123456AB^Smith^John^A^^Dr^^^AUSHICPR")]
        [InlineData("", "", "", "^Smith^John^A^^Dr")]
        public void Provider_is_identified_by_hpii_before_provider_number(string hpiI, string hpiO, string providerNumber, string expectedPv1_9)
        {
            var pv1 = new PatientVisitSegment(new HL7Encoding());
            var name = new Person("Smith", "John", "A") { Prefix = "Dr" };
            pv1.SetAssigneeProvider(new Provider { Name = name, HpiI = hpiI, HpiO = hpiO, ProviderNumber = providerNumber });

            // PV1-2 is N for each row, and the identifier under test is PV1-9.
            Assert.Equal("PV1||N|||||||" + expectedPv1_9, pv1.GetHL7TextLine());
        }

        [Fact]
        public void Provider_without_an_hpii_gets_no_hpii_repeat()
        {
            var prd = new ProviderSegment(new HL7Encoding(), Role.Referring, new Provider { Name = new Person("Jones", "Ann", ""), ProviderNumber = "P1", HpiI = null });

            // With a null HPI-I no NPI-typed repeat appears, while the provider number still reads
            // back.
            Assert.DoesNotContain("NPI", prd.GetHL7TextLine());
            Assert.Equal("P1", prd.ProviderNumber);
        }

        [Fact]
        public void Patient_phone_numbers_read_back_and_are_replaced_in_place()
        {
            var pid = new PatientSegment(new HL7Encoding());
            pid.HomePhone = "0390000000";
            pid.Email = "ann@example.org";
            // Setting HomePhone again replaces its repeat rather than adding a new one.
            pid.HomePhone = "0391111111";

            Assert.Equal("0391111111", pid.HomePhone);
            Assert.Equal("ann@example.org", pid.Email);
            Assert.Equal("", pid.WorkPhone);
            // Field 13 holds two repeats, home phone and email; the unset work phone reads back as
            // empty.
            Assert.Equal(2, pid.GetFieldRepeatCount(13));
        }

        [Fact]
        public void Referring_providers_are_appended_as_repeats()
        {
            var pv1 = new PatientVisitSegment(new HL7Encoding());
            pv1.AddReferringProvider(new Provider { Name = new Person("Jones", "Ann", ""), ProviderNumber = "P1" });
            pv1.AddReferringProvider(new Provider { Name = new Person("Brown", "Bob", ""), ProviderNumber = "P2" });

            // Each referring provider becomes a ~-separated repeat of PV1-8, identified by
            // provider number typed AUSHICPR.
            Assert.Equal("PV1||N||||||P1^Jones^Ann^^^^^^AUSHICPR~P2^Brown^Bob^^^^^^AUSHICPR", pv1.GetHL7TextLine());
        }

        [Fact]
        public void Dates_are_written_with_local_offset_and_read_back_with_offsets_and_fractions()
        {
            var seg = new EventSegment(new HL7Encoding());
            var local = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local);
            // The expected suffix is built from this machine's own offset on that date, so the
            // test passes in any time zone.
            TimeSpan localOffset = ((DateTimeOffset)local).Offset;
            string offset = (localOffset < TimeSpan.Zero ? "-" : "+") + localOffset.Duration().ToString("hhmm");

            Assert.Equal("20240102030405" + offset, seg.ConvertDateTimeToHL7DateTime(local));
            // A UTC input is converted to local time before formatting, so both inputs give the
            // same text.
            Assert.Equal("20240102030405" + offset, seg.ConvertDateTimeToHL7DateTime(local.ToUniversalTime()));
            Assert.Equal("", seg.ConvertDateTimeToHL7DateTime(null));
            // Parsing the written text gives back the original local time.
            Assert.Equal(local, HL7Segment.ConvertHL7DateTimeToDateTime(seg.ConvertDateTimeToHL7DateTime(local)));

            // An explicit offset is honoured and the result converted to local time; the
            // four-digit fraction is dropped.
            Assert.Equal(new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.FromHours(10)).LocalDateTime,
                HL7Segment.ConvertHL7DateTimeToDateTime("20240101120000.1234+1000"));
            Assert.Equal(new DateTimeOffset(2024, 1, 1, 12, 0, 0, TimeSpan.FromHours(-5)).LocalDateTime,
                HL7Segment.ConvertHL7DateTimeToDateTime("20240101120000.12-0500"));
            // Without an offset the time is taken as is, and the .5 fraction is discarded, not
            // rounded.
            Assert.Equal(new DateTime(2024, 1, 1, 12, 0, 0), HL7Segment.ConvertHL7DateTimeToDateTime("20240101120000.5"));
            // A date alone gives midnight.
            Assert.Equal(new DateTime(2024, 1, 1), HL7Segment.ConvertHL7DateTimeToDateTime("20240101"));
            // Unparseable text gives null rather than throwing.
            Assert.Null(HL7Segment.ConvertHL7DateTimeToDateTime("not a date"));
        }
    }
}
