/*
 * Messaging providers with explicit integers; Argus is zero, the default.
 */
namespace RenleRio.Messaging.Common
{
	public enum MessagingProvider
	{
		Argus = 0,
		Promedicus = 1,
		Healthlink = 2,
		OtherProvider1 = 3,
		OtherProvider2 = 4,
		OtherProvider3 = 5
	}
}
