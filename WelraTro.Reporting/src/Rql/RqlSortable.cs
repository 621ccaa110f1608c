/*
 * Adds a sort direction to columns. AppendSortOrder writes ", ORDER" for ascending, ", DESC" for
 * descending and nothing for any other value; subclasses call it inside their parentheses.
 * Equality and the hash extend the base with Sorting.
 */
namespace WelraTro.Reporting.Rql
{
	public abstract class RqlSortable : RqlColumnBase
	{
		protected RqlSortable()
		{ }

		protected RqlSortable(string attr)
			: base(attr)
		{ }

		protected RqlSortable(string dim, string attr)
			: base(dim, attr)
		{ }

		protected RqlSortable(AttributeInfo mi)
			: base(mi)
		{
			// The alias joins the dimension and attribute names: dimension "Customer" and name
			// "City" give "Customer_City".
			Alias = mi.DimensionName + "_" + mi.Name;
		}

		[System.Xml.Serialization.XmlAttribute]
		public RqlSorting Sorting { get; set; }

		protected System.Text.StringBuilder AppendSortOrder(System.Text.StringBuilder buf)
		{
			if (Sorting == RqlSorting.Ascending)
			{
				buf.Append(", ORDER");
			}
			else if (Sorting == RqlSorting.Descending)
			{
				buf.Append(", DESC");
			}
			return buf;
		}

		/// <summary>
		/// Comparing with an object that is not an RqlSortable returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			// Only RqlSortable instances compare; a subclass override can narrow this further.
			return obj is RqlSortable && Equals((RqlSortable)obj);
		}

		protected bool Equals(RqlSortable other)
		{
			return base.Equals(other) && Sorting == other.Sorting;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (base.GetHashCode()*397) ^ (int) Sorting;
			}
		}
	}
}
