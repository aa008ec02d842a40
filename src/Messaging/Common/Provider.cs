namespace RenleRio.Messaging.Common
{
    /// <summary>
    /// A doctor as the HL7 segments need it. Name and WorkAddress are created empty, the
    /// identifiers default to "".
    /// </summary>
    public class Provider
    {
        public Person Name { get; set; } = new Person();
        public Address WorkAddress { get; set; } = new Address();
        public string ProviderNumber { get; set; } = "";
        public string HpiI { get; set; } = "";
        public string HpiO { get; set; } = "";
    }
}
