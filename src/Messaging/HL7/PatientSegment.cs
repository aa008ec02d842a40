/*
 * Builds the PID segment of an HL7 message on top of HL7Segment's field access. Each setter turns
 * a typed value (identifiers, name, birth date, sex, race, address, contact details) into the
 * coded components of one numbered field, and the few getters read them back through GetField.
 * Identifiers share field 3 as repeats. All contact details share field 13 as repeats keyed by use
 * code and equipment type, and GetPhoneNumber and SetPhoneNumber do that lookup for all four
 * contact properties.
 */
using System;
using System.Globalization;
using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    #region Patient Segment

    /// <summary>
    /// Class built on top of HL7Segment class for writing the PatientSegment HL7 segment
    /// </summary>
    public class PatientSegment : HL7Segment
    {
        /// <summary>
        /// The base constructor runs first with the encoding, then field 1 is filled, so every new
        /// segment carries it before any property is set.
        /// </summary>
        public PatientSegment(HL7Encoding encoding)
            : base(encoding)
        {
            InitializePatientSegment();
        }

        private void InitializePatientSegment()
        {
            SetField(1, "1"); // always set field 1
        }

        #region Segment Overrides

        public override string SegmentType
        {
            get { return "PID"; }
        }

        #endregion Segment Overrides

        public string PatientId
        {
            set
            {
                // Each assignment writes into the repeat that FieldRepeatFreeSlot returns, with
                // the value in component 1 and a fixed string in component 4.
                int freeSlot = FieldRepeatFreeSlot(3);
                SetField(3, freeSlot, 1, value);
                SetField(3, freeSlot, 4, "Renmera");
            }
        }

        public string MedicareNumber
        {
            get
            {
                // Returns GetField(3) only when GetField(3, 5) is "MC"; any other type code gives
                // an empty string.
                return GetField(3, 5).Equals("MC") ? GetField(3) : string.Empty;
            }
            set
            {
                // A null or empty value is ignored and no repeat is added. A non-empty number is
                // written as a field 3 repeat typed "MC" in component 5 and is also copied into
                // field 19.
                if (!string.IsNullOrEmpty(value))
                {
                    int freeSlot = FieldRepeatFreeSlot(3);
                    SetField(3, freeSlot, 1, value);
                    SetField(3, freeSlot, 4, "AUSHIC");
                    SetField(3, freeSlot, 5, "MC");
                    SetField(19, value);
                }
            }
        }

        public string IHI
        {
            get
            {
                // Same check as MedicareNumber, but for the type code "NI".
                return GetField(3, 5).Equals("NI") ? GetField(3) : string.Empty;
            }
            set
            {
                // As with MedicareNumber, empty input is ignored; unlike it, nothing is copied to
                // field 19.
                if (!string.IsNullOrEmpty(value))
                {
                    int freeSlot = FieldRepeatFreeSlot(3);
                    SetField(3, freeSlot, 1, value);
                    SetField(3, freeSlot, 4, "AUSHIC");
                    SetField(3, freeSlot, 5, "NI");
                }
            }
        }

        public Person PatientName
        {
            set
            {
                SetPerson(5, value, false);
            }
        }

        public DateTime? PatientDob
        {
            get
            {
                return ConvertHL7DateTimeToDateTime(GetField(7));
            }
            set
            {
                // A null value skips the check and goes straight to the converter. A value later
                // than the local clock throws HL7Exception: tomorrow's date is rejected, while
                // today's date at midnight passes.
                if (value.HasValue && value.Value > DateTime.Now)
                    throw new HL7Exception("Patient DOB " + value.Value.ToString(CultureInfo.InvariantCulture) + " needs to be in the past");

                SetField(7, ConvertDateTimeToHL7DateTime(value));
            }
        }

        public Sex Sex
        {
            set
            {
                // Unknown writes an empty string to field 8 rather than leaving it unchanged; any
                // value outside the three cases throws.
                switch (value)
                {
                    case Sex.Male:
                        SetField(8, "M");
                        break;
                    case Sex.Female:
                        SetField(8, "F");
                        break;
                    case Sex.Unknown:
                        SetField(8, "");
                        break;
                    default:
                        throw new HL7Exception("Sex " + value + " not implemented");
                }
            }
        }

        public Race Race
        {
            set
            {
                // Component 1 gets the enum's integer value in invariant culture and component 2 a
                // fixed label, so the enum's numeric values are what the segment carries.
                switch (value)
                {
                    case Race.AboriginalAndNotTorresStaitIslanderOrigin:
                        SetField(10, ((int)value).ToString(CultureInfo.InvariantCulture));
                        SetField(10, 2, "Aboriginal but not Torres Strait Islander origin");
                        break;
                    case Race.TorresStaitIslanderAndNotAboriginalOrigin:
                        SetField(10, ((int)value).ToString(CultureInfo.InvariantCulture));
                        SetField(10, 2, "Torres Strait Islander but not Aboriginal origin");
                        break;
                    case Race.AboriginalAndTorresStraitIslanderOrigin:
                        SetField(10, ((int)value).ToString(CultureInfo.InvariantCulture));
                        SetField(10, 2, "Aboriginal and Torres Strait Islander origin");
                        break;
                    case Race.NotAboriginalNotTorresStraitIslanderOrigin:
                        SetField(10, ((int)value).ToString(CultureInfo.InvariantCulture));
                        SetField(10, 2, "Neither Aboriginal nor Torres Strait Islander origin");
                        break;
                    case Race.NotStated:
                        SetField(10, ((int)value).ToString(CultureInfo.InvariantCulture));
                        SetField(10, 2, "Not Stated");
                        break;
                    default:
                        throw new HL7Exception("Race " + value + " not implemented");
                }
                // This line is reached only for handled values, because the default case throws
                // first.
                SetField(10, 3, "NHDDV10-00001");
            }
        }

        public Address Address
        {
            set
            {
                SetAddress(11, value);
            }
        }

        /// <summary>
        /// Returns the first repeat of field 13 whose component 2 equals useCode and component 3
        /// equals equipmentType, ignoring case. Email ("NET", "Internet") is read from component 4
        /// and every other number from component 1. With no match, the result is an empty string.
        /// </summary>
        private string GetPhoneNumber(string useCode, string equipmentType)
        {
            // The scan runs over repeats 1 to the repeat count (repeats are 1-based).
            for (int i = 1; i <= GetFieldRepeatCount(13); i++)
                if (GetField(13, i, 2).Equals(useCode, StringComparison.OrdinalIgnoreCase) &&
                    GetField(13, i, 3).Equals(equipmentType, StringComparison.OrdinalIgnoreCase))
                    return useCode.Equals("NET", StringComparison.OrdinalIgnoreCase) && equipmentType.Equals("Internet", StringComparison.OrdinalIgnoreCase) ? GetField(13, i, 4) : GetField(13, i, 1);
            return string.Empty;
        }

        private void SetPhoneNumber(string useCode, string equipmentType, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // When no matching repeat yields a value, a new repeat is appended after the last
                // one: with two repeats present, the entry goes into repeat 3. A matching repeat
                // with an empty value also leads here, so a further repeat is added.
                if (string.IsNullOrEmpty(GetPhoneNumber(useCode, equipmentType)))
                {
                    int repeat = GetFieldRepeatCount(13) + 1;
                    SetField(13, repeat, 2, useCode);
                    SetField(13, repeat, 3, equipmentType);
                    if (useCode.Equals("NET", StringComparison.OrdinalIgnoreCase) && equipmentType.Equals("Internet", StringComparison.OrdinalIgnoreCase))
                    {
                        // For email, component 1 is set empty and the address goes in component 4,
                        // the place GetPhoneNumber reads it from.
                        SetField(13, repeat, 1, string.Empty);
                        SetField(13, repeat, 4, value);
                    }
                    else
                        SetField(13, repeat, 1, value);
                }
                else
                {
                    // A matching repeat already holds a value, so the first match is overwritten
                    // in place and the method returns without adding a repeat.
                    for (int i = 1; i <= GetFieldRepeatCount(13); i++)
                        if (GetField(13, i, 2).Equals(useCode, StringComparison.OrdinalIgnoreCase) &&
                            GetField(13, i, 3).Equals(equipmentType, StringComparison.OrdinalIgnoreCase))
                        {
                            if (useCode.Equals("NET", StringComparison.OrdinalIgnoreCase) && equipmentType.Equals("Internet", StringComparison.OrdinalIgnoreCase))
                            {
                                SetField(13, i, 1, string.Empty);
                                SetField(13, i, 4, value);
                            }
                            else
                                SetField(13, i, 1, value);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// Home and mobile share the use code "PRN" and are told apart only by the equipment type,
        /// "PH" versus "CP".
        /// </summary>
        public string HomePhone
        {
            get
            {
                return GetPhoneNumber("PRN", "PH");
            }
            set
            {
                SetPhoneNumber("PRN", "PH", value);
            }
        }

        public string WorkPhone
        {
            get
            {
                return GetPhoneNumber("WPN", "PH");
            }
            set
            {
                SetPhoneNumber("WPN", "PH", value);
            }
        }
        public string MobilePhone
        {
            get
            {
                return GetPhoneNumber("PRN", "CP");
            }
            set
            {
                SetPhoneNumber("PRN", "CP", value);
            }
        }

        public string Email
        {
            get
            {
                return GetPhoneNumber("NET", "Internet");
            }
            set
            {
                SetPhoneNumber("NET", "Internet", value);
            }
        }
    }
    #endregion Patient Segment
}
