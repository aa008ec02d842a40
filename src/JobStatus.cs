/*
 * Job lifecycle states. InProgress aliases Processing, so both compare equal.
 */
namespace RenleRio
{
	public enum JobStatus
	{
		Waiting,
		Processing,
		Complete,
		Error,
		Cancelled,
		InProgress = Processing
	}
}
