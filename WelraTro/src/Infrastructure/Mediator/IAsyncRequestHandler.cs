/*
 * Async handler for one request type, returning the response type that the request declares
 * through IRequest<TResponse>.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Infrastructure.Mediator
{
	public interface IAsyncRequestHandler<in TRequest, TResponse> where TRequest : IRequest<TResponse>
	{
		Task<TResponse> Handle(TRequest request, CancellationToken cancellationToken);
	}
}
