/*
 * Settles a received message asynchronously by completing, abandoning, dead-lettering or deferring
 * it, and exposes its delivery count.
 */
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface IMessageStatus
    {
        Task CompleteAsync();
        Task AbandonAsync();
        Task DeadLetterAsync();
        Task DeferAsync(int timeSeconds = 2000);

        int DeliveryCount { get; }
    }
}
