/*
 * A reference mapping shown with an "=" prefix. Clone gives the copy a new ItemBounds built from
 * Bounds instead of sharing the same object.
 */
namespace WelraTro.Reporting.Report.Definition
{
	public class CellAttributeMapping : ReferenceAttributeMapping
	{
		public CellAttributeMapping() { }
		public CellAttributeMapping(ItemBounds bounds)
		: base(bounds)
		{
			Bounds = bounds;
		}

		public override AttributeMapping Clone()
		{
            return new CellAttributeMapping { Name = Name, Bounds = new ItemBounds(Bounds), IsKey = IsKey };
		}

		protected override string Prefix => "=";
	}
}
