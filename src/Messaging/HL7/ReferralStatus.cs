/*
 * Referral states from Pending (zero, the default) through Expired.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ReferralStatus
	{
		Pending,
		Accepted,
		Rejected,
		Expired,
	}
}
