// Stand-in for the NClone library: Clone.ObjectGraph<T> deep copy (own code, written from the callers).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using NClone.MetadataProviders;

namespace NClone
{
    public static class Clone
    {
        public static T ObjectGraph<T>(T source)
        {
            return (T)Copy(source, new Dictionary<object, object>(new IdentityComparer()));
        }

        private static object Copy(object source, Dictionary<object, object> copies)
        {
            if (source == null)
                return null;
            var type = source.GetType();
            if (type.IsPrimitive || type.IsEnum || source is string || source is decimal || source is DateTime || source is Delegate || source is Type || IsShared(type))
                return source;
            object copy;
            if (copies.TryGetValue(source, out copy))
                return copy;
            var array = source as Array;
            if (array != null)
            {
                var arrayCopy = (Array)array.Clone();
                copies[source] = arrayCopy;
                if (array.Rank == 1)
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(Copy(array.GetValue(i), copies), i);
                return arrayCopy;
            }
            copy = FormatterServices.GetUninitializedObject(type);
            copies[source] = copy;
            for (var t = type; t != null; t = t.BaseType)
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(copy, Copy(field.GetValue(source), copies));
            return copy;
        }

        private static bool IsShared(Type type)
        {
            var behavior = (CustomReplicationBehaviorAttribute)Attribute.GetCustomAttribute(type, typeof(CustomReplicationBehaviorAttribute), true);
            return behavior != null && behavior.Behavior == ReplicationBehavior.Copy;
        }

        private class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
    }
}

namespace NClone.MetadataProviders
{
    public enum ReplicationBehavior
    {
        Copy
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public class CustomReplicationBehaviorAttribute : Attribute
    {
        public CustomReplicationBehaviorAttribute(ReplicationBehavior behavior)
        {
            Behavior = behavior;
        }

        public ReplicationBehavior Behavior { get; }
    }
}
