// Values for DimensionAttribute.LookupDisplay: attributes above zero show in lookups, in this order.
namespace WelraTro.Framework.Meta
{
	public enum LookupDisplay
	{
		Invisible = -1,
		Hidden = 0,
		Key = 1,
		Name = 2,
		English_Business = 3
	}
}
