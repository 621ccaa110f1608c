/*
 * A tree node that groups KPI nodes under a name, a display name and a description.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
	public class KpiSetNode : ItemNode
	{
		public const string DataFormat = "KpiNode";

		public const string DimensionName = "KPI";

		public string Description { get; set; }

		public KpiSetNode()
		{
			
		}

		public KpiSetNode(string name, string displayName) : base(name)
		{
			DisplayName = displayName;
		}

		/// <summary>
		/// Deep copy: each child is cloned by its own Clone override, so KPI children come back as
		/// KpiNode. They are added through Nodes, which makes the new node their parent.
		/// </summary>
		public override ItemNode Clone()
		{
			var retval = new KpiSetNode(Name, DisplayName)
			{
				Description = Description
			};
			retval.Nodes.AddRange(Nodes.Select(n => n.Clone()));
			return retval;
		}
	}

	public class KpiSetNodeCollection : ItemNodeCollection
	{
		public void CopyFrom(KpiSetNodeCollection source)
		{
			foreach (var kpiSet in source)
				Add(kpiSet.Clone());
		}
	}
}
