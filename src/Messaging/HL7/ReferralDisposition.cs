/*
 * Three referral dispositions; AssumeManagement is zero and so the default.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ReferralDisposition
	{
		AssumeManagement,
		UpdateHealthRecord,
		NotificationNoFurtherAction
	}
}
