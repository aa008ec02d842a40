/*
 * Recipient filter categories; deAny is zero and so the default choice.
 */
namespace RenleRio.DB
{
	public enum RecipientCategory
	{
		deAny,

		dePCEHR,
		deAddressBook
	}
}
