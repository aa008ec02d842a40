/*
 * Four mail outcomes: success or failure, for email and for intra-mail.
 */
namespace RenleRio.DB
{
	public enum MailMode
	{
		SucceedEmail,
		FailedEmail,
		SucceedIntraMail,
		FailedIntaMail
	}
}
