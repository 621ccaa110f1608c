/*
 * Holds one keyed, culture-tagged resource string and converts it to and from typed values. Its
 * composite key is Key plus the culture name stored through InternalCulture, while the CultureInfo
 * itself is not mapped. Class types other than string go through XML serialization, everything
 * else through Convert.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Globalization
{
    [DebuggerDisplay("{Key,nq} = {Value}")]
    public class Resource
    {
        public const string HtmlResourceType = "Html";
        public const string FileResourceType = "File";

        [Key, Column(Order = 0)]
        public string Key { get; set; }
        private string _value;

        public string Value
        {
            get { return _value; }
            // A null assignment is stored as an empty string, so Value never returns null.
            set { _value = value ?? string.Empty; }
        }
        public string ResourceType { get; set; }

        [Key, Column("Culture", Order = 1)]
        public string InternalCulture
        {
            // The invariant culture's name is empty, so an invariant or null Culture maps to an
            // empty culture column.
            get { return Culture?.ToString() ?? string.Empty; }
            // An empty string gives back the invariant culture, so the invariant culture survives
            // a round trip through storage.
            set { Culture = new CultureInfo(value); }
        }

        [NotMapped]
        public CultureInfo Culture { get; set; }

        public T GetValue<T>()
        {
            var type = typeof(T);
            // For example, GetValue<int> on "42" goes through Convert.ChangeType, while a custom
            // class type is read back as XML.
            if (type.IsClass && type != typeof(string))
                return Deserialize<T>(Value);
            return (T)Convert.ChangeType(Value, typeof(T));
        }

        public void SetValue<T>(T value)
        {
            var type = typeof(T);
            if (type.IsClass && type != typeof(string))
                Value = Serialize(value);
            else
                Value = Convert.ToString(value);
        }

        public Resource()
        {
            // Starts at invariant so that InternalCulture, equality and hashing work before any
            // culture is assigned.
            Culture = CultureInfo.InvariantCulture;
        }

        private string Serialize<T>(T data)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, data);
                return sw.ToString();
            }
        }

        private T Deserialize<T>(string serializedString)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(serializedString))
            {
                try
                {
                    return (T)serializer.Deserialize(reader);
                }
                catch (Exception ex)
                {
                    // Logs the failing text and target type, then rethrows the original exception
                    // with its stack intact.
                    Logger.Global.LogError($"Could not deserialize the string '{serializedString}' to type {typeof(T)}", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Overrides Equals to compare Key, Value and culture
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var otherResource = obj as Resource;
            // Cultures are compared by name through InternalCulture, so two separate CultureInfo
            // instances for the same culture count as equal.
            return otherResource != null && otherResource.InternalCulture == this.InternalCulture
                && otherResource.Key == this.Key && otherResource.Value == this.Value;
        }

        public override int GetHashCode()
        {
            return Hash.GetCode(Key, Value, InternalCulture);
        }
    }
}
