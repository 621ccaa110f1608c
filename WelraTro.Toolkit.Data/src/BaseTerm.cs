/*
 * Abstract base whose only state is a public untyped Tag field.
 */
namespace WelraTro.Toolkit.Data
{
	public abstract class BaseTerm
	{
		public object Tag;

		protected BaseTerm()
		{
		}

	}
}
