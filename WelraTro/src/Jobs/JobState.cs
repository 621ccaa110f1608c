/*
 * Six job states: New, Processing, Finished, Canceled, Error and Removed.
 */
namespace WelraTro.Jobs
{
	public enum JobState
	{
		New,
		Processing,
		Finished,
		Canceled,
		Error,
		Removed
	}
}
