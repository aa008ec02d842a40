/*
 * Holds the five delimiter characters used to render HL7 text. They start as the usual field,
 * component, subcomponent, repeat and escape characters, and each can be replaced through its
 * property.
 */
namespace RenleRio.Messaging.HL7
{
    /// <summary>
    /// MessageHeaderSegment writes these characters at the start of the MSH line, so changing them
    /// changes what that line announces.
    /// </summary>
    public class HL7Encoding
    {
        char _fieldSeparator = '|';
        char _componentSeparator = '^';
        char _subComponentSeparator = '&';
        char _repeatCharacter = '~';
        char _escapeCharacter = '\\';

        public char SubComponentSeparator
        {
            get { return _subComponentSeparator; }
            set { _subComponentSeparator = value; }
        }

        public char EscapeCharacter
        {
            get { return _escapeCharacter; }
            set { _escapeCharacter = value; }
        }

        public char FieldSeparator
        {
            get { return _fieldSeparator; }
            set { _fieldSeparator = value; }
        }

        public char ComponentSeparator
        {
            get { return _componentSeparator; }
            set { _componentSeparator = value; }
        }

        public char RepeatCharacter
        {
            get { return _repeatCharacter; }
            set { _repeatCharacter = value; }
        }
    }
}
