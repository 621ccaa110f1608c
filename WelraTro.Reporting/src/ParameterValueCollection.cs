/*
 * Wraps a name-keyed collection of ParameterValue objects and enumerates them in the inner
 * collection's order. It exposes lookup by name, add, remove and clear. Hashing uses the values
 * alone, and Equals also requires the same count and the same names and values pair by pair in
 * order. Clone builds a shallow copy that can turn blank strings into nulls. ToString and ToJson
 * render each parameter's display text, with a star marking looped parameters.
 */
using WelraTro.Toolkit;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WelraTro.Reporting
{
	[KnownType(typeof(ParameterValue))]
	[XmlInclude(typeof(ParameterValue))]
	[KnownType(typeof(ParameterValueLookup))]
	[XmlInclude(typeof(ParameterValueLookup))]
	public class ParameterValueCollection : IEnumerable<ParameterValue>
	{
		readonly NamedObjectCollection<ParameterValue> _list = new NamedObjectCollection<ParameterValue>();

        public ParameterValueCollection() {}

        public ParameterValueCollection(IEnumerable<ParameterValue> parameters)
        {
            _list.AddRange(parameters);
        }

	    public ParameterValueCollection(params ParameterValue[] parameters)
        {
            _list.AddRange(parameters);
        }

	    public object this[string name]
		{
			get
			{
				// Unlike GetValueOrNull, a missing name here raises ParameterNotFoundException
				// instead of returning null.
				if (!_list.Contains(name))
					throw new Exceptions.ParameterNotFoundException(name);

				return _list[name].Value;
			}
			set { _list[name].Value = value; }
		}

		public int Count { get { return _list.Count; } }

		public string[] Names { get { return NamedObject.GetNames(this); } }

		public bool Contains(string name)
		{
			return _list.Contains(name);
		}

		public ParameterValue Get(string name)
		{
			return _list[name];
		}

		/// <summary>
		/// gets the values of a parameter
		/// </summary>
		/// <param name="name"></param>
		/// <returns>null if the name does not exist in the collection.  Value of the parameter otherwise.</returns>
		public object GetValueOrNull(string name)
		{
			ParameterValue param;

			if (_list.TryGetValue(name, out param))
				return param.Value;

			return null;
		}

		public void Add(string name, object value)
		{
			Add(new ParameterValue(name, value));
		}

		public void Add(ParameterValue value)
		{
			_list.Add(value);
		}

		public void Remove(string name)
		{
			_list.Remove(name);
		}

		public void Clear()
		{
			_list.Clear();
		}

        public ParameterValueCollection Clone(bool fCheckEmpty = false)
        {
            return new ParameterValueCollection(this.Select(p =>
            {
                // With fCheckEmpty true, a string value that is empty or whitespace, such as "  ",
                // becomes null, and any other value is carried over as the same object reference.
                // Only Name, Value and Description are set on the new item, so Loop and Hidden
                // start at false and any set DisplayValue text is dropped.
                return new ParameterValue(p.Name, (p.Value is string && fCheckEmpty && string.IsNullOrWhiteSpace(p.Value as string)) ? null:  p.Value)
                {
                    Description = p.Description,
                };
            }));
        }

		public ParameterValue[] ToArray()
		{
			return _list.ToArray();
		}

		private IEnumerable Values { get { return this.Select(pv => pv.Value); } }

		public override int GetHashCode()
		{
			// Names take no part in the hash, so two collections that differ only in names can
			// share a code; Equals compares names separately.
			return Hash.GetCode(Values);
		}

		public override bool Equals(object obj)
		{
			var other = obj as ParameterValueCollection;
			if (other == null || other.Count != Count)
				return false;

			// Equality requires matching hash codes and the same names and values in order.
			return GetHashCode() == other.GetHashCode()
				&& this.Zip(other, (a, b) => a.Name == b.Name && object.Equals(a.Value, b.Value)).All(same => same);
		}

		public override string ToString()
		{
			// For example, a looped Year of 2020 and a Region of North print as "*Year: 2020,
			// Region: North".
			return string.Join(
				", ",
				this.Select(par => (par.Loop ? "*" : string.Empty) + par.Name + ": " + par.DisplayValue)
			);
		}

		public string ToJson()
		{
			return JsonConvert.SerializeObject(
				this.ToDictionary(
					par => (par.Loop ? "*" : string.Empty) + par.Name,
					par => par.DisplayValue
				)
			);
		}

		IEnumerator<ParameterValue> IEnumerable<ParameterValue>.GetEnumerator()
		{
			return _list.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
