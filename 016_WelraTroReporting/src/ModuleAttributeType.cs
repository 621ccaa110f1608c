namespace WelraTro.Reporting
{
	public enum ModuleAttributeType
	{
		/// <summary>
		/// Values 5 to 8 are unused.
		/// </summary>
		None = 0,
		PrimaryKey = 1,
		ForeignKey = 2,
		Group = 3,
		Measure = 4,
		AttributeTemplate = 9
	}
}
