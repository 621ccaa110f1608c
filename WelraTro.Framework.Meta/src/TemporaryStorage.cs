/*
 * Kinds of temporary table storage an object can use; None is 0.
 */
namespace WelraTro.Framework.Meta
{
	public enum TemporaryStorage
	{
		None=0,

		/// <summary>
        /// #foo
        /// </summary>
		LocalTempTable=1,

		GlobalTempTable=2,

		PublicTempTable=3
	}
}
