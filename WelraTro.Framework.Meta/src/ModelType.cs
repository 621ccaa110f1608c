namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Identifies the type of model.
	/// </summary>
	public enum ModelType
	{
		/// <summary>
		/// Unknown is -1, so the default value 0 is BaseModel.
		/// </summary>
		Unknown = -1,
		BaseModel,
		ModelExtension,
		CustomizedModel,
		RuntimeModel
	}
}
