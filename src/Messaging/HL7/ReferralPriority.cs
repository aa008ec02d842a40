/*
 * Referral priorities; Routine is zero and therefore the default value.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ReferralPriority
	{
		Routine,
		STAT,
		ASAP
	}
}
