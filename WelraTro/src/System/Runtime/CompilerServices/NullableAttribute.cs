#pragma warning disable SA1502

namespace System.Runtime.CompilerServices
{
    // This is a workaround to ensure that the necessary nullable reference type attributes get included in the
    // default.cdll compilation. Otherwise, the necessary type attributes (such as NullablePublicOnly) won't be
    // included and the project won't compile.
    // For now, until .NET framework fully supports NRT, this file needs to be committed in all projects that have nullable reference type language features available.
    // See bug https://github.com/dotnet/roslyn/issues/41613

    /// <summary>
    /// Specifies the nullability of a reference type, nullability of reference types in a generic type, or nullability of reference types in a generic
    /// method's type parameter constraint.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed partial class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// <para>
        /// Creates a <see cref="NullableAttribute" /> for a reference type, generic type, or generic method's type parameter constraint.
        /// </para>
        /// </summary>
        /// <param name="c">
        /// <para>
        /// The <see cref="NullableAttribute"/> instance is intended to equal the result of compiling some C# source code. This argument therefore represents
        /// the nullability of a reference type, where <code>1</code> corresponds to non-nullable, <code>2</code> to nullable, and <code>0</code> to unknown or
        /// oblivious.
        /// </para>
        /// </param>
        public NullableAttribute(byte c)
        {
            // A single flag is wrapped in a one-element array so that both constructors fill
            // NullableFlags in the same way.
            this.NullableFlags = new byte[] { c };
        }

        /// <summary>
        /// <para>
        /// Creates a <see cref="NullableAttribute" /> for a generic type's properties and fields, or a generic method's parameters.
        /// </para>
        /// </summary>
        /// <param name="c">
        /// <para>
        /// The <see cref="NullableAttribute"/> instance is intended to equal the result of compiling some C# source code. This argument therefore represents
        /// the nullability of a generic type's properties and fields or a generic parameter's parameters, where <code>1</code> corresponds to non-nullable,
        /// <code>2</code> to nullable, and <code>0</code> to unknown or oblivious.
        /// </para>
        /// </param>
        public NullableAttribute(byte[] c)
        {
            // Each array element gives the flag for one type position in order, using 0 for
            // oblivious, 1 for non-nullable and 2 for nullable. For example, a nullable list of
            // non-nullable strings is stored as 2, 1.
            this.NullableFlags = c;
        }
    }
}
