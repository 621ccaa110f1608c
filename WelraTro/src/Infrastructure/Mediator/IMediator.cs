/*
 * Sends a request and returns the response type it declares, synchronously or asynchronously with
 * an optional CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Infrastructure.Mediator
{
	public interface IMediator
	{
		TResponse Send<TResponse>(IRequest<TResponse> message);
		Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request);
		Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken);
	}
}
