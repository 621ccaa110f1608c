// Request markers and the void handler interfaces the handler bases implement.
namespace WelraTro.Infrastructure.Mediator
{
    public interface IRequest<out TResponse>
    {
    }

    public interface IRequest : IRequest<Unit>
    {
    }

    public interface IRequestHandler<in TRequest> : IRequestHandler<TRequest, Unit> where TRequest : IRequest
    {
    }

    public interface IAsyncRequestHandler<in TRequest> : IAsyncRequestHandler<TRequest, Unit> where TRequest : IRequest
    {
    }
}
