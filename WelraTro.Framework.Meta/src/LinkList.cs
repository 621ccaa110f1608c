/*
 * List of links that sorts by Link.CompareTo, sequence number first, then the base comparison.
 */
using System;

namespace WelraTro.Framework.Meta
{
    public class LinkList : MetaList<Link>
    {
        public void Sort()
        {
            Sort(delegate(Link lnk1, Link lnk2)
                     {
                         return lnk1.CompareTo(lnk2);
                     });
        }
    }
}
