/*
 * Says where a property change comes from: none, system or customization.
 */
namespace WelraTro.Framework.Meta
{
	public enum PropertyChangeType
	{
		None=0,

		System=1,

		Customization=2
	}
}
