/*
 * A list of AttributeInfo that can add entries from dotted text and deep-copy itself, plus an
 * equality comparer that matches attributes by the hash of their unique name.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting.Rql
{
	public class AttributeInfoCollection : List<AttributeInfo>
	{
		public void Add(string dimAtt)
		{
			// Null or empty text adds a null entry, because Parse returns null for it.
			base.Add(AttributeInfo.Parse(dimAtt, false));
		}

        public AttributeInfoCollection Clone()
        {
            var attributes = new AttributeInfoCollection();
            foreach (var ai in this)
            {
                attributes.Add(ai.Clone());
            }
            return attributes;
        }
    }
    
    public sealed class AttributeInfoComparer : IEqualityComparer<AttributeInfo>
	{
		public bool Equals(AttributeInfo x, AttributeInfo y)
		{
			return GetHashCode(x).Equals(GetHashCode(y));
		}

		public int GetHashCode(AttributeInfo obj)
		{
			return obj.UniqueName.GetHashCode();
		}
	}
}
