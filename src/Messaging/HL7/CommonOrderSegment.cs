using System;
using RenleRio.Messaging.Common;

namespace RenleRio.Messaging.HL7
{
    /// <summary>
    /// The Common Order Line (ORC) segment
    /// </summary>
    public class CommonOrderSegment : HL7Segment
    {
        /// <summary>
        /// Initialise the Order Segment
        /// </summary>
        /// <param name="encoding">The encoding to use</param>
        public CommonOrderSegment(HL7Encoding encoding) : base(encoding)
        {
            // Order control defaults to RE, so callers only set it for other values.
            OrderControl = "RE";
        }

        /// <summary>
        /// Gets the HL7 segment prefix
        /// </summary>
        public override string SegmentType { get { return "ORC";} }
        /// <summary>
        /// Gets or sets the order control
        /// </summary>
        /// <remarks>Required. Valid values are NA, SC and RE</remarks>
        public string OrderControl { get { return GetField(1); } set { SetField(1, value); } }

        /// <summary>
        /// Sets the Placer order number
        /// </summary>
        /// <remarks>Mandatory HL7 field - Doc Number</remarks>
        public string PlacerOrderNumber { set { SetField(2, 1, value); } } //DocNumber + DocNumber#

        /// <summary>
        /// Sets the Placer order app id
        /// </summary>
        /// <remarks>Mandatory HL7 field - Renmera Webo URL</remarks>
        public string PlacerOrderApplicationId { set { SetField(2, 2, value); } }

        /// <summary>
        /// Gets the transaction date time.
        /// </summary>
        public DateTime? TransactionDateTime { get { return ConvertHL7DateTimeToDateTime(this.GetField(9)); } set { SetField(9, this.ConvertDateTimeToHL7DateTime(value)); } } //Mandatory HL7 field

        /// <summary>
        /// Populates the order provider for a consult
        /// </summary>
        /// <param name="providerName">the consulting provider details</param>
        public void SetOrderingProviderName(Provider providerName)  //ORC.12 - Mandatory  Referring Doctors name
        {
            // Repeat 1 carries the provider number with AUSHIC in component 9, and repeat 2
            // carries the HPI-I with NPI and AUSHIC in components 2 and 3.
            this.SetField(12, providerName.ProviderNumber);
            this.SetField(12, 9, "AUSHIC");
                
            // Both repeats are written even when the provider number or HPI-I is empty, which
            // leaves blank identifier components in the output.
            this.SetField(12, 2, 1, providerName.HpiI);
            this.SetField(12, 2, 2, "NPI");
            this.SetField(12, 2, 3, "AUSHIC");

        }
    }
}
