// Marker interfaces for entities, repository filters and resilient executors.
namespace WelraTro.DataAccess
{
    public interface IEntity
    {
    }

    public interface IMasterEntity : IEntity
    {
    }

    public interface IRepositoryFilter
    {
    }

    public interface IResilientDatabaseExecutor
    {
    }
}
