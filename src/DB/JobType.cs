/*
 * Job kinds with fixed numbers; Unknown is zero, the default value.
 */
namespace RenleRio.DB
{
	public enum JobType
	{
		Unknown = 0,
		SendDocument = 1,
		DeleteDocument = 2
	}
}
