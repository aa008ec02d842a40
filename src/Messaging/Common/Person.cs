namespace RenleRio.Messaging.Common
{
    /// <summary>
    /// A person's name for the HL7 segments; every part defaults to "".
    /// </summary>
    public class Person
    {
        public Person()
        {
        }

        public Person(string familyName, string givenName, string middleName)
        {
            FamilyName = familyName ?? "";
            GivenName = givenName ?? "";
            MiddleName = middleName ?? "";
        }

        public string FamilyName { get; set; } = "";
        public string GivenName { get; set; } = "";
        public string MiddleName { get; set; } = "";
        public string Prefix { get; set; } = "";
        public string Suffix { get; set; } = "";

        /// <summary>
        /// The non-empty parts in reading order, e.g. "Dr John A Smith".
        /// </summary>
        public override string ToString()
        {
            return string.Join(" ", System.Array.FindAll(new[] { Prefix, GivenName, MiddleName, FamilyName, Suffix },
                s => !string.IsNullOrEmpty(s) && s.Trim().Length > 0)).Trim();
        }
    }
}
