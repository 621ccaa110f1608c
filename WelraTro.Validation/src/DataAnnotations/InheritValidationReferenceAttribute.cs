/*
 * Declares on a class which source type its properties inherit validation from, and works out
 * which properties take part. The first constructor names the properties explicitly. The second
 * either maps every public property whose name and type match the source, or maps none.
 * GetMatchingProperties applies the chosen mode to a given target type and skips properties marked
 * with IgnoreInheritValidationAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelraTro.Validation.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class InheritValidationReferenceAttribute : Attribute
    {
        public Type Type { get; set; }
        public IEnumerable<string> PropertyNames { get; private set; }

        /// <summary>
        /// Used on the target class to set inheritance from. 
        /// Use with alongside with InheritValidationAttribute on the property.
        /// </summary>
        /// <param name="type">Type to inherit from</param>
        /// <param name="propertyNames">Names of the used properties</param>
        public InheritValidationReferenceAttribute(Type type, string[] propertyNames)
        {
            if (propertyNames == null || propertyNames.Length < 1)
            {
                throw new ArgumentException("At least one property name must be specified.", "propertyNames");
            }
            
            Type = type;
            // The names are copied into a new list, so later changes to the caller's array do not
            // affect this attribute.
            PropertyNames = new List<string>(propertyNames);
        }

        public bool MapAllProperties { get; private set; }

        /// <summary>
        /// Used on the target class to set inheritance from. 
        /// Use with alongside with InheritValidationAttribute on the properties.
        /// </summary>
        /// <param name="type">Type to inherit from</param>
        /// <param name="mapAllProperties">If map all properties or any</param>
        public InheritValidationReferenceAttribute(Type type, bool mapAllProperties = false)
        {
            Type = type;
            MapAllProperties = mapAllProperties;
            // With mapAllProperties false, the empty name list means GetMatchingProperties yields
            // nothing.
            PropertyNames = Enumerable.Empty<string>();
        }

        /// <summary>
        /// The result is lazy because of yield: properties are examined, and mismatches thrown,
        /// only as the caller enumerates.
        /// </summary>
        public IEnumerable<PropertyInfo> GetMatchingProperties(Type type)
        {
            if (MapAllProperties)
            {
                var properties = type.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                var sourceProperties = Type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (var propertyInfo in properties)
                {
                    if (ShouldIgnore(propertyInfo))
                    {
                        continue;
                    }
                    
                    // The name and the exact property type must both match. For example, int Age
                    // on the target against long Age on the source is skipped silently in this
                    // mode.
                    if (sourceProperties.Any(i => i.Name == propertyInfo.Name && i.PropertyType == propertyInfo.PropertyType))
                    {
                        yield return propertyInfo;
                    }
                }
            }
            else
            {
                foreach (string propertyName in PropertyNames)
                {
                    PropertyInfo propertyInfo = type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                
                    // The ignore check comes before the source lookup, so an ignored name needs no
                    // counterpart on the source type.
                    if (ShouldIgnore(propertyInfo))
                    {
                        continue;
                    }
                    
                    PropertyInfo sourceProperty = Type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);

                    // Unlike map-all mode, in named mode a missing source property or a differing
                    // type is an error rather than a silent skip.
                    if (sourceProperty == null || sourceProperty.PropertyType != propertyInfo.PropertyType)
                    {
                        throw new InvalidOperationException(string.Format(
                            "The {0} on the type {1} has specified a property name {2} that doesn't exist or has wrong return type on the source type {3}.",
                            typeof(InheritValidationAttribute).FullName,
                            type.FullName,
                            propertyName,
                            Type.FullName));
                    }

                    yield return propertyInfo;
                }
            }
        }

        private bool ShouldIgnore(PropertyInfo propertyInfo)
        {
            return propertyInfo.GetCustomAttribute<IgnoreInheritValidationAttribute>() != null;
        }
    }
}
