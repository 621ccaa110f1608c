using System;

namespace WelraTro.Toolkit.Storage
{
    /// <summary>
    /// The SortOrder enumeration provides three values that are
    /// used to specify how a sort operation is to be performed.
    /// </summary>
    public enum SortOrder
    {
        None,
        Ascending,
        Descending
    }

    public interface IRepositoryStorage
    {
        /// <summary>
        /// The overloads read all instances of a type, instances whose key matches a value, or
        /// instances matching conditions.
        /// </summary>
        object[] Read(Type type);

        object[] Read(Type type, string key, object value);

        object[] Read(Type type, ConditionsList conditions);

        void Write(object obj);

        void Write(object obj, Type type);

        /// <summary>
        /// The Array overloads act on many objects of one stated type in a single call.
        /// </summary>
        void Write(Array objects, Type type);

        void Delete(Type type);

        void Delete(object obj);

        void Delete(object obj, Type type);

        void Delete(Array objects, Type type);
    }
}
