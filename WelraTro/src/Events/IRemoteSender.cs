/*
 * Sends T notifications asynchronously, one at a time or as a batch.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface IRemoteSender<T>
	{
		Task RaiseNotificationAsync(T notification);
		Task RaiseNotificationBatchAsync(IEnumerable<T> notifications);
	}
}
