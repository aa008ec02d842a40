/*
 * Single observation result status, FinalResult, which is also the default.
 */
namespace RenleRio.Messaging.HL7
{
	public enum ObservationResultStatus
	{
		FinalResult
	}
}
