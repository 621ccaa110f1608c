/*
 * Link collection whose Sort orders links by Link.CompareTo, sequence number first.
 */
using System;
using System.Xml.Serialization;

namespace WelraTro.Framework.Meta
{
    [XmlRoot("Links")]
    public class LinkCollection : MetaCollection<Link>
    {
        public void Sort()
        {
            Sort(delegate(Link link1, Link link2)
            {
                return link1.CompareTo(link2);
            });
        }
    }
}
