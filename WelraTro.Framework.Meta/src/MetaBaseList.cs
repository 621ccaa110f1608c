using System;
using System.Collections.Generic;

namespace WelraTro.Framework.Meta
{
    /// <summary>
    /// A collection of generic meta objects.
    /// </summary>
    public class MetaBaseList : List<MetaBase>
    {
        /// <summary>
        /// Orders by TermRef with an ordinal compare; null entries go to the end.
        /// </summary>
        public void SortByTermRef()
        {
            Sort(MetaBase.CompareTermRef);
        }

        /// <summary>
        ///     Filters all the meta objects in the list by the specified type.</summary>
        /// <param name="t">The specified type is matched to the objecttype of the Meta Object </param>
        /// <returns> A list of the Meta Objects with the specified type</returns>
        public MetaBaseList GetSpecificType(Type t)
        {
            MetaBaseList objectsOfType = new MetaBaseList();
            ForEach(delegate (MetaBase m)
            {
                // Exact type match: subclasses of t are not included.
                if (m.GetType() == t)
                {
                    objectsOfType.Add(m);
                }
            });
            return objectsOfType;
        }

        /// <summary>
        ///     Filters all the meta objects in the list by the specified display type.</summary>
        /// <param name="displayType">The specified display type is matched to the display-type of the Meta Object </param>
        /// <returns> A list of the Meta Objects with the specified Displaytype</returns>
        public MetaBaseList GetSpecificType(DisplayType displayType)
        {
            MetaBaseList objectsOfType = new MetaBaseList();
            ForEach(delegate (MetaBase m)
            {
                if (m.DisplayType == displayType)
                {
                    objectsOfType.Add(m);
                }
            });
            return objectsOfType;
        }
    }
}
