namespace Microsoft.CodeAnalysis
{
    using System;

    // This is a workaround to ensure that the necessary nullable reference type attributes get included in the
    // default.cdll compilation. Otherwise, the necessary type attributes (such as NullablePublicOnly) won't be
    // included and the project won't compile.
    // For now, until .NET framework fully supports NRT, this file needs to be committed in all projects that have nullable reference type language features available.
    // See bug https://github.com/dotnet/roslyn/issues/41613

    /// <summary>
    /// Indicates that the attributed type is to be embedded in consuming assemblies.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    { }
}
