/*
 * Kinds of customer: direct, reseller, internal, or a reseller's client.
 */
namespace WelraTro.Customers
{
	public enum CustomerType
	{
		Direct,
		Reseller,
		Internal,
		ResellerClient,
	}
}
