/*
 * Builds an HL7 message as an ordered list of segments and renders it as text. New clears the list
 * and puts a message header first. Each Add method then creates one segment, appends it and
 * returns it so the caller can fill its fields. Every segment is built with the one HL7Encoding
 * instance the message owns. Segments are emitted in the order they were added, so New must come
 * before any Add call for the header to lead. Lookups go either by 1-based position or by the
 * exact runtime type of the segment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Nehta.VendorLibrary.PCEHR;

// ReSharper disable once CheckNamespace
namespace RenleRio.Messaging.HL7
{
    public class HL7Message
    {
        private readonly HL7Encoding _encoding = new HL7Encoding();
        private readonly List<HL7Segment> _segments = new List<HL7Segment>();

        /// <summary>
        /// Protected, so only derived message classes can be created; a subclass such as
        /// HL7ManagementDocumentMessage overrides New to set its message type.
        /// </summary>
        protected HL7Message()
        {
        }

        /// <summary>
        /// Position is 1-based: GetSegment(1) returns the first segment added after New. Any value
        /// below 1 or above the segment count throws HL7Exception instead of an index error.
        /// </summary>
        public HL7Segment GetSegment(int segment)
        {
            if (segment <= 0) throw new HL7Exception("Segment must be 1 or greater");
            if (segment > _segments.Count)
                throw
                    new HL7Exception("The Segment " + segment.ToString(CultureInfo.InvariantCulture) +
                                     " does not exist. The number of segments is " + _segments.Count + ".");

            return _segments[segment - 1];
        }

        /// <summary>
        /// Returns the first segment whose runtime type equals type exactly, so a subclass of the
        /// requested type does not match; returns null when none does.
        /// </summary>
        protected HL7Segment GetSegmentByType(Type type)
        {
            HL7Segment result = null;

            for (int idx = 0; idx < _segments.Count && result == null; idx++)
                if (type == _segments[idx].GetType()) result = _segments[idx];

            return result;
        }

        /// <summary>
        /// Writes the same text GetMessage builds, replacing any existing file of that name.
        /// </summary>
        public void Export(string filename)
        {
            File.WriteAllText(filename, GetMessage());
        }

        /// <summary>
        /// Throws HL7Exception when no segment exists yet, and yields null if the first segment is
        /// not a MessageHeaderSegment.
        /// </summary>
        public MessageHeaderSegment MessageHeaderSegment => GetSegment(1) as MessageHeaderSegment;

        public virtual MessageHeaderSegment New()
        {
            MessageHeaderSegment segment = new MessageHeaderSegment(_encoding);

            // Clearing first means that calling New again discards every segment added before and
            // starts a fresh message holding only the header.
            _segments.Clear();
            _segments.Add(segment);

            return segment;
        }

        public ReferralSegment AddReferralSegment()
        {
            ReferralSegment segment = new ReferralSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public ProviderSegment AddProviderSegment()
        {
            ProviderSegment segment = new ProviderSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public ProviderSegment AddProviderSegment(Role role, Common.Provider provider)
        {
            ProviderSegment segment = new ProviderSegment(_encoding, role, provider);

            _segments.Add(segment);

            return segment;
        }

        public ProviderSegment AddProviderSegment(Role role, Common.Person providerName, string providerNumber,
            Common.Address address)
        {
            ProviderSegment segment = new ProviderSegment(_encoding, role, providerName, providerNumber, address);

            _segments.Add(segment);

            return segment;
        }

        public PatientVisitSegment AddPatientVisitSegment()
        {
            PatientVisitSegment segment = new PatientVisitSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public EventSegment AddEventSegment()
        {
            EventSegment segment = new EventSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public PatientSegment AddPatientSegment()
        {
            PatientSegment segment = new PatientSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        /// <summary>
        /// These typed accessors return only the first segment of that type, or null when the
        /// message has none.
        /// </summary>
        public PatientSegment PatientSegment => GetSegmentByType(typeof(PatientSegment)) as PatientSegment;

        public PatientVisitSegment PatientVisitSegment => GetSegmentByType(typeof(PatientVisitSegment)) as PatientVisitSegment;

        public TranscriptionDocumentSegment TranscriptionDocumentSegment =>
            GetSegmentByType(typeof(TranscriptionDocumentSegment)) as TranscriptionDocumentSegment;

        public ObservationResultSegment ObservationResultSegment =>
            GetSegmentByType(typeof(ObservationResultSegment)) as ObservationResultSegment;

        public TranscriptionDocumentSegment AddTranscriptionDocumentSegment()
        {
            TranscriptionDocumentSegment segment = new TranscriptionDocumentSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        /// <summary>
        ///     Observation Request Common Order
        /// </summary>
        public virtual CommonOrderSegment AddObservationCommonOrderSegment()
        {
            CommonOrderSegment segment = new CommonOrderSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public virtual PharmacyTreatmentOrderSegment AddPharmacyTreatmentOrderSegment()
        {
            PharmacyTreatmentOrderSegment segment = new PharmacyTreatmentOrderSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public virtual PharmacyTreatmentRouteSegment AddPharmacyTreatmentRouteSegment()
        {
            PharmacyTreatmentRouteSegment segment = new PharmacyTreatmentRouteSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        /// <summary>
        /// Virtual so that a message type can refuse segments it does not allow;
        /// HL7ManagementDocumentMessage overrides this to throw HL7Exception.
        /// </summary>
        public virtual ObservationRequestSegment AddObservationRequestSegment()
        {
            ObservationRequestSegment segment = new ObservationRequestSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        /// <summary>
        ///     Observation / Result
        /// </summary>
        public ObservationResultSegment AddObservationResultSegment()
        {
            ObservationResultSegment segment = new ObservationResultSegment(_encoding);

            _segments.Add(segment);

            return segment;
        }

        public string GetMessage()
        {
            string message = "";
            string[] messageLines = _segments.Select(seg => seg.GetHL7TextLine()).ToArray();

            // Each line, including the last, is followed by a carriage return (13), the HL7
            // segment separator. Two segments rendering as A and B give "A\rB\r", and a message
            // with no segments gives an empty string.
            char terminator = (char) 13;
            for (int i = 0; i < messageLines.Length; i++)
                message += messageLines[i] + terminator;

            return message;
        }
    }
}
