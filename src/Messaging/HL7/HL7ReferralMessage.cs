/*
 * A referral message whose New() header carries message type REF, trigger I12 and structure
 * REF_I12.
 */
namespace RenleRio.Messaging.HL7
{
    public class HL7ReferralMessage : HL7Message
    {
        public override MessageHeaderSegment New()
        {
            var messageHeaderSegment = base.New();
            messageHeaderSegment.SetMessageType("REF", "I12", "REF_I12");
            return messageHeaderSegment;
        }
    }
}
