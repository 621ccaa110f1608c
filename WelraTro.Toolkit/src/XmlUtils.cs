/*
 * Static helpers around XmlSerializer. They serialize objects to strings, bytes, streams, writers
 * and files, deserialize them back, clone objects and run XSLT over serialized objects. Nearly all
 * overloads funnel into one Serialize taking an XmlWriter and one Deserialize taking an XmlReader.
 * Both obtain their serializer from GetSerializer, which reuses cached instances from the
 * process-wide MemoryCache when no overrides are given. Writers are UTF-8 and indented; readers
 * are built without an XmlResolver. The shared static state is CacheItemExpiry and OmitNamespaces.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.Xsl;

namespace WelraTro.Toolkit
{
    public static class XmlUtils
    {
        #region Properties

        /// <summary>
        /// MemoryCache.Default is one instance for the whole process and is shared with any other
        /// code that uses it; the key prefix keeps these entries apart.
        /// </summary>
        private static MemoryCache MemoryCache
        {
            get { return MemoryCache.Default; }
        }

        /// <summary>
        /// Sliding expiration, in minutes, applied each time a serializer is cached. The default 0
        /// gives TimeSpan.Zero, which the cache treats as no sliding expiration, so entries stay
        /// until the cache evicts them. A value of 10 drops a serializer after ten minutes without
        /// a lookup. A negative value makes MemoryCache.Set throw.
        /// </summary>
        public static int CacheItemExpiry;
        private const string CacheKeyPrefix = "XmlSerializer:";

        #endregion

        #region public XmlFormatters

        #region Serialization

        /// <summary>
        /// Creates a copy of an object by serializing it to XML and deserializing it again.
        /// </summary>
        /// <param name="obj">Object to copy.</param>
        /// <returns>The copied object.</returns>
        public static T Clone<T>(T obj)
        {
            // Serializes with typeof(T) rather than the runtime type. The Stream overload disposes
            // its XmlWriter, which flushes every byte into ms before the rewind. Without the
            // rewind, Deserialize would start at the end of the stream.
            using (var ms = new MemoryStream())
            {
                Serialize(obj, typeof(T), ms);
                ms.Position = 0;
                return Deserialize<T>(ms);
            }
        }

        public static XmlDocument ToDocument<T>(T obj)
        {
            var doc = new XmlDocument();
            using (MemoryStream mem = new MemoryStream())
            {
                // This overload disposes its writer, so mem holds the complete document before the
                // Seek lets Load read it from the start.
                Serialize(obj, mem);
                mem.Flush();
                mem.Seek(0, SeekOrigin.Begin);
                doc.Load(mem);
            }

            return doc;
        }

        /// <summary>
        /// Gets the name of the root element.
        /// </summary>
        public static string GetRootName(string xml)
        {
            // Returns the qualified name of the first element, for example "ns:Order". Returns an
            // empty string when no element is found. Malformed XML before the first element throws
            // XmlException.
            using (var sr = new StringReader(xml))
            {
                using (var xmlTextReader = new XmlTextReader(sr))
                {
                    while (xmlTextReader.Read())
                    {
                        if (xmlTextReader.NodeType == XmlNodeType.Element)
                        {
                            return xmlTextReader.Name;
                        }
                    }
                }
            }
            return string.Empty;
        }

        public static string GetXmlTypeName(object t)
        {
            // The whole object is serialized with its runtime type just to learn which root name
            // the serializer chooses.
            return GetRootName(SerializeToString(t));
        }

        /// <summary>
        /// The caller owns the returned reader and must dispose it. Unlike the readers built from
        /// CreateReaderSettings, this one ignores a DTD instead of rejecting it.
        /// </summary>
        public static XmlTextReader CreateTextReader(Stream stream)
        {
            var reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            reader.DtdProcessing = DtdProcessing.Ignore;
            return reader;
        }

        private static XmlWriter CreateWriter(Stream stream)
        {
            return CreateWriter(stream, Encoding.UTF8);
        }

        private static XmlWriter CreateWriter(TextWriter writer)
        {
            return CreateWriter(writer, Encoding.UTF8);
        }

        private static XmlWriter CreateWriter(Stream stream, Encoding enc)
        {
            return CreateWriter(stream, enc, false);
        }

        private static XmlWriter CreateWriter(Stream stream, Encoding enc, bool omitXmlDeclaration)
        {
            var settings = CreateWriterSettings(enc, omitXmlDeclaration);
            return XmlWriter.Create(stream, settings);
        }

        private static XmlWriter CreateWriter(TextWriter writer, Encoding enc)
        {
            return CreateWriter(writer, enc, false);
        }

        /// <summary>
        /// XmlWriter.Create takes its encoding from the TextWriter itself, so enc does not decide
        /// the encoding named in the declaration here.
        /// </summary>
        private static XmlWriter CreateWriter(TextWriter writer, Encoding enc, bool omitXmlDeclaration)
        {
            var settings = CreateWriterSettings(enc, omitXmlDeclaration);
            return XmlWriter.Create(writer, settings);
        }

        private static XmlWriterSettings CreateWriterSettings(Encoding enc)
        {
            return CreateWriterSettings(enc, false);
        }

        /// <summary>
        /// Every writer in this class gets these settings: the given encoding, indented output, and
        /// a declaration unless omitXmlDeclaration is set.
        /// </summary>
        private static XmlWriterSettings CreateWriterSettings(Encoding enc, bool omitXmlDeclaration)
        {
            var settings = new XmlWriterSettings();
            settings.Encoding = enc;
            settings.Indent = true;
            settings.OmitXmlDeclaration = omitXmlDeclaration;
            return settings;
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj)
        {
            // obj.GetType() means a null obj throws before any serializer is created.
            return SerializeToString(obj, obj.GetType());
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, bool omitXmlDeclaration, bool omitXmlNamespaces)
        {
            return SerializeToString(obj, obj.GetType(), omitXmlDeclaration, omitXmlNamespaces);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, Type type, bool omitXmlDeclaration, bool omitXmlNamespaces)
        {
            return SerializeToString(obj, type, Encoding.UTF8, omitXmlDeclaration, omitXmlNamespaces);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, Type type)
        {
            return SerializeToString(obj, type, Encoding.UTF8);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, Type type, Encoding enc)
        {
            return SerializeToString(obj, type, enc, false, false);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, Type type, Encoding enc, bool omitXmlDeclaration, bool omitXmlNamespaces)
        {
            return SerializeToString(obj, type, null, enc, omitXmlDeclaration, omitXmlNamespaces);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, string rootElement)
        {
            return SerializeToString(obj, obj.GetType(), rootElement);
        }

        /// <summary>
        /// The overrides rename only the root element, for example rootElement "Item" gives
        /// &lt;Item&gt;…&lt;/Item&gt;. Because overrides are non-null, GetSerializer builds a new
        /// serializer on every call instead of using the cache.
        /// </summary>
        public static string SerializeToString(object obj, Type type, string rootElement)
        {

            var atts = new XmlAttributes();
            var overrides = new XmlAttributeOverrides();

            atts.XmlRoot = new XmlRootAttribute(rootElement);
            overrides.Add(type, atts);

            return SerializeToString(obj, overrides, Encoding.UTF8);
        }


        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, XmlAttributeOverrides overrides)
        {
            return SerializeToString(obj, overrides, Encoding.UTF8);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, XmlAttributeOverrides overrides, Encoding enc)
        {
            return SerializeToString(obj, obj.GetType(), overrides, enc);
        }

        [DebuggerStepThrough()]
        public static string SerializeToString(object obj, Type type, XmlAttributeOverrides overrides, Encoding enc)
        {
            return SerializeToString(obj, type, overrides, Encoding.UTF8, false, false);
        }

        /// <summary>
        /// When omitXmlNamespaces is true, OmitNamespaces suppresses the xmlns:xsi and xmlns:xsd
        /// declarations on the root. Because the target is a StringWriter, the declaration names
        /// the StringWriter's UTF-16 encoding.
        /// </summary>
        public static string SerializeToString(object obj, Type type, XmlAttributeOverrides overrides, Encoding enc, bool omitXmlDeclaration, bool omitXmlNamespaces)
        {
            var namespaces = omitXmlNamespaces
                ? OmitNamespaces
                : null;
            using (var writer = new StringWriter())
            using (var xmlWriter = CreateWriter(writer, enc, omitXmlDeclaration))
            {
                Serialize(obj, type, xmlWriter, overrides, namespaces );
                return writer.ToString();
            }
        }

        /// <summary>
        /// ToArray copies all written bytes whatever the stream's Position is. The Stream overload
        /// has already disposed its writer, so the bytes are complete.
        /// </summary>
        public static byte[] SerializeToByteArray(object obj)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(obj, ms);
                return ms.ToArray();
            }
        }

        #endregion

        #region Writer

        /// <summary>
        /// These bool overloads pass through the overload that maps true to OmitNamespaces and
        /// false to null, meaning the serializer's default namespace declarations.
        /// </summary>
        public static void Serialize(object obj, TextWriter writer, bool omitXmlNamespaces)
        {
            Serialize(obj, obj.GetType(), CreateWriter(writer), null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, Type type, TextWriter writer, bool omitXmlNamespaces)
        {
            Serialize(obj, type, CreateWriter(writer), null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, XmlWriter writer, bool omitXmlNamespaces)
        {
            Serialize(obj, obj.GetType(), writer, null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, Type type, XmlWriter writer, bool omitXmlNamespaces)
        {
            Serialize(obj, type, writer, null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, Stream stream, bool omitXmlNamespaces)
        {
            Serialize(obj, obj.GetType(), CreateWriter(stream), null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, Type type, Stream stream, bool omitXmlNamespaces)
        {
            Serialize(obj, type, CreateWriter(stream), null, omitXmlNamespaces);
        }

        public static void Serialize(object obj, Type type, XmlWriter writer, XmlAttributeOverrides overrides, bool omitXmlNamespaces)
        {
            var namespaces = omitXmlNamespaces
                ? OmitNamespaces
                : null;
            Serialize(obj, type, writer, overrides, namespaces);
        }

        /// <summary>
        /// The writer is disposed after serializing, which flushes it. The caller's stream stays
        /// open because XmlWriterSettings.CloseOutput defaults to false.
        /// </summary>
        public static void Serialize(object obj, Stream stream, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            using (var writer = CreateWriter(stream))
            {
                Serialize(obj, obj.GetType(), writer, overrides, namespaces);
            }
        }

        public static void Serialize(object obj, Type type, Stream stream, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            using (var writer = CreateWriter(stream))
            {
                Serialize(obj, type, writer, overrides, namespaces);
            }
        }

        public static void Serialize(object obj, TextWriter writer, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            using (var xmlWriter = CreateWriter(writer))
            {
                Serialize(obj, obj.GetType(), xmlWriter, overrides, namespaces);
            }
        }

        private static void Serialize(object obj, XmlWriter writer, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            Serialize(obj, obj.GetType(), writer, overrides, namespaces);
        }

        /// <summary>
        /// Every serialize path ends here. The timing covers only serializer.Serialize; the time to
        /// create the serializer is logged separately inside GetSerializer. Null namespaces keep
        /// the serializer's default xmlns declarations.
        /// </summary>
        public static void Serialize(object obj, Type type, XmlWriter writer, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            var serializer = GetSerializer(type, overrides);
            var sw = Stopwatch.StartNew();
            serializer.Serialize(writer, obj, namespaces);
            Logger.Performance.LogVerbose("Serialized in {0}", StringUtils.ToString(sw));
        }

        #endregion

        #region Reader

        private static XmlReader CreateReader(Stream stream)
        {
            var settings = CreateReaderSettings();
            return XmlReader.Create(stream, settings);
        }

        private static XmlReader CreateReader(TextReader reader)
        {
            var settings = CreateReaderSettings();
            return XmlReader.Create(reader, settings);
        }

        /// <summary>
        /// Without a resolver, no external DTD or entity is fetched. DtdProcessing keeps its
        /// default of Prohibit, so input containing a DOCTYPE throws XmlException.
        /// </summary>
        private static XmlReaderSettings CreateReaderSettings()
        {
            var settings = new XmlReaderSettings();
            settings.XmlResolver = null;
            return settings;
        }

        public static T DeserializeFromString<T>(string xml)
        {
            return (T)DeserializeFromString(xml, typeof(T));
        }

        public static object DeserializeFromString(string xml, Type type)
        {
            using (var read = new StringReader(xml))
            {
                return Deserialize(read, type);
            }
        }

        /// <summary>
        /// The caller's reader is used exactly as configured; the settings from
        /// CreateReaderSettings are not applied.
        /// </summary>
        public static T Deserialize<T>(XmlReader reader)
        {
            return (T) Deserialize(reader, typeof (T));
        }

        public static T Deserialize<T>(TextReader reader)
        {
            return (T) Deserialize(CreateReader(reader), typeof (T));
        }

        /// <summary>
        /// Reading starts at the stream's current Position, not at its beginning.
        /// </summary>
        public static T Deserialize<T>(Stream stream)
        {
            return (T) Deserialize(CreateReader(stream), typeof (T));
        }

        /// <summary>
        /// The array must hold one whole document; the reader detects the encoding from its byte
        /// order mark or declaration.
        /// </summary>
        public static T Deserialize<T>(byte[] content)
        {
            using (var ms = new MemoryStream(content))
            {
                return Deserialize<T>(ms);
            }
        }

        /// <summary>
        /// Disposing the XmlReader leaves the stream open (CloseInput defaults to false), so the
        /// caller still owns and closes it.
        /// </summary>
        public static object Deserialize(Stream stream, Type type, XmlAttributeOverrides overrides = null)
        {
            using (var reader = CreateReader(stream))
            {
                return Deserialize(reader, type, overrides);
            }
        }

        public static object Deserialize(TextReader reader, Type type, XmlAttributeOverrides overrides = null)
        {
            using (var xmlReader = CreateReader(reader))
            {
                return Deserialize(xmlReader, type, overrides);
            }
        }

        /// <summary>
        /// Every deserialize path except the rootElement file overload ends here. XmlSerializer
        /// throws InvalidOperationException when the root element does not match what the type
        /// expects.
        /// </summary>
        public static object Deserialize(XmlReader reader, Type type, XmlAttributeOverrides overrides = null)
        {
            var serializer = GetSerializer(type, overrides);
            var sw = Stopwatch.StartNew();
            var obj = serializer.Deserialize(reader);
            Logger.Performance.LogVerbose("Deserialized in {0}", StringUtils.ToString(sw));
            return obj;
        }

        #endregion

        #region Serializers

        public static XmlSerializer GetSerializer(Type type)
        {
            return GetSerializer(type, (XmlAttributeOverrides)null);
        }

        public static XmlSerializer GetSerializer(Type type, XmlAttributeOverrides overrides)
        {
            return GetSerializer(type, overrides, null);
        }

        /// <summary>
        /// Overrides are not part of any cache key, so calls that pass overrides always construct a
        /// new XmlSerializer; only calls without overrides go through the cache.
        /// </summary>
        public static XmlSerializer GetSerializer(Type type, XmlAttributeOverrides overrides, Type[] extraTypes)
        {
            var sw = Stopwatch.StartNew();
            var serializer = overrides == null
                ? GetCachedSerializer(type, extraTypes)
                : new XmlSerializer(type, overrides, extraTypes, null, null);
            Logger.Performance.LogVerbose("Created serializer for '{0}' in {1}", type.Name, StringUtils.ToString(sw));
            return serializer;
        }

        /// <summary>
        /// Get followed by Set is not atomic. Two first calls for one type may each build a
        /// serializer; the later Set replaces the entry, and both callers still receive a working
        /// instance.
        /// </summary>
        private static XmlSerializer GetCachedSerializer(Type type, Type[] extraTypes)
        {
            // The key is the prefix plus the type's full name, for example "XmlSerializer:"
            // followed by the namespace-qualified class name.
            var keyName = CacheKeyPrefix + type.FullName;

            var item = MemoryCache.Get(keyName) as XmlSerializer;
            if (item != null) return item;

            item = new XmlSerializer(type, null, extraTypes, null, null);
            MemoryCache.Set(new CacheItem(keyName, item), new CacheItemPolicy { SlidingExpiration = TimeSpan.FromMinutes(CacheItemExpiry) });

            return item;
        }

        public static XmlSerializer GetSerializer(Type type, XmlRootAttribute rootAtt)
        {
            // A null rootAtt goes to the cached path. Any other value builds a new serializer with
            // that root name on each call.
            return rootAtt == null ? GetSerializer(type, (XmlAttributeOverrides)null) : new XmlSerializer(type, rootAtt);
        }

        /// <summary>
        /// These are the characters FixXmlCharacters searches for. The array is public and mutable,
        /// so changing its contents changes that method for every caller.
        /// </summary>
        public static char[] InvalidChars = new[] {
            '\u0000',   // NULL
            '\u0001','\u0002','\u0003','\u0004',
            '\u0005','\u0006','\u0007','\u0008',
            '\u000b','\u000c',
            '\u000e','\u000f',
            '\u0010','\u0011','\u0012','\u0013','\u0014','\u0015','\u0016','\u0017','\u0018','\u0019',
            '\u001a','\u001b','\u001c','\u001d','\u001e','\u001f',
        };

        /// <summary>
        /// Null, empty, or text with none of the listed characters is returned unchanged, so no new
        /// string is allocated in that case.
        /// </summary>
        public static string FixXmlCharacters(string s)
        {
            if (string.IsNullOrEmpty(s) ||
                s.IndexOfAny(XmlUtils.InvalidChars) < 0)
            {
                return s;
            }

            var illegalCharSections = s.Split(XmlUtils.InvalidChars);
            if (illegalCharSections.Length <= 1)  // this shouldn't be reached...
            {
                return s;
            }
            return string.Join("■", illegalCharSections);
        }

        /// <summary>
        /// Exclude xmlns attributes from 
        /// the root document element.
        /// </summary>
        public static XmlSerializerNamespaces OmitNamespaces { get; }

        /// <summary>
        /// Mapping the empty prefix to the empty namespace is what makes XmlSerializer leave out
        /// its default xsi and xsd declarations. The static constructor fills this before any
        /// member of XmlUtils is used.
        /// </summary>
        static XmlUtils()
        {
            OmitNamespaces = new XmlSerializerNamespaces();
            OmitNamespaces.Add(string.Empty, string.Empty);
        }

        #endregion

        #region Files 

        public static void Serialize(object obj, string filePath, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            Serialize(obj, obj.GetType(), filePath, overrides, namespaces);
        }

        /// <summary>
        /// The serializer is chosen by T, not by obj's runtime type.
        /// </summary>
        public static void Serialize<T>(object obj, string filePath, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            Serialize(obj, typeof(T), filePath, overrides, namespaces);
        }

        /// <summary>
        /// XmlWriter.Create with a path creates the file, or overwrites an existing one; disposing
        /// the writer flushes and closes it.
        /// </summary>
        public static void Serialize(object obj, Type type, string filePath, XmlAttributeOverrides overrides = null, XmlSerializerNamespaces namespaces = null)
        {
            using (var xmlWriter = CreateWriter(filePath))
            {
                Serialize(obj, type, xmlWriter, overrides, namespaces);
            }
        }

        public static T Deserialize<T>(string filePath)
        {
            return (T)Deserialize(filePath, typeof(T));
        }

        public static T Deserialize<T>(string filePath, string rootElement)
        {
            return (T)Deserialize(filePath, typeof(T), rootElement);
        }

        public static object Deserialize(string filePath, Type type)
        {
            return Deserialize(filePath, type, (XmlAttributeOverrides)null);
        }

        /// <summary>
        /// For example, rootElement "Orders" makes the serializer expect an &lt;Orders&gt; root.
        /// This path calls the serializer directly, so no deserialize timing is logged.
        /// </summary>
        public static object Deserialize(string filePath, Type type, string rootElement)
        {
            var rootAtt = (rootElement == null) ? null : new XmlRootAttribute(rootElement);
            var serializer = GetSerializer(type, rootAtt);
            using (var reader = CreateReader(filePath))
            {
                return serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// The reader opened the file itself and closes it when disposed.
        /// </summary>
        public static object Deserialize(string filePath, Type type, XmlAttributeOverrides overrides)
        {
            using (var reader = CreateReader(filePath))
            {
                return Deserialize(reader, type, overrides);
            }
        }

        /// <summary>
        /// IsStartElement moves past the declaration, comments and whitespace to the first content
        /// node. It returns that element's qualified name, or null when the reader finds no start
        /// element there.
        /// </summary>
        public static string GetFirstElementName(string fileName)
        {
            using (XmlReader reader = XmlReader.Create(fileName))
            {
                if (reader.IsStartElement())
                    return reader.Name;
            }
            return null;
        }

        private static XmlReader CreateReader(string filePath)
        {
            var settings = CreateReaderSettings();
            return XmlReader.Create(filePath, settings);
        }

        private static XmlWriter CreateWriter(string filePath)
        {
            return CreateWriter(filePath, Encoding.UTF8);
        }

        private static XmlWriter CreateWriter(string filePath, Encoding enc)
        {
            return CreateWriter(filePath, enc, false);
        }

        private static XmlWriter CreateWriter(string filePath, Encoding enc, bool omitXmlDeclaration)
        {
            var settings = CreateWriterSettings(enc, omitXmlDeclaration);
            return XmlWriter.Create(filePath, settings);
        }

        /// <summary>
        /// The writer is flushed rather than disposed, because closing an XmlTextWriter also closes
        /// the stream it writes to. The returned stream is rewound to 0 and belongs to the caller.
        /// </summary>
        public static Stream GetStream(XmlDocument doc)
        {
            var stream = new MemoryStream();
            var writer = new XmlTextWriter(stream, Encoding.UTF8);
            doc.WriteTo(writer);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The result is rewound so the caller can read it from the start.
        /// </summary>
        public static Stream TransformToStream(object obj, string transformationUrl)
        {
            var stream = new MemoryStream();
            TransformToStream(obj, transformationUrl, stream);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The stylesheet is loaded and compiled again on every call.
        /// </summary>
        public static void TransformToStream(object obj, string transformationUrl, Stream output)
        {
            var xslt = new XslCompiledTransform();
            xslt.Load(transformationUrl);
            TransformToStream(obj, xslt, output);
        }

        /// <summary>
        /// The stylesheet receives the parameters "date" (short date) and "datetime", both from
        /// DateTime.Now in the current culture, with no namespace; it uses them through xsl:param
        /// with those names. The object is serialized into ms with its writer already disposed,
        /// then rewound before the transform reads it. output is not rewound here.
        /// </summary>
        public static void TransformToStream(object obj, XslCompiledTransform xslt, Stream output)
        {
            var args = new XsltArgumentList();
            args.AddParam("date", string.Empty, DateTime.Now.ToString("d"));
            args.AddParam("datetime", string.Empty, DateTime.Now.ToString());
            using (var ms = new MemoryStream())
            {
                Serialize(obj, ms);
                ms.Flush();
                ms.Position = 0;
                using (var reader = new StreamReader(ms))
                {
                    var doc = XmlReader.Create(reader);
                    xslt.Transform(doc, args, output);
                }

            }
        }
    }

    #endregion  

    #endregion
}
