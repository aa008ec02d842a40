/*
 * Builds the PRD segment: the role goes in field 1, the name in field 2, the address in field 3,
 * the phone in field 5, and the identifiers as repeats of field 7. The role is also kept in _role,
 * because the ProviderName setter reads it to decide whether to write field 2, so the constructors
 * assign Role first. The provider number and the HPI-I each find their own repeat of field 7 by
 * its marker components and reuse that repeat on later assignments.
 */
using System;
using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    #region Provider Segment

    /// <summary>
    /// Class built on top of HL7Segment class for writing the ProviderSegment HL7 segment
    /// </summary>
    public class ProviderSegment : HL7Segment
    {
        /// <summary>
        /// Kept so the getter can return the name even when field 2 was not written.
        /// </summary>
        private Person _providerName;
        /// <summary>
        /// Read by the ProviderName setter; each constructor sets it through Role before any name
        /// is assigned.
        /// </summary>
        private Role _role;

        public ProviderSegment(HL7Encoding encoding)
            : base(encoding)
        {
            // The default role is primary care, so a name assigned later is stored but not written
            // to field 2.
            Role = Role.PrimaryCare;
        }

        public ProviderSegment(HL7Encoding encoding, Role role, Person providerName, string providerNumber, Address address)
            : base(encoding)
        {
            // Role must come before ProviderName; otherwise the field 2 decision would be made on
            // the role held before this assignment.
            Role = role;
            ProviderName = providerName;
            ProviderNumber = providerNumber;
            Address = address;
        }

        public ProviderSegment(HL7Encoding encoding, Role role, Provider provider)
            : base(encoding)
        {
            // A null provider throws before any field is written.
            if (provider == null)
                throw new Exception("Provider must be supplied");

            Role = role;
            ProviderName = provider.Name;
            Address = provider.WorkAddress;
            ProviderNumber = provider.ProviderNumber;
            HpiI = provider.HpiI;
        }

        #region Segment Overrides

        public override string SegmentType
        {
            get { return "PRD"; }
        }

        #endregion Segment Overrides

        public Role Role
        {
            set
            {
                switch (value)
                {
                    case Role.Consulting:
                        SetField(1, "CP");
                        SetField(1, 2, "Consulting Provider");
                        break;
                    case Role.PrimaryCare:
                        SetField(1, "PP");
                        SetField(1, 2, "Primary Care Provider");
                        break;
                    case Role.Referring:
                        SetField(1, "RP");
                        SetField(1, 2, "Referring Provider");
                        break;
                    case Role.ReferredTo:
                        SetField(1, "RT");
                        SetField(1, 2, "Referred to Provider");
                        break;
                    case Role.IntendedRecipient:
                        SetField(1, "IR");
                        SetField(1, 2, "Intended Recipient");
                        break;
                    default:
                        throw new HL7Exception("Provider Role " + value + " not implemented");
                }
                // Only known roles reach this line. _role is updated last, so a rejected role
                // throws and leaves the earlier role and fields unchanged.
                SetField(1, 3, "HL70286");
                _role = value;
            }
        }



        public Person ProviderName
        {
            get
            {
                return _providerName;
            }
            set
            {
                _providerName = value;
                // Field 2 is written only for the referring, referred-to and intended-recipient
                // roles; for other roles the name is only stored. Changing Role afterwards neither
                // writes nor clears field 2.
                if (_role == Role.Referring || _role == Role.ReferredTo || _role == Role.IntendedRecipient)
                    SetPerson(2, value, true);
            }
        }

        public Address Address
        {
            set
            {
                SetAddress(3, value);
            }
        }

        public void SetPhone(string phoneNo, string type ="WPN")
        {
            // Overwrites components 1 and 2 of field 5, so the segment holds a single phone
            // number.
            SetField(5, 1, phoneNo);
            SetField(5, 2,type);
        }

        private int? FindProviderNumberSlot()
        {
            int? freeSlot = null;
            bool found = false;
            // The loop stops at the first repeat whose component 2 is "AUSHICPR", ignoring case;
            // null means there is no such repeat.
            for (int i = 1; i <= GetFieldRepeatCount(7) && !found; i++)
            {
                if (String.Compare(GetField(7, i, 2), "AUSHICPR", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    found = true;
                    freeSlot = i;
                }
            }
            return freeSlot;
        }

        public string ProviderNumber
        {
            get
            {
                var freeSlot = FindProviderNumberSlot();
                return freeSlot == null ? "" : GetField(7, (int)freeSlot, 1);
            }
            set
            {
                // A null or empty value is ignored. An existing provider-number repeat is
                // overwritten, so there is at most one.
                if (!string.IsNullOrEmpty(value))
                {
                    // Falls back to FieldRepeatFreeSlot only when no provider-number repeat exists
                    // yet.
                    int? freeSlot = FindProviderNumberSlot();
                    if (freeSlot == null)
                        freeSlot = FieldRepeatFreeSlot(7);

                    SetField(7, (int) freeSlot, 1, value);
                    SetField(7, (int)freeSlot, 2, "AUSHICPR");
                }
            }
        }

        private int? FindHpiISlot()
        {
            int? freeSlot = null;
            bool found = false;
            for (int i = 1; i <= GetFieldRepeatCount(7) && !found; i++)
            {
                // A repeat counts as the HPI-I only when component 2 is "NPI" and component 3 is
                // "AUSHIC", both ignoring case, which keeps it apart from the provider-number
                // repeat.
                if (String.Compare(GetField(7, i, 2), "NPI", StringComparison.OrdinalIgnoreCase) == 0 &&
                    String.Compare(GetField(7, i, 3), "AUSHIC", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    found = true;
                    freeSlot = i;
                }
            }
            return freeSlot;
        }

        public string HpiI
        {
            get
            {
                var freeSlot = FindHpiISlot();
                return freeSlot == null ? "" : GetField(7, (int)freeSlot, 1);
            }
            set
            {
                // The setter reuses the matching repeat when there is one, otherwise the next free
                // repeat. A null or empty value leaves field 7 unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    int? freeSlot = FindHpiISlot();
                    if (freeSlot == null)
                        freeSlot = FieldRepeatFreeSlot(7);
                    SetField(7, (int)freeSlot, 1, value);
                    SetField(7, (int)freeSlot, 2, "NPI");
                    SetField(7, (int)freeSlot, 3, "AUSHIC");
                }
            }
        }
    }
    #endregion Provider Segment
}
