/*
 * Module collection whose Sort orders modules by MetaModule.CompareTo, then sorts each module's
 * dimensions and submodules, so one call sorts the whole subtree.
 */
namespace WelraTro.Framework.Meta
{
    using System.Xml.Serialization;

    [XmlRoot("Modules")]
    public class MetaModuleCollection : MetaCollection<MetaModule>
    {
        public void Sort()
        {
            Sort((mod1, mod2) => mod1.CompareTo(mod2));
            foreach (MetaModule mod in this)
            {
                mod.MetaDimensions.Sort();
                mod.SubModules.Sort();
            }
        }
    }

    public class MetaModuleList : MetaList<MetaModule>
    {
    }
}
