/*
 * Asynchronous lifecycle hooks for a service: start with arguments, pause, continue and stop.
 */
using System.Threading.Tasks;

namespace WelraTro.Core
{
	public interface IService
	{
		Task OnContinueAsync();
		Task OnPauseAsync();
		Task OnStartAsync(string[] args);
		Task OnStopAsync();
	}
}
