/*
 * Distinguishes a normal queue from its dead-letter counterpart.
 */
namespace WelraTro.Events
{
	public enum QueueType
	{
		Normal,
		DeadLetter,
	}
}
