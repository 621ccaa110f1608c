using System;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// All classes implementing the INamedObject interface must expose a Name.
    /// </summary>
    public interface INamedObject
    {
        string Name { get; }
    }

    /// <summary>
    /// All classes implementing the IAliasedObject interface must expose an Alias
    /// object that provides an alternative name for a given object.
    /// </summary>
    public interface IAliasedObject : INamedObject
    {
        /// <summary>
        /// A string value that provides an alternative name
        /// to an object.
        /// </summary>
        string Alias { get; }
    }

    /// <summary>
    /// Exposes an identifier of any type.
    /// </summary>
    public interface IIdObject<T>
    {
        T Id { get; }
    }

    /// <summary>
    ///     All classes that want to act like an index need to implement this interface
    /// </summary>
    public interface INamedIndexer
    {
        bool Contains(string name);
    }

    /// <summary>
    ///     All classes that want to act like an typed index need to implement this interface
    /// </summary>
    public interface INamedIndexer<T> : INamedIndexer
    {
        T this[string name] { get; }
    }

    /// <summary>
    /// The key type is covariant, so a keyed object can be used where a broader key type is
    /// expected.
    /// </summary>
    public interface IKeyedObject<out TKey>
    {
        TKey GetKey();
    }

    public interface INameValueItem
    {
        string Name { get; set; }
        object Value { get; set; }
    }

    public interface INameValueItem<T>
    {
        string Name { get; set; }
        T Value { get; set; }
    }

    /// <summary>
    /// A key made of several named parts.
    /// </summary>
    public interface ICompositeKey
    {
        INameValueItem[] GetParts();
    }

    /// <summary>
    /// Maps a full type name to a Type.
    /// </summary>
    public interface ITypeResolver
    {
        Type ResolveType(string fullName);
    }

    public interface ILogger
    {
        /// <summary>
        /// The string overloads return the message, and the exception overloads return the
        /// exception, so a caller can log and then rethrow or return the value in one expression.
        /// </summary>
        string LogError(string txt, params object[] propertyValues);

        Exception LogError(Exception ex);
        Exception LogWarning(Exception ex);

        Exception LogError(string txt, Exception ex, params object[] propertyValues);
        Exception LogWarning(string txt, Exception ex, params object[] propertyValues);

        string LogInfo(string txt, params object[] propertyValues);
        /// <summary>
        /// The factory overloads allow text to be built only when needed.
        /// </summary>
        string LogInfo(Func<string> txtFactory, params object[] propertyValues);

        string LogVerbose(string txt, params object[] propertyValues);
        string LogVerbose(Func<string> txtFactory, params object[] propertyValues);

        string LogWarning(string txt, params object[] propertyValues);
        string LogWarning(Func<string> txtFactory, params object[] propertyValues);
    }

    public interface IProgressListener
    {
        /// <summary>
        /// Reset sets the maximum, and SetValue reports a position against it.
        /// </summary>
        void Reset(int maximum);
        void SetValue(int value);
    }
}
