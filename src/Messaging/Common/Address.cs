namespace RenleRio.Messaging.Common
{
    /// <summary>
    /// A postal address for the HL7 segments; every part defaults to "".
    /// </summary>
    public class Address
    {
        public Address()
        {
        }

        /// <summary>
        /// Note the order: the postcode comes before the state.
        /// </summary>
        public Address(string addressLine1, string addressLine2, string suburb, string postcode, string state)
        {
            AddressLine1 = addressLine1 ?? "";
            AddressLine2 = addressLine2 ?? "";
            Suburb = suburb ?? "";
            Postcode = postcode ?? "";
            State = state ?? "";
        }

        public string AddressLine1 { get; set; } = "";
        public string AddressLine2 { get; set; } = "";
        public string Suburb { get; set; } = "";
        public string State { get; set; } = "";
        public string Postcode { get; set; } = "";
    }
}
