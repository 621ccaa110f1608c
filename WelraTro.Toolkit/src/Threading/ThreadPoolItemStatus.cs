/*
 * Declares four status values: completed, queued, executing and aborted.
 */
namespace WelraTro.Toolkit.Threading
{
    public enum ThreadPoolItemStatus
    {
        Completed,

        Queued,

        Executing,

        Aborted
    }
}
