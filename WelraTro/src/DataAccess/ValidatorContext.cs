using Autofac;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Used by validators to resolve dependencies such as repositories.
    /// </summary>
    public class ValidatorContext
    {
        private readonly ILifetimeScope _lifetimeScope;

        /// <summary>
        /// Repositories are resolved from this scope, so their lifetime follows it.
        /// </summary>
        public ValidatorContext(ILifetimeScope lifetimeScope)
        {
            _lifetimeScope = lifetimeScope;
        }

        public ILifetimeScope LifetimeScope => _lifetimeScope;

        /// <summary>
        /// Returns the repository associated with the entity type T
        /// </summary>
        public IRepository<T> ResolveRepository<T>() where T : class
        {
            return _lifetimeScope.Resolve<IRepository<T>>();
        }
    }
}
