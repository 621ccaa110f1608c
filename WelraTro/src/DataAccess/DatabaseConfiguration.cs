/*
 * Keeps a process-wide registry of database configurations keyed by id. Each entry holds the set
 * of entity types it serves and resolvers for its connection strings. GetConfiguration creates an
 * entry the first time an id is requested. AddTypes fills the "Master" and "Customer" entries from
 * entity marker interfaces, and GetConfigurationForType finds the entry that lists a given type.
 * The static resolver and callback properties are shared by every caller, and
 * CrossTenantQueryProvider reads UnitOfWorkScopeFactoryResolver and AllConnectionStringsResolver
 * while it runs.
 */
using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Holds a set of configuration by id.
    /// </summary>
    public class DatabaseConfigurations
    {
        /// <summary>
        /// Static and shared; asking for the same id returns the same instance every time.
        /// </summary>
        private static readonly IDictionary<string, DatabaseConfiguration> _configurations = new Dictionary<string, DatabaseConfiguration>();
        public static IEnumerable<DatabaseConfiguration> Configurations => _configurations.Values;
        public static InterceptValidationException InterceptValidationExceptionCallback { get; set; }
        /// <summary>
        /// Supplies the unit-of-work factory; CrossTenantQueryProvider calls it once per database
        /// while executing a query.
        /// </summary>
        public static Func<IUnitOfWorkScopeFactory> UnitOfWorkScopeFactoryResolver { get; set; }

        /// <summary>
        /// Takes an exception and returns the exception to use in its place.
        /// </summary>
        public delegate Exception InterceptValidationException(Exception e);
        
        public static DatabaseConfiguration GetConfiguration(string id)
        {
            // Get-or-create: an unknown id adds an empty configuration with no types and no
            // resolvers.
            if (_configurations.ContainsKey(id)) return _configurations[id];
            var configuration = new DatabaseConfiguration(id);
            _configurations[id] = configuration;
            return configuration;
        }

        public static DatabaseConfiguration GetConfigurationForType(Type type)
        {
            // Matches the exact type through the set, not base types or interfaces. Returns null
            // when no configuration lists the type, and the first one enumerated if several do.
            return _configurations.Values.FirstOrDefault(i => i.Types.Contains(type));
        }

        public static DatabaseConfiguration GetConfigurationForType<T>()
        {
            return GetConfigurationForType(typeof(T));
        }

        public static void AddTypes()
        {
            var dbConfigNameAndType = new Dictionary<Type, string>();
            // Three interfaces map to "Customer", so their entity classes all land in one
            // configuration. The set drops a class that appears under more than one interface.
            dbConfigNameAndType.Add(typeof(IMasterEntity), "Master");
            dbConfigNameAndType.Add(typeof(ICustomerEntity), "Customer");
            dbConfigNameAndType.Add(typeof(IOrgItemEntity), "Customer");
            dbConfigNameAndType.Add(typeof(ITenantEntity), "Customer");

            foreach (var configType in dbConfigNameAndType)
            {
                var configuration = GetConfiguration(configType.Value);

                var configurationEntities = configType.Key.GetEntityClasses();

                foreach (var configurationEntity in configurationEntities)
                {
                    configuration.AddType(configurationEntity);
                    Logger.Global.LogInfo("Added entity class to DB Configuration - DB: {database}, EntitySchema: {schema}, EntityName: {entityClass}", configType.Value, configType.Key.Name, configurationEntity.Name);
                }
            }

            foreach (var configuration in Configurations)
            {
                // Runs after every interface has been processed, so each count is the
                // configuration's total, including types added before this call.
                Logger.Global.LogInfo("Total added {database} entities: {numberOfSystemEntities}", configuration.Id, configuration.Types.Count);
            }
        }
    }

    public class DatabaseConfiguration
    {
        public string Id { get; protected set; }
        public ISet<Type> Types { get; protected set; }
        public Func<string /* Connection */> ConnectionStringResolver { get; set; }
        public Func<IEnumerable<string /* Connection */>> AllConnectionStringsResolver{ get; set; }

        public DatabaseConfiguration(string id)
        {
            Id = id;
            // Because Types is a HashSet, AddType ignores a type that is already present.
            Types = new HashSet<Type>();
        }

        public void AddType(params Type[] types)
        {
            foreach (var type in types)
            {
                Types.Add(type);
            }
        }

        public DatabaseConfiguration AddType<TType>()
        {
            AddType(typeof(TType));
            // Returns this so calls chain, e.g. config.AddType<A>().AddType<B>().
            return this;
        }
    }
}
