/*
 * Names five party roles; their ordinals follow declaration order, so Consulting is 0.
 */
namespace RenleRio.Messaging.HL7
{
    public enum Role
    {
        Consulting,
        PrimaryCare,
        Referring,
        ReferredTo,
        IntendedRecipient,
    }
}
