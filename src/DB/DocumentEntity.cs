/*
 * Two values telling whether a record concerns a document or a referral.
 */
namespace RenleRio.DB
{
	public enum DocumentEntity
	{
		deDocument,
		deReferral
	}
}
