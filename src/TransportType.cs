/*
 * Two transport modes; Legacy is zero and therefore the default.
 */
namespace RenleRio
{
	public enum TransportType
	{
		Legacy,
		SecureMessaging
	}
}
