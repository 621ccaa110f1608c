/*
 * Severity of a store result, ordered from Ok up to Error.
 */
namespace WelraTro.Reporting
{
    public enum StoreResultLevel
    {
		Ok,
		Info,
		Warning,
		Error
	}
}
