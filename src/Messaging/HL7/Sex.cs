/*
 * Three sex values with no explicit numbers, so Male is 0 and Unknown is 2.
 */
namespace RenleRio.Messaging.HL7
{
    public enum Sex
    {
        Male,
        Female,
        Unknown,
        
    }
}
