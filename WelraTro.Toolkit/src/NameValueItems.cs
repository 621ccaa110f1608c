using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Display name/value pair.
    /// </summary>
    [DataContractAttribute]
    public class DisplayNameValueItem : NameValueItem
    {
        /// <summary>
        ///Constructor.
        /// </summary>
        public DisplayNameValueItem()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public DisplayNameValueItem(string name, object value)
            : base(name, value)
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="displayName">Display name.</param>
        /// <param name="value">Value.</param>
        public DisplayNameValueItem(string name, string displayName, object value)
            : base(name, value)
        {
            DisplayName = displayName;
        }

        /// <summary>
        /// Gets display name.
        /// </summary>
        [DataMemberAttribute]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets the display name for this item.
        /// </summary>
        /// <returns></returns>
        public virtual string GetDisplayName()
        {
            // An empty display name falls back to Name.
            if (!string.IsNullOrEmpty(DisplayName))
                return DisplayName;
            return Name;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            return GetDisplayName();
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            // Value is shared, not deep-copied.
            return new DisplayNameValueItem(Name, DisplayName, Value);
        }
    }

    /// <summary>
    /// Name/value pair item.
    /// </summary>
    [DataContractAttribute]
    public class NameValueItem : NameValueItem<object>, INameValueItem, INameValueItem<object>
    {
        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueItem()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="value">Value.</param>
        public NameValueItem(string name, object value)
            : base(name, value)
        {
        }

        /// <summary>
        /// Determines whether the value of this item is not null.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool HasValue
        {
            // Used so callers need not compare Value with null themselves.
            get { return Value != null; }
        }
    }

    /// <summary>
    /// Customized <see cref="NamedObjectCollection{T}"/> for <see cref="NameValueItem"/> entries.
    /// </summary>
    public class NameValueItemCollection<T> : NamedObjectCollection<NameValueItem<T>>
    {
        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueItemCollection()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueItemCollection(IEnumerable<NameValueItem<T>> collection)
            : base(collection)
        {
        }
    }

    /// <summary>
    /// Name/value pair item.
    /// </summary>
    [DataContractAttribute]
    public class NameValueItem<T> : INameValueItem<T>, INamedObject, System.ICloneable, System.IComparable, System.IComparable<NameValueItem<T>>
    {
        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueItem()
        {
        }

        /// <summary>
        ///Constructor.
        /// </summary>
        public NameValueItem(string name, T value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        [XmlAttribute]
        [DataMemberAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with this instance.</param>
        /// <returns>
        ///     <c>true</c> if the specified <see cref="System.Object"/> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var nameValueItem = obj as NameValueItem<T>;
            if (nameValueItem != null)
            {
                // A null name on the other item matches any name, which lets IndexOf search by
                // value alone.
                if (nameValueItem.Name == null || nameValueItem.Name == Name)
                {
                    if (nameValueItem.Value == null) return Value == null;

                    // Arrays are compared element by element, since array Equals is reference
                    // equality.
                    var valueArr = nameValueItem.Value as System.Array;
                    if (valueArr != null
                        && Value is System.Array)
                    {
                        return ArrayUtils.IsEqual((System.Array)(object)Value, valueArr);
                    }

                    return nameValueItem.Value.Equals(Value);
                }
            }

            // Reaching here means reference equality, including when the names differ.
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        [DataMemberAttribute]
        public T Value { get; set; }

        /// <summary>
        /// Compares this item with another item by name.
        /// </summary>
        public int CompareTo(NameValueItem<T> other)
        {
            // Ordinal-culture comparison through string.Compare; a null other throws
            // NullReferenceException.
            return string.Compare(Name, other.Name);
        }

        /// <summary>
        /// Implements <see cref="System.IComparable"/> to alphabetically sort by name.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A non-NameValueItem argument throws InvalidCastException.
            return CompareTo((NameValueItem<T>)obj);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return Name + "=" + (Value == null ? null : Value.ToString());
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // The hash covers the name, yet Equals can match items with different names, so hashed
            // lookups may miss such matches.
            return Hash.GetCode(Name, Value);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public virtual object Clone()
        {
            return new NameValueItem<T>(Name, Value);
        }

        /// <summary>
        /// Creates a <see cref="System.String"/>
        /// from the specified items.
        /// </summary>
        public static string ToString(IEnumerable<INameValueItem<T>> items, string itemSeparator, string nameValueSeparator)
        {
            var sb = new System.Text.StringBuilder();
            foreach (var item in items)
            {
                sb.Append(item.Name)
                    .Append(nameValueSeparator)
                    .Append(item.Value)
                    .Append(itemSeparator);
            }

            // Trims the trailing separator: "a=1, b=2, " becomes "a=1, b=2".
            if (sb.Length > 0) sb.Length -= itemSeparator.Length;

            return sb.ToString();
        }

        private static void FromString(ref INameValueItem<T> item, string tuple, char separator)
        {
            // A value that itself contains the separator splits into more than two parts and is
            // rejected.
            var pair = tuple.Split(separator);
            if (pair.Length != 2)
            {
                throw new System.InvalidOperationException(
                    "Item must be in the following format: <name><separator><value>");
            }

            // Only the name is trimmed; the value keeps surrounding spaces before conversion.
            item.Name = pair[0].Trim();
            // Invariant culture keeps numbers parsing the same on every machine, so "1.5" reads as
            // 1.5.
            item.Value = (T)System.Convert.ChangeType(pair[1], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Creates name/value tuples from string.
        /// </summary>
        /// <param name="items">Items to separate.</param>
        /// <param name="itemSeparator">String to serve as item separator.</param>
        /// <param name="nameValueSeparator">String to serve as name/value pair separator.</param>
        /// <returns></returns>
        public static NameValueItem<T>[] Create(string items, char itemSeparator, char nameValueSeparator)
        {
            return Create<NameValueItem<T>>(items, itemSeparator, nameValueSeparator);
        }

        /// <summary>
        /// Creates name/value tuples from specified array with the following format:
        /// name, value, name, value.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static NameValueItem<T>[] Create(params object[] items)
        {
            return Create<NameValueItem<T>>(items);
        }

        /// <summary>
        /// Creates name value tuples from array with the following format:
        /// name, value, name, value.
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="items"></param>
        /// <returns></returns>
        public static U[] Create<U>(params object[] items) where U : INameValueItem<T>, new()
        {
            if (items == null || items.Length == 0) return new U[0];

            // Arguments alternate name, value, so an odd count leaves a name without its value.
            if ((items.Length%2) != 0)
                throw new System.ArgumentException("Number of name/value argument pairs must be even.");

            // Pair i reads items[2i] as name and items[2i+1] as value: ("a",1,"b",2) gives a=1 and
            // b=2.
            var nvi = from i in System.Linq.Enumerable.Range(0, items.Length/2)
                      select new U
                                  {
                                      Name = System.Convert.ToString(items[i*2]),
                                      Value = (T)items[i*2 + 1]
                                  };

            return nvi.ToArray();
        }

        /// <summary>
        /// Creates name/value tuples from string.
        /// </summary>
        /// <typeparam name="U"></typeparam>
        /// <param name="items">Items to separate.</param>
        /// <param name="itemSeparator">String to serve as item separator.</param>
        /// <param name="nameValueSeparator">String to serve as name/value pair separator.</param>
        /// <returns></returns>
        public static U[] Create<U>(string items, char itemSeparator, char nameValueSeparator) where U : INameValueItem<T>, new()
        {
            // Empty segments, such as from a trailing separator, fail in FromString with
            // InvalidOperationException.
            var splitItems = items.Split(itemSeparator);

            var namepairs = new System.Collections.Generic.List<U>(splitItems.Length);

            foreach (var item in splitItems)
            {
                U temp = new U();
                // The interface reference is passed so FromString can set Name and Value on the
                // new item.
                var card = (INameValueItem<T>)temp;
                FromString(ref card, item, nameValueSeparator);
                namepairs.Add(temp);
            }

            return namepairs.ToArray();
        }

        /// <summary>
        /// Converts collection of name/value items to list of names.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IEnumerable<string> Names(IEnumerable<INameValueItem<T>> items)
        {
            if (items == null)
                throw new System.ArgumentNullException("items");
            return from item in items
                   select item.Name;
        }

        /// <summary>
        /// Converts collection of name/value items to list of values.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static IEnumerable<T> Values(IEnumerable<INameValueItem<T>> items)
        {
            if (items == null)
                throw new System.ArgumentNullException("items");
            return from item in items
                   select item.Value;
        }

        /// <summary>
        /// Converts collection of name/value items to array of names.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static string[] GetNamesArray(IEnumerable<INameValueItem<T>> items)
        {
            if (items == null)
                throw new System.ArgumentNullException("items");
            return Names(items).ToArray();
        }

        /// <summary>
        /// Converts collection of name/value items to array of values.
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        public static T[] GetValuesArray(IEnumerable<INameValueItem<T>> items)
        {
            if (items == null)
                throw new System.ArgumentNullException("items");
            return Values(items).ToArray();
        }

        /// <summary>
        /// Retrieves the index of the first occurrence of a value in a one-dimensional array.
        /// </summary>
        public static int IndexOf(INameValueItem<T>[] items, T value)
        {
            // Value may itself be an item, in which case it is matched directly.
            if (value is INameValueItem<T>)
                return System.Array.IndexOf(items, value);

            // A null name makes Equals match on value only.
            return System.Array.IndexOf(items, new NameValueItem<T>(null, value));
        }

        /// <summary>
        /// Determines whether one specified object is not equal to another.
        /// </summary>
        /// <param name="operand"></param>
        /// <param name="operand2"></param>
        /// <returns>true if  <paramref name="operand"/> is not equal to <paramref name="operand2"/>; otherwise, false.</returns>
        public static bool operator !=(NameValueItem<T> operand, NameValueItem<T> operand2)
        {
            // Cast to object so the null checks do not call this operator recursively.
            if ((object)operand == null && (object)operand2 == null)
                return false;
            if ((object)operand == null || (object)operand2 == null)
                return true;
            return !operand.Equals(operand2);
        }

        /// <summary>
        /// Determines whether the specified objects are equal.
        /// </summary>
        /// <param name="operand"></param>
        /// <param name="operand2"></param>
        /// <returns>true if  <paramref name="operand"/> is equal to <paramref name="operand2"/>; otherwise, false.</returns>
        public static bool operator ==(NameValueItem<T> operand, NameValueItem<T> operand2)
        {
            if ((object)operand == null && (object)operand2 == null)
                return true;
            return (object)operand != null && (object)operand2 != null && operand.Equals(operand2);
        }
    }
}
