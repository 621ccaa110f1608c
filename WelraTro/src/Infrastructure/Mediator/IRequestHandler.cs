/*
 * Synchronous handler turning one request type into its declared response.
 */
namespace WelraTro.Infrastructure.Mediator
{
	public interface IRequestHandler<in TRequest, TResponse> where TRequest : IRequest<TResponse>
	{
		TResponse Handle(TRequest request);
	}
}
