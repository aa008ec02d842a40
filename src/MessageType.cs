/*
 * Message kinds with fixed numbers; ERefferal aliases Referral, both zero.
 */
namespace RenleRio
{
	public enum MessageType
	{
		Referral = 0,
		Letter = 1,
		CDASharedHealthSummary = 2,
		CDAeReferral = 3,
		CDAEventSummary = 4,
		ERefferal = Referral
	}
}
