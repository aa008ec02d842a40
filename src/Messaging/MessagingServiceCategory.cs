/*
 * Holds five read-only static properties, each returning a fixed service-category URI string; the
 * class keeps no state, and every call returns the same constant.
 */
namespace RenleRio.Messaging
{
    /// <summary>
    ///     Supported Service Categories
    /// </summary>
    public class MessagingServiceCategory
    {
        /// <summary>
        /// The constants are exposed as getter-only properties, so callers send or compare them as
        /// plain strings and cannot change them.
        /// </summary>
        public static string Hl7MdmCdaEreferral
        {
            get { return "http://ns.electronichealth.net.au/er/sc/deliver/hl7Mdm/2012"; }
        }

        public static string Hl7MdmCdaSpecialistLetter
        {
            get { return "http://ns.electronichealth.net.au/sl/sc/deliver/hl7Mdm/2012"; }
        }

        public static string Hl7MdmCdaDischargeSummary
        {
            get { return "http://ns.electronichealth.net.au/ds/sc/deliver/hl7Mdm/2012"; }
        }

        public static string Hl7SecureMessageAcknowledgement
        {
            get { return "http://ns.electronichealth.net.au/ack/sc/deliver/hl7Ack/2012"; }
        }

        public static string AnyDocumentToSMDPCEHR
        {
            get { return "http://ns.electronichealth.net.au/pcehr/sc/PutDocument/2011"; }
        }
    }
}
