/*
 * Collection of property changes, sorted in place by PropertyChange.CompareTo.
 */
namespace WelraTro.Framework.Meta
{
    using System.Xml.Serialization;

    [XmlRoot("PropertyChanges")]
    public class PropertyChangeCollection : MetaCollection<PropertyChange>
    {
        public void Sort()
        {
            Sort((pchg1, pchg2) => pchg1.CompareTo(pchg2));
        }
    }
}
