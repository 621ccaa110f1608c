using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using WelraTro.Toolkit.Reflection;

namespace WelraTro.DataAccess
{
    public static class EntityTypeExtensions
    {
        /// <summary>
        /// Scans the given assemblies for classes that add the entity interface
        /// </summary>
        /// <param name="entityInterface"></param>
        /// <returns></returns>
        public static IEnumerable<Type> GetEntityClasses(this Type entityInterface, params Assembly[] assemblies)
        {
            if (!typeof(IEntity).IsAssignableFrom(entityInterface) || !entityInterface.IsInterface)
                throw new ArgumentException("Not an entity interface", nameof(entityInterface));

            // GetTypes throws ReflectionTypeLoadException if any type in an assembly fails to
            // load.
            return assemblies.SelectMany(x => x.GetTypes())
                .Where(x => AddsInterface(x, entityInterface) && x.IsClass);
        }

        public static IEnumerable<Type> GetEntityClasses(this Type entityInterface)
        {
            return entityInterface.GetEntityClasses(AssemblyHelper.SolrodorAssemblies);
        }

        /// <summary>
        /// True if the class IS the Interface itself, or add that interface if it extends the base type.
        /// </summary>
        public static bool AddsInterface(this Type type, Type intf)
        {
            return intf.IsAssignableFrom(type) && !intf.IsAssignableFrom(type.BaseType);
        }
    }
}
