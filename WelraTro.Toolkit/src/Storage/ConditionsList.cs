/*
 * Holds named condition values as a string-keyed dictionary. It can be filled from a single pair,
 * name/value items, key/value pairs or a flat argument list, and it offers array copies of the
 * keys and values plus a per-entry callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelraTro.Toolkit.Storage
{
	public class ConditionsList : Dictionary<string, object>
	{
		public ConditionsList()
		{
		}

		public ConditionsList(string key, object value)
		{
			Add(key, value);
		}

		public ConditionsList(IEnumerable<NameValueItem> namedValues)
		{
			foreach (var pair in namedValues)
				Add(pair.Name, pair.Value);
		}

		public ConditionsList(IEnumerable<KeyValuePair<string, object>> keyValuePairs)
		{
			foreach (var pair in keyValuePairs)
				Add(pair.Key, pair.Value);
		}

		/// <summary>
		/// Arguments alternate key and value, so ("Id", 5, "Kind", "x") adds Id and Kind; each goes
		/// through Add, so a repeated key throws.
		/// </summary>
		public ConditionsList(params object[] keyValuePairs)
		{
			for (var i = 0; i < keyValuePairs.Length; i += 2)
				Add((string) keyValuePairs[i], keyValuePairs[i + 1]);
		}

		public string[] GetKeys()
		{
			return Keys.ToArray();
		}

		public object[] GetValues()
		{
			return Values.ToArray();
		}

		public void ForEach(Action<KeyValuePair<string, object>> action)
		{
			foreach (var pair in this)
				action.Invoke(pair);
		}
	}
}
