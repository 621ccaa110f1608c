#pragma warning disable SA1502

namespace System.Runtime.CompilerServices
{
    // This is a workaround to ensure that the necessary nullable reference type attributes get included in the
    // default.cdll compilation. Otherwise, the necessary type attributes (such as NullablePublicOnly) won't be
    // included and the project won't compile.
    // For now, until .NET framework fully supports NRT, this file needs to be committed in all projects that have nullable reference type language features available.
    // See bug https://github.com/dotnet/roslyn/issues/41613

    /// <summary>
    /// Specifies the default nullability context for a type or method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    [Microsoft.CodeAnalysis.Embedded]
    internal sealed partial class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        /// <summary>
        /// <para>
        /// Creates a <see cref="NullableContextAttribute" /> for a type or method.
        /// </para>
        /// </summary>
        /// <param name="c">
        /// <para>
        /// The <see cref="NullableContextAttribute"/> instance is intended to equal the result of compiling some C# source code. This argument therefore
        /// represents the nullability of the type or method, where <code>1</code> corresponds to non-nullable, <code>2</code> to nullable, and <code>0</code> to
        /// unknown or oblivious.
        /// </para>
        /// </param>
        public NullableContextAttribute(byte c)
        {
            // This value applies to every reference type inside the type or method unless a
            // NullableAttribute overrides it for a given position.
            this.Flag = c;
        }
    }
}
