/*
 * Base classes that let a handler for a request without a result implement a void or
 * Task-returning Handle. They still serve the Unit-returning handler interfaces by running that
 * method and then returning Unit.Value.
 */
using System.Threading;
using System.Threading.Tasks;

namespace WelraTro.Infrastructure.Mediator
{
    public abstract class RequestHandler<TRequest> : IRequestHandler<TRequest>, IRequestHandler<TRequest, Unit>
        where TRequest : IRequest
    {
        Unit IRequestHandler<TRequest, Unit>.Handle(TRequest request)
        {
            Handle(request);

            return Unit.Value;
        }

        protected abstract void Handle(TRequest request);
    }

    public abstract class AsyncRequestHandler<TRequest> : IAsyncRequestHandler<TRequest>, IAsyncRequestHandler<TRequest, Unit>
        where TRequest : IRequest
    {
        async Task<Unit> IAsyncRequestHandler<TRequest, Unit>.Handle(TRequest request, CancellationToken cancellationToken)
        {
            // ConfigureAwait(false) resumes without capturing the caller's synchronization
            // context; Unit.Value is returned only after Handle completes, and an exception from
            // Handle propagates through the returned task.
            await Handle(request, cancellationToken).ConfigureAwait(false);

            return Unit.Value;
        }

        protected abstract Task Handle(TRequest request, CancellationToken cancellationToken);
    }
}
