namespace WelraTro.Framework.Meta
{
	/// <summary>
	/// General purpose string dictionary object that lets the accessor know about state of the dictionary object. 
	/// </summary>
	public interface ITermDictionary
	{
		string Name { get; }

		string CultureName { get; }

		/// <summary>
		/// Live backing dictionary of the terms.
		/// </summary>
		TermStringDictionary Dictionary { get; }

		bool IsModified { get; set; }

		string GetValue(string key);

		/// <summary>
		/// With overwrite false an existing key is kept; the bool reports whether a value was
		/// stored.
		/// </summary>
		bool SetValue(string key, string value, bool overwrite);

		bool TryGetValue(string key, out string value);
	}
}
