/*
 * Builds the RF1 referral segment. Each enum setter writes a code in component 1, a label in
 * component 2 and a fixed table name in component 3 of its field, and throws HL7Exception for
 * unhandled values before writing anything. The constructor fills status, priority and type with
 * defaults, so fields 1 to 3 are set from the start. Disposition (field 4) and reason (field 10)
 * stay empty until assigned. The two identifiers and the effective date are plain reads and writes
 * of fields 11, 6 and 7.
 */
using System;

namespace RenleRio.Messaging.HL7
{
    #region Referral Segment

    /// <summary>
    /// Class built on top of HL7Segment class for writing the ReferralSegment HL7 segment
    /// </summary>
    public class ReferralSegment : HL7Segment
    {
        public ReferralSegment(HL7Encoding encoding)
            : base(encoding)
        {
            // These defaults go through the properties rather than SetField, so they carry the
            // same labels and table names as later assignments, and reassigning a property
            // overwrites them.
            ReferralStatus = ReferralStatus.Pending;
            ReferralPriority = ReferralPriority.Routine;
            ReferralType = ReferralType.GeneralReferral;
        }

        #region Segment Overrides

        public override string SegmentType
        {
            get { return "RF1"; }
        }

        #endregion Segment Overrides

        public ReferralStatus ReferralStatus
        {
            set
            {
                // For example, Accepted writes "A" and "Accepted", and then "HL70283" after the
                // switch, which only handled values reach.
                switch (value)
                {
                    case ReferralStatus.Pending:
                        SetField(1, "P");
                        SetField(1, 2, "Pending");
                        break;
                    case ReferralStatus.Accepted:
                        SetField(1, "A");
                        SetField(1, 2, "Accepted");
                        break;
                    case ReferralStatus.Rejected:
                        SetField(1, "R");
                        SetField(1, 2, "Rejected");
                        break;
                    case ReferralStatus.Expired:
                        SetField(1, "E");
                        SetField(1, 2, "Expired");
                        break;
                    default:
                        throw new HL7Exception("Referral Status " + value + " not implemented");
                }
                SetField(1, 3, "HL70283");
            }
        }

        public ReferralPriority ReferralPriority
        {
            set
            {
                // Priority codes go in field 2; a later assignment replaces the Routine default.
                switch (value)
                {
                    case ReferralPriority.Routine:
                        SetField(2, "R");
                        SetField(2, 2, "Routine");
                        break;
                    case ReferralPriority.STAT:
                        SetField(2, "S");
                        SetField(2, 2, "STAT - Critical/Urgent");
                        break;
                    case ReferralPriority.ASAP:
                        SetField(2, "A");
                        SetField(2, 2, "As soon as possible");
                        break;
                    default:
                        throw new HL7Exception("Referral Priority " + value + " not implemented");
                }
                SetField(2, 3, "HL70280");
            }
        }

        public ReferralType ReferralType
        {
            set
            {
                // Field 3 keeps the constructor's "GRF" default until a different type is
                // assigned.
                switch (value)
                {
                    case ReferralType.Medical:
                        SetField(3, "MED");
                        SetField(3, 2, "Medical");
                        break;
                    case ReferralType.GeneralReferral:
                        SetField(3, "GRF");
                        SetField(3, 2, "General Referral");
                        break;
                    case ReferralType.DischargeReferral:
                        SetField(3, "DRF");
                        SetField(3, 2, "Discharge referral");
                        break;
                    case ReferralType.Notification:
                        SetField(3, "NOT");
                        SetField(3, 2, "Notification");
                        break;
                    default:
                        throw new HL7Exception("Referral Type " + value + " not implemented");
                }
                SetField(3, 3, "HL70281");
            }
        }

        public ReferralDisposition ReferralDisposition
        {
            set
            {
                // The constructor sets no disposition, so field 4 is empty until this setter runs.
                switch (value)
                {
                    case ReferralDisposition.AssumeManagement:
                        SetField(4, "AM");
                        SetField(4, 2, "Assume management");
                        break;
                    case ReferralDisposition.UpdateHealthRecord:
                        SetField(4, "UHR");
                        SetField(4, 2, "Update Health Record");
                        break;
                    case ReferralDisposition.NotificationNoFurtherAction:
                        SetField(4, "FI");
                        SetField(4, 2, "Notification - no further action");
                        break;
                    default:
                        throw new HL7Exception("Referral Disposition " + value + " not implemented");
                }
                SetField(4, 3, "HL70282");
            }
        }

        public string OriginatingReferralIdentifier
        {
            get
            {
                return GetField(6);
            }
            set
            {
                // The value is passed to SetField without any check, so whatever the caller
                // supplies, null included, is handed on for field 6.
                SetField(6, value);
            }
        }

        public DateTime? EffectiveDateTime
        {
            get
            {
                return ConvertHL7DateTimeToDateTime(GetField(7));
            }
            set
            {
                // A null value goes to the converter. Unlike the patient birth date, there is no
                // check against the current time, so future dates are accepted.
                SetField(7, ConvertDateTimeToHL7DateTime(value));
            }
        }

        public ReferralReason ReferralReason
        {
            set
            {
                // Field 10 stays empty unless this setter runs; only two reasons are handled, and
                // any other value throws.
                switch (value)
                {
                    case ReferralReason.ForYourInformation:
                        SetField(10, "F");
                        SetField(10, 2, "For your information");
                        break;
                    case ReferralReason.ProviderOrdered:
                        SetField(10, "O");
                        SetField(10, 2, "Provider Ordered");
                        break;
                    default:
                        throw new HL7Exception("Referral Reason " + value + " not implemented");
                }
                SetField(10, 3, "HL70336");
            }
        }

        public string ExternalReferralIdentifier
        {
            get
            {
                return GetField(11);
            }
            set
            {
                // Written without checks, like OriginatingReferralIdentifier, but to field 11.
                SetField(11, value);
            }
        }
    }
    #endregion Referral Segment
}
