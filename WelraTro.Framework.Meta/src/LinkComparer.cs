/*
 * Compares link conditions by value: two conditions are equal when both attributes and both
 * operators match, and two nulls count as equal.
 */
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
    public class LinkComparer : IEqualityComparer<LinkCondition>
    {
        public bool Equals(LinkCondition x, LinkCondition y)
        {
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;
            return x.Attribute1 == y.Attribute1 
                   && x.Attribute2 == y.Attribute2 
                   && x.ComparisonOperator == y.ComparisonOperator 
                   && x.LogicalOperator == y.LogicalOperator;
        }

        public int GetHashCode(LinkCondition obj)
        {
            // XOR of the same four fields gives equal conditions equal hashes; a null attribute
            // contributes zero.
            return (obj.Attribute1 != null ? obj.Attribute1.GetHashCode() : 0) ^ 
                   (obj.Attribute2 != null ? obj.Attribute2.GetHashCode() : 0) ^ 
                    obj.ComparisonOperator.GetHashCode() ^ 
                    obj.LogicalOperator.GetHashCode();
        }        
    }    
}
