// ReSharper disable once CheckNamespace
namespace RenleRio.Messaging.HL7
{
    /// <summary>
    ///     Represents an HL7 MDM_T02 Management Document message.
    /// </summary>
    public class HL7ManagementDocumentMessage : HL7Message
    {
        #region overload

        /// <summary>
        ///     Creates a new Management Document message.
        /// </summary>
        public override MessageHeaderSegment New()
        {
            // The base call resets the segment list and adds the header before the message type is
            // set on it.
            MessageHeaderSegment segment = base.New();

            //create MSH.9.3
            segment.SetMessageType("MDM", "T02", "MDM_T02");

            return segment;
        }

        /// <summary>
        /// Overridden to throw so an MDM message can never hold an observation request segment.
        /// </summary>
        public override ObservationRequestSegment AddObservationRequestSegment()
        {
            throw new HL7Exception("Not supported by ManagementDocumentMessage messages");
        }

        #endregion
    }
}
