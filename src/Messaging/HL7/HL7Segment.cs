using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    /// <summary>
    /// The base segment of an HL7 message which all other required segments must implement
    /// </summary>
    public abstract class HL7Segment
    {
        /// <summary>
        /// Position 0 holds field 1; the list only grows, padded with empty fields up to the
        /// highest index set.
        /// </summary>
        private readonly List<HL7Field> _fieldList = new List<HL7Field>();
        
        /// <summary>
        /// Gets the HL7 segment prefix
        /// </summary>
        public abstract string SegmentType { get; }

        /// <summary>
        /// Initialise the base HL7 segment
        /// </summary>
        /// <param name="encoding">The encoding to use</param>
        protected HL7Segment(HL7Encoding encoding)
        {
            Encoding = encoding;
        }

        /// <summary>
        /// Gets the number of possible fields in this segment
        /// </summary>
        public virtual int FieldCount
        {
            get { return _fieldList.Count; }
        }

        /// <summary>
        /// Gets the number of repeated fields in this segment
        /// </summary>
        /// <param name="fieldIndex">The 1 based field index</param>
        /// <returns></returns>
        public virtual int GetFieldRepeatCount(int fieldIndex)
        {
            int result = 0;

            // Indexes past the last stored field read as zero repeats rather than failing; only
            // zero or negative throws.
            if(fieldIndex <= 0)
                throw new HL7Exception("FieldIndex must be 1 or greater");

            if(fieldIndex <= _fieldList.Count)
                result = _fieldList[fieldIndex-1].RepeatCount;

            return result;
        }

        /// <summary>
        /// Check to see if a field repeat is in use already
        /// </summary>
        /// <param name="fieldIndex">The 1 based field index</param>
        /// <param name="repeatIndex">The 1 based repeat index</param>
        /// <returns>True in repeat in use, false otherwise</returns>
        private bool FieldRepeatInUse(int fieldIndex, int repeatIndex)
        {
            bool found = false;

			// A repeat counts as in use if any of its components is non-empty, so a repeat holding
			// only empty strings can be reused.
			int count = GetFieldRepeatComponentCount(fieldIndex, repeatIndex);
			for (int i = 1; i <= count && !found; i++ )
			{
				if (GetField(fieldIndex, repeatIndex, i).Length > 0)
					found = true;
			}
            return found;
        }

        /// <summary>
        /// Gets the first free repeat slot for a field
        /// </summary>
        /// <param name="fieldIndex">The 1 based field index</param>
        /// <returns>A1 based repeat index</returns>
        protected virtual int FieldRepeatFreeSlot(int fieldIndex)
        {
            // With no repeats this returns 1; with 2 repeats it returns 2 if repeat 2 is blank and
            // 3 if repeat 2 holds a value.
            int result = GetFieldRepeatCount(fieldIndex);

            // check to see if last slot is in use already or if repeat count is 0
            if( result == 0 || FieldRepeatInUse(fieldIndex, result) )
                result++;

            return result;
        }

        /// <summary>
        /// Gets the number of repeated fields in this segment
        /// </summary>
        /// <param name="fieldIndex">The 1 based field index</param>
        /// <param name="repeatIndex">The 1 based repeat index</param>
        /// <returns></returns>
        public virtual int GetFieldRepeatComponentCount(int fieldIndex, int repeatIndex)
        {
            int result = 0;

            if(fieldIndex <= 0)
                throw new HL7Exception("FieldIndex must be 1 or greater");

            if(fieldIndex <= _fieldList.Count)
                result = _fieldList[fieldIndex-1].GetComponentCount(repeatIndex);

            return result;
        }

        /// <summary>
        /// Gets the specified field value
        /// </summary>
        /// <param name="fieldIndex">The index of the field required</param>
        /// <returns>An empty string if the field doesnt exist</returns>
        public virtual string GetField(int fieldIndex)
        {
            return GetField(fieldIndex, 1, 1);
        }
        /// <summary>
        /// Gets the specified field value
        /// </summary>
        /// <param name="fieldIndex">The index of the field required</param>
        /// <param name="componentIndex">The index of the component required</param>
        /// <returns>An empty string if the field doesnt exist</returns>
        public virtual string GetField(int fieldIndex, int componentIndex)
        {
            return GetField(fieldIndex, 1, componentIndex);
        }

        /// <summary>
        /// Gets the specified field value
        /// </summary>
        /// <param name="fieldIndex">The index of the field required</param>
        /// <param name="repeatIndex">The index of the repeat required</param>
        /// <param name="componentIndex">The index of the component required</param>
        /// <returns>An empty string if the field doesnt exist</returns>
        public virtual string GetField(int fieldIndex, int repeatIndex, int componentIndex)
        {
            // Missing fields read as an empty string, so callers cannot tell an unset field from
            // one set to empty.
            string result = string.Empty;

            if(fieldIndex <= 0)
                throw new HL7Exception("FieldIndex must be 1 or greater");

            if(fieldIndex <= _fieldList.Count)
                result = _fieldList[fieldIndex-1].GetValue(repeatIndex, componentIndex);
            
            return result;
        }

        /// <summary>
        /// Sets the specified field index to the specified value
        /// </summary>
        /// <param name="fieldIndex">The 1 based index of the field to be set</param>
        /// <param name="value">The value to set it to</param>
        public virtual void SetField(int fieldIndex, string value)
        {
            SetField(fieldIndex, 1, value);
        }

        /// <summary>
        /// Sets the specified field index to the specified value
        /// </summary>
        /// <param name="fieldIndex">The 1 based index of the field to be set</param>
        /// <param name="componentIndex">The 1 based index of the field component to be set</param>
        /// <param name="value">The value to set it to</param>
        public virtual void SetField(int fieldIndex, int componentIndex, string value)
        {
            if(fieldIndex <= 0)
                throw new HL7Exception("Field index must be 1 or greater");

            // Setting field 5 on a segment with 2 fields adds fields 3, 4 and 5, and the blank
            // ones are still written as empty separators.
            while(fieldIndex > FieldCount)
                _fieldList.Add(new HL7Field());

            _fieldList[fieldIndex-1].SetValue(componentIndex, value );
        }

        /// <summary>
        /// Sets the specified field index to the specified value
        /// </summary>
        /// <param name="fieldIndex">The 1 based index of the field to be set</param>
        /// <param name="repeatIndex">The 1 based index of the field repeat to be set</param>
        /// <param name="componentIndex">The 1 based index of the field component to be set</param>
        /// <param name="value">The value to set it to</param>
        public virtual void SetField(int fieldIndex, int repeatIndex, int componentIndex, string value)
        {
            if(fieldIndex <= 0)
                throw new HL7Exception("Field index must be 1 or greater");

            while(fieldIndex > FieldCount)
                _fieldList.Add(new HL7Field());

            _fieldList[fieldIndex-1].SetValue(repeatIndex, componentIndex, value );
        }

        /// <summary>
        /// Gets the Text line to be sent over the HL7 interface including the segment type.
        /// </summary>
        public virtual string GetHL7TextLine() 
        {
            return GetHL7TextLine(1);
        }

        /// <summary>
        /// Gets the Text line to be sent over the HL7 interface.
        /// </summary>
        /// <param name="fieldStart">The field to start on</param>
        protected virtual string GetHL7TextLine(int fieldStart)
        {
            // A start above 1 leaves out the segment type, which is used to write the rest of a
            // segment whose leading fields are emitted elsewhere.
            if(fieldStart <= 0)
                throw new HL7Exception("FieldIndex must be 1 or greater");

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            // add the segment type at the start.
            if(fieldStart == 1)
                sb.Append(SegmentType);

            // Each field gets a separator even when it is empty, so field positions stay fixed;
            // for example "ORC|RE|123^app" for fields 1 and 2.
            for( int i = fieldStart; i <= _fieldList.Count ; i++)
            {
                sb.Append(Encoding.FieldSeparator);
                for(int repeat = 1; repeat <= GetFieldRepeatCount(i); repeat++)
                {
                    for(int j = 1 ; j <= GetFieldRepeatComponentCount(i, repeat); j++)
                    {
                        // Every component value is escaped here, so values passed to SetField
                        // should be plain text and must not be escaped beforehand.
                        sb.Append(this.EncodeLine(GetField(i, repeat, j)));
                        if(j < GetFieldRepeatComponentCount(i, repeat) )
                            sb.Append(Encoding.ComponentSeparator);
                    }
                    if(repeat < GetFieldRepeatCount(i))
                        sb.Append(Encoding.RepeatCharacter);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Method to replace any special hl7 characters in a string  with the correct placeholders
        /// </summary>
        /// <param name="lineToEncode"></param>
        /// <returns></returns>
        public string EncodeLine(string lineToEncode)
        {
            // Carriage return and line feed are escaped because a raw CR would end the segment in
            // the message stream.
            char[] markedCharacters = new char[] { 
                                                    Encoding.ComponentSeparator, 
                                                    Encoding.EscapeCharacter,
                                                    Encoding.FieldSeparator,
                                                    Encoding.RepeatCharacter,
                                                    Encoding.SubComponentSeparator,
                                                    '\n',
                                                    '\r' };

            // Twice the input length is only an initial capacity; each escape grows one character
            // to three or more, so the builder may still expand.
            StringBuilder newLine = new StringBuilder(lineToEncode.Length * 2);
            int startAt = 0;
            int foundAt = lineToEncode.IndexOfAny(markedCharacters, startAt);
            while (foundAt >= 0)
            {
                // capture text before the special chars
                if (foundAt > startAt)
                    newLine.Append(lineToEncode.Substring(startAt, foundAt - startAt));

                // advance start pointer
                startAt = foundAt + 1;

                // escape the character
                if (lineToEncode[foundAt] == Encoding.EscapeCharacter)
                {
                    // The escape character is checked first so that a literal escape character in
                    // the input is not confused with the escape sequences added here.
                    newLine.AppendFormat("{0}E{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == Encoding.ComponentSeparator)
                {
                    newLine.AppendFormat("{0}S{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == Encoding.FieldSeparator)
                {
                    newLine.AppendFormat("{0}F{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == Encoding.RepeatCharacter)
                {
                    newLine.AppendFormat("{0}R{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == Encoding.SubComponentSeparator)
                {
                    newLine.AppendFormat("{0}T{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == '\n')
                {
                    // Newlines are written as hex escapes; with "\" as the escape character,
                    // "a\nb" becomes "a\X000A\b".
                    newLine.AppendFormat("{0}X000A{0}", Encoding.EscapeCharacter);
                }
                else if (lineToEncode[foundAt] == '\r')
                {
                    newLine.AppendFormat("{0}X000D{0}", Encoding.EscapeCharacter);
                }

                // find next match
                if(startAt < lineToEncode.Length)
                    foundAt = lineToEncode.IndexOfAny(markedCharacters, startAt);
                else
                    foundAt = -1;
            }

            // capture any remaining text
            if (foundAt == -1 && startAt < lineToEncode.Length)
            {
                // Text after the last special character, or the whole string if none was found, is
                // appended unchanged.
                newLine.Append(lineToEncode.Substring(startAt));
            }

            return newLine.ToString();
        }

        /// <summary>
        /// TryParseExact tries these formats in turn; the zzz formats need a "+hh:mm" offset, which
        /// ConvertHL7DateTimeToDateTime builds first.
        /// </summary>
        private static readonly string[] _allowedDateFormats = new []
                                                      {
                                                          "yyyyMMddHHmmsszzz",
                                                          "yyyyMMddHHmmss",
                                                          "yyyyMMddHHmm",
                                                          "yyyyMMddHH",
                                                          "yyyyMMdd",
                                                          "yyyyMM",
                                                          "yyyyMMddHHmmzzz",
                                                          "yyyyMMddHHzzz",
                                                          "yyyyMMddzzz",
                                                      };
        /// <summary>
        /// Converts a HL7 datetime string to a nullable DateTime
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static DateTime? ConvertHL7DateTimeToDateTime(string dateTime)
        {
            DateTime result;
            DateTime? value = null;

            // Only a '+' or '-' sign marks an offset; a null input throws here and input that
            // matches no format returns null.
            var offsetIndex = dateTime.IndexOf('+');
            if (offsetIndex < 0)
                offsetIndex = dateTime.IndexOf('-');

            if (offsetIndex >= 0 && dateTime.Length > offsetIndex + 2)
            {
                // HL7 writes offsets as "+hhmm" but zzz needs "+hh:mm", so "20240101120000+1000"
                // becomes "...+10:00".
                dateTime = dateTime.Insert(offsetIndex + 3, ":");
                if (dateTime.Length < offsetIndex + 6)
                    dateTime = dateTime.Insert(offsetIndex + 4, "0");

                // Up to four digits after a '.' are removed, stopping at the offset's sign, then the
                // '.' itself, so a fractional-seconds value parses with the whole-second formats.
                for (int fract = 0; fract < 4; fract++)
                {
                    offsetIndex = dateTime.IndexOf('.');
                    if (offsetIndex > 0 && !dateTime.Substring(offsetIndex + 1, 1).Equals("+") && !dateTime.Substring(offsetIndex + 1, 1).Equals("-"))
                        dateTime = dateTime.Remove(offsetIndex + 1, 1);
                }

                offsetIndex = dateTime.IndexOf('.');
                if (offsetIndex > 0)
                    dateTime = dateTime.Remove(offsetIndex, 1);

                // No DateTimeStyles flag is given, so a parsed offset is converted to local time
                // and the result has local kind.
                if (DateTime.TryParseExact(dateTime, _allowedDateFormats, null, DateTimeStyles.None, out result))
                    value = result;
            }
            else
            {
                // assume local time; fractional seconds are dropped
                offsetIndex = dateTime.IndexOf('.');
                if (offsetIndex > 0)
                    dateTime = dateTime.Substring(0, offsetIndex);
                if (DateTime.TryParseExact(dateTime, _allowedDateFormats, null, DateTimeStyles.AssumeLocal, out result))
                    value = result;

            }

            return value;
        }

        /// <summary>
        /// Converts a DateTime? struct to a HL7 encoded datetime string
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public string ConvertDateTimeToHL7DateTime(DateTime? dateTime)
        {
            if(dateTime != null)
            {
                // UTC values are turned to local time first so that the offset written below
                // matches the clock time written with it.
                if(dateTime.Value.Kind == DateTimeKind.Utc)
                    dateTime = TimeZoneInfo.ConvertTimeFromUtc(dateTime.Value, TimeZoneInfo.Local);

                var offset = (DateTimeOffset) dateTime.Value;

                // The offset is written as a sign and then hhmm, so an offset of -3:30 gives "-0330".
                return dateTime.Value.ToString("yyyyMMddHHmmss") + (offset.Offset < TimeSpan.Zero ? "-" : "+") + offset.Offset.Duration().ToString("hhmm");
                
            }
            
            // A null date writes an empty field.
            return "";
        }

        /// <summary>
        /// Sets the current segment onto the current segment
        /// </summary>
        /// <param name="fieldIndex">the field index to start firing at</param>
        /// <param name="person">the person data</param>
        /// <param name="repeat">Should this property repeat or use the next free slot</param>
        protected virtual void SetPerson(int fieldIndex, Person person, bool repeat = false)
        {
            // With repeat set, the name goes into the first free repeat; otherwise it overwrites
            // components of repeat 1.
            if (repeat)
            {
                int freeSlot = this.FieldRepeatFreeSlot(fieldIndex);
                this.SetField(fieldIndex, freeSlot, 1, person.FamilyName);
                this.SetField(fieldIndex, freeSlot, 2, person.GivenName);
                // Middle name, suffix and prefix are only written when non-empty so that a shorter
                // name does not pad trailing components; a null part throws here.
                if (person.MiddleName.Length > 0)
                    this.SetField(fieldIndex, freeSlot, 3, person.MiddleName);

                if (person.Suffix.Length > 0)
                    this.SetField(fieldIndex, freeSlot, 4, person.Suffix);

                if (person.Prefix.Length > 0)
                    this.SetField(fieldIndex, freeSlot, 5, person.Prefix);
            }
            else
            {
                this.SetField(fieldIndex, 1, person.FamilyName);
                this.SetField(fieldIndex, 2, person.GivenName);
                if (person.MiddleName.Length > 0)
                    this.SetField(fieldIndex, 3, person.MiddleName);

                if (person.Suffix.Length > 0)
                    this.SetField(fieldIndex, 4, person.Suffix);

                if (person.Prefix.Length > 0)
                    this.SetField(fieldIndex, 5, person.Prefix);
            }
        }

        /// <summary>
        /// Sets the current segment onto the current segment
        /// </summary>
        /// <param name="fieldIndex">the field index to start firing at</param>
        /// <param name="provider">the provider data</param>
        protected virtual void SetProvider(int fieldIndex, Provider provider)
        {
            this.SetProvider(fieldIndex, 1, provider);
        }

        /// <summary>
        /// Sets the current segment onto the current segment
        /// </summary>
        /// <param name="fieldIndex">the field index to start firing at</param>
        /// <param name="repeatIndex">the repeat to use</param>
        /// <param name="provider">the provider data</param>
        protected virtual void SetProvider(int fieldIndex, int repeatIndex, Provider provider)
        {
            // An HPI-I takes precedence over a provider number; if neither is present, components
            // 1, 9 and 13 are left untouched.
            if (provider.HpiI.Trim().Length > 0)
            {
                // An HPI-O that is whitespace rather than exactly empty is still joined to the
                // HPI-I as "hpii@hpio" with the NPIO type.
                if (provider.HpiO == string.Empty)
                {
                    this.SetField(fieldIndex, repeatIndex, 1, provider.HpiI);
                    this.SetField(fieldIndex, repeatIndex, 13, "NPI");    
                }
                else
                {
                    this.SetField(fieldIndex, repeatIndex, 1, provider.HpiI + "@" + provider.HpiO);
                    this.SetField(fieldIndex, repeatIndex, 13, "NPIO");    
                }
                this.SetField(fieldIndex, repeatIndex, 9, "AUSHIC");
            }
            else if (provider.ProviderNumber.Trim().Length > 0)
            {
                this.SetField(fieldIndex, repeatIndex, 1, provider.ProviderNumber);
                this.SetField(fieldIndex, repeatIndex, 9, "AUSHICPR");
            }

            this.SetField(fieldIndex, repeatIndex, 2, provider.Name.FamilyName);
            this.SetField(fieldIndex, repeatIndex, 3, provider.Name.GivenName);

            if(provider.Name.MiddleName.Length > 0)
                this.SetField(fieldIndex, repeatIndex, 4, provider.Name.MiddleName);

            if(provider.Name.Suffix.Length > 0)
                this.SetField(fieldIndex, repeatIndex, 5, provider.Name.Suffix);

            if(provider.Name.Prefix.Length > 0)
                this.SetField(fieldIndex, repeatIndex, 6, provider.Name.Prefix);

        }

        /// <summary>
        /// Adds a provider to the end of the provider list
        /// </summary>
        /// <param name="fieldIndex">the index of the provider list field</param>
        /// <param name="provider"></param>
        protected void AddProvider(int fieldIndex, Provider provider)
        {
            // Appends after the last non-empty repeat, or reuses a trailing repeat that is blank.
            var newFieldFreeSlot = this.FieldRepeatFreeSlot(fieldIndex);
            this.SetProvider(fieldIndex, newFieldFreeSlot, provider);
        }

        /// <summary>
        /// Sets the current segment onto the current segment
        /// </summary>
        /// <param name="fieldIndex">the field index to start firing at</param>
        /// <param name="address">the address data</param>
        protected virtual void SetAddress(int fieldIndex, Address address)
        {
            // An address with every part empty leaves the field unset instead of writing a run of
            // empty components.
            if( address.AddressLine1 != String.Empty || address.AddressLine2 != String.Empty ||
                address.Suburb != String.Empty || address.State != String.Empty || address.Postcode != String.Empty)
            {
                this.SetField(fieldIndex, 1, address.AddressLine1);
                this.SetField(fieldIndex, 2, address.AddressLine2);
                this.SetField(fieldIndex, 3, address.Suburb);
                this.SetField(fieldIndex, 4, address.State);
                this.SetField(fieldIndex, 5, address.Postcode);
            }
        }

        /// <summary>
        /// Gets or sets the encoding to use for this segment
        /// </summary>
        protected HL7Encoding Encoding;

    }

}  // end of namespace
