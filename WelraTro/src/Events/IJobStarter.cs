/*
 * Asynchronously starts work from a StartJobRequest and stops it again without arguments.
 */
using WelraTro.Jobs;
using System.Threading.Tasks;

namespace WelraTro.Events
{
	public interface IJobStarter
	{
		Task StartAsync(StartJobRequest request);
		Task StopAsync();
	}
}
