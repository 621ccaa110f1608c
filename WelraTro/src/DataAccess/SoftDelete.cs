using WelraTro.Toolkit;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Serialization;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// <para>Indicates that explicitly deleting an entity is not supported by the repository and instead a flag should be set for an entity; </para>
    /// <para>the property should be of type <see cref="bool"/></para>
    /// Entities marked with this attribute need to handle related entities also being soft deleted.
    /// Most likely by a cascading delete
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SoftDeleteAttribute : Attribute
    {
    }

    public class SoftDeleteConfigurations
    {
        /// <summary>
        /// Key under which the flag is kept in the logical call context, so it flows with the async
        /// call chain.
        /// </summary>
        protected const string SoftDeleteDisableFilterScopeKey = nameof(SoftDeleteDisableFilterScopeKey);
        /// <summary>
        /// Raised after a soft delete occured
        /// </summary>
        public static event Action<object, IDictionary<string, object>, IDictionary<string, object>> EntitySoftDeleted;

        /// <summary>
        /// Unset context reads as false, so filtering is on by default.
        /// </summary>
        public static bool DisableFilter
        {
            get => (bool?)System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(SoftDeleteDisableFilterScopeKey) ?? false;
            set => System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(SoftDeleteDisableFilterScopeKey, value);
        }

        public static bool HasEntitySoftDeletedListeners()
        {
            return EntitySoftDeleted != null;
        }

        /// <summary>
        /// Does nothing when no listener is attached.
        /// </summary>
        public static void RaiseEntitySoftDeleted(object entity, IDictionary<string, object> keys, IDictionary<string, object> arguments)
        {
            EntitySoftDeleted?.Invoke(entity, keys, arguments);
        }
    }

    /// <summary>
    /// XML-serialisable record of a soft-deleted entity's keys and arguments.
    /// </summary>
    [Serializable]
    public class SoftDeletedEntityMaintenance
    {
        public SerializableDictionary<string, object> Keys { get; set; }
        public SerializableDictionary<string, object> Arguments { get; set; }


        [XmlIgnore]
        public Type EntityType { get; set; }

        /// <summary>
        /// The Type is stored as its full name for the XML serializer and resolved back on load.
        /// </summary>
        [XmlAttribute("EntityType")]
        public string EntityTypeInternal
        {
            // ReSharper disable once UnusedMember.Local Used by xml serializer for deserialization
            get => EntityType.FullName;
            // ReSharper disable once UnusedMember.Local Used by xml serializer for deserialization
            set => EntityType = TypeUtils.GetType(value);
        }
    }

    /// <summary>
    /// Disables all filters imposed by soft delete
    /// </summary>
    public class SoftDeleteDisableFilterScope : IDisposable
    {
        /// <summary>
        /// Set when the filter was already off on entry; such a scope leaves the flag alone on
        /// dispose.
        /// </summary>
        private bool isNested;

        public SoftDeleteDisableFilterScope()
        {
            // Only the outermost scope turns the filter back on, so nested scopes can be disposed
            // in any order without re-enabling it early.
            if (SoftDeleteConfigurations.DisableFilter)
            {
                isNested = true;
                return;
            }

            SoftDeleteConfigurations.DisableFilter = true;
        }

        public void Dispose()
        {
            if (!isNested)
                SoftDeleteConfigurations.DisableFilter = false;
        }
    }
}
