namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Specifies the type of models to be loaded.
	/// </summary>
	public enum CustomizationType
	{
		/// <summary>
		/// Specifies the base model.
		/// </summary>
		BaseModel,

		/// <summary>
		/// Specifies a extension model that can be deployed to all clients.
		/// </summary>
		ModelExtension,

		/// <summary>
		/// Specified a company specific extension model that is loaded after
		/// the application state and thus can refer to the application state.
		/// </summary>
		CompanyExtension
	}
}
