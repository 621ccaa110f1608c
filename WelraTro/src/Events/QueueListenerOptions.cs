/*
 * Queue listener settings; MaxConcurrentCalls starts at 1 unless it is set.
 */
namespace WelraTro.Events
{
    public class QueueListenerOptions
    {
        public int MaxConcurrentCalls { get; set; } = 1;
        public QueueType QueueType { get; set; }
    }
}
