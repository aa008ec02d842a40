/*
 * Two referral reasons; ForYourInformation is zero, the default value.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ReferralReason
	{
		ForYourInformation,
		ProviderOrdered
	}
}
