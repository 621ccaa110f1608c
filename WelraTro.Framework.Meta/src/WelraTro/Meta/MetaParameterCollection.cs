/*
 * A typed collection of MetaParameter objects. It adds only a parameterless constructor.
 */
using WelraTro.Framework.Meta;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace WelraTro.Meta
{
    #region class MetaParameterCollection
    public class MetaParameterCollection : MetaCollection<MetaParameter>
    {
        public MetaParameterCollection() {}
    }
    #endregion
}
