/*
 * Named drill-to entries that can be cloned, and a list that appends clones of another sequence's
 * items.
 */
using System.Collections.Generic;
using System.Diagnostics;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Name}")]
    public class DrillToItem : NamedObject
    {
        public DrillToItem()
        {
        }

        public DrillToItem(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The copy carries only the Name.
        /// </summary>
        public DrillToItem Clone()
        {
            return new DrillToItem(Name);
        }
    }

    public class DrillToItemCollection : NamedList<DrillToItem>
    {
        /// <summary>
        /// Appends without clearing first, so existing items stay and duplicate names are not
        /// checked here.
        /// </summary>
        public void CopyFrom(IEnumerable<DrillToItem> source)
        {
            foreach (var item in source)
                Add(item.Clone());
        }
    }
}
