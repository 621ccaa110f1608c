namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Specifies the intended application to add changes to a model (extension).
	/// </summary>
	public enum ChangeMode
	{
		None = 0,

		Base = 1,

		Custom = 2,

		/// <summary>
		/// 9 leaves a gap after Custom; stored numbers must keep these values.
		/// </summary>
		Other = 9
	}
}
