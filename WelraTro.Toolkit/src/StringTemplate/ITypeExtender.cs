namespace WelraTro.Toolkit.StringTemplate
{
    /// <summary>
    /// All classes implementing the IExtender interface must be able to
    /// convert an object supplied by a <see cref="TypeExtender"/> to another
    /// object type.
    /// </summary>
    public interface ITypeExtender
    {
        /// <summary>
        /// ConvertFrom and ConvertTo convert in the two directions between an extender object and
        /// another value.
        /// </summary>
        object ConvertFrom(object extender);

        object ConvertTo(object value);
    }
}
