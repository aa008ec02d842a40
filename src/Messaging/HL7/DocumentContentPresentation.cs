/*
 * Single presentation value, so it is always the default, zero.
 */
namespace RenleRio.Messaging.HL7
{
	public enum DocumentContentPresentation
	{
		OtherApplicationData
	}
}
