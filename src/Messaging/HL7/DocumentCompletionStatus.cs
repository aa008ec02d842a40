/*
 * Single completion status, so default(DocumentCompletionStatus) is LegallyAuthenticated.
 */
namespace RenleRio.Messaging.HL7
{
	public enum DocumentCompletionStatus
	{
		LegallyAuthenticated
	}
}
