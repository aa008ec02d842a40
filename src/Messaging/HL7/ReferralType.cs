/*
 * Four referral kinds; Medical is zero and so the default.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ReferralType
	{
		Medical,
		GeneralReferral,
		DischargeReferral,
		Notification
	}
}
