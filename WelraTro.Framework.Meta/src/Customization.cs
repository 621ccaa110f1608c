namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// Text The editing state of an element.
	/// </summary>
	public enum Customization
	{
		/// <summary>Standard element.</summary>
		Standard=0,

		/// <summary>Element is part of a model that can be or has been customized. Either the element was originally customized (added), or an overwritten property value is different from the value specified in the basemodel.</summary>
		Customized=1
	}
}
