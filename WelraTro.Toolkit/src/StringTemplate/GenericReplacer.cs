namespace WelraTro.Toolkit.StringTemplate
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Diagnostics;

	/// <summary>
	/// Resolves dotted token paths such as "A.B.C" through a tree of dictionaries under "Root". It
	/// caches each expression's result until the next token is added.
	/// </summary>
	public class GenericReplacer : IStringReplacer
	{
		private readonly GenericReplacerDictionary _root;
		private readonly StringTemplate _template = new StringTemplate (null, true);
		private readonly ConcurrentDictionary<string, string> _replacerCache = new ConcurrentDictionary<string, string>();

		public GenericReplacer ()
		{
			_root = new GenericReplacerDictionary ("Root");
			// The tree is registered as the token "Root" in the inner template, so expressions
			// resolve through it.
			_template.AddToken ("Root", _root, true);

		}

		public string TokenName => typeof(GenericReplacer).Name;

		public void AddToken (string tokenPath, Object value)
		{
			// AddPart throws ArgumentException for a duplicate leaf key. It also throws when a
			// path segment already holds a plain value.
			try
			{
				AddPart (_root, tokenPath, value);
			}
			catch (ArgumentException)
			{
				throw new ArgumentException ("Subset value already exists for token: " + tokenPath);
			}

		}
		public string Replace (string expression)
		{
			if (expression == null)
				return string.Empty;

			string result;
			// A Func<object> token is invoked only when an expression is first replaced. Later
			// calls return the cached string until AddToken clears the cache.
			if (_replacerCache.TryGetValue(expression, out result))
				return result;

			result = _template.Replace (expression);
			// If another thread cached this expression first, its entry is kept.
			_replacerCache.TryAdd(expression, result);
			return result;
		}

        /// <summary>
        /// This overload bypasses the cache.
        /// </summary>
        public string Replace(string template, Func<string, string> parser)
		{
			return _template.Replace (template, parser);
		}

		/// <summary>
		/// Handles one segment per call. For "A.B" it finds or creates dictionary "A" in parent,
		/// then adds "B" to it.
		/// </summary>
		private void AddPart (GenericReplacerDictionary parent, string tokenPath, Object value)
		{
			//Test to see if this is the last part in the tokenPath 
			var length = tokenPath.IndexOf ('.');
			if (length == -1)
			{
				//This is the last part so add the value to the dictionary 
				parent.Add (tokenPath, value);
			}
			else
			{
				//Get the part inside the next dot 
				var part = tokenPath.Substring (0, length);

				//Look up the next part in the tokenPath 
				var i = parent [part];
				//If the next part exists and is NOT a generic replacer, fail since this is going to override it 
				if (i != null && !(i is GenericReplacerDictionary))
					throw new ArgumentException ();

				//Convert to a GenericReplacerDictionary 
				var ht = (GenericReplacerDictionary)i;
				if (ht == null)
				{
					//This is the first time so create the dictionary and put it into the parent 
					ht = new GenericReplacerDictionary(part);
					parent.Add (part, ht);
				}

				//Move on to the next part in the path 
				AddPart (ht, tokenPath.Substring (length + 1), value);
			}
			_replacerCache.Clear();
		}

		public StringTemplate InnerStringTemplate => _template;

	    public bool Contains(string token)
	    {
	        // Braces are stripped at both ends, so "{A.B}" and "A.B" check the same path.
	        var tokenPath = token.Trim(new[] {'{', '}'});

	        return _root.Contains(tokenPath);
	    }

	    [DebuggerDisplay("{_name} - {_tokens.Count} tokens")]
		private class GenericReplacerDictionary
		{
			private readonly string _name;
			private readonly Dictionary<string, object> _tokens = new Dictionary<string, object>();

			public GenericReplacerDictionary (string name)
			{
				this._name = name;
			}

			/// <summary>
			/// A missing key yields null instead of throwing. A stored Func&lt;object&gt; is
			/// invoked on every lookup, including path walks in AddPart and Contains.
			/// </summary>
			public object this[string token]
			{
			    get
			    {
			        object value;
			        _tokens.TryGetValue(token, out value);
			        var func = value as Func<object>;

			        return func != null ? func() : value;
			    }
			}

			public void Add (string token, object value)
			{
				_tokens.Add (token, value);
			}

		    public bool Contains(string tokenPath)
		    {
		        var length = tokenPath.IndexOf('.');
		        if (length == -1)
		            return _tokens.ContainsKey(tokenPath);

		        //Get the part inside the next dot 
		        var part = tokenPath.Substring(0, length);

		        //Look up the next part in the tokenPath 
		        var i = this[part];

		        // A segment holding a plain value, not a dictionary, means the rest of the path is
		        // not found.
		        var ht = i as GenericReplacerDictionary;
		        return ht != null && ht.Contains(tokenPath.Substring(length + 1));
		    }
		}
	}
}
