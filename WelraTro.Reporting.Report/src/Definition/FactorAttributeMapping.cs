/*
 * Same as the cell mapping but shown with a "*" prefix. Clone gives the copy a new ItemBounds
 * built from Bounds rather than the same reference.
 */
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
	public class FactorAttributeMapping : ReferenceAttributeMapping
	{
		public FactorAttributeMapping() { }
		public FactorAttributeMapping(ItemBounds bounds)
		: base(bounds)
		{
			Bounds = bounds;
		}

		public override AttributeMapping Clone()
		{
            return new FactorAttributeMapping { Name = Name, Bounds = new ItemBounds(Bounds), IsKey = IsKey };
		}

		protected override string Prefix => "*";
	}
}
