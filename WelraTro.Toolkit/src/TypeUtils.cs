using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

#nullable enable

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Provides utility for types.
    /// </summary>
    public static class TypeUtils
    {
        /// <summary>
        /// Clones the specified object.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public static T Clone<T>(T obj)
        {
            // Deep copy by a DataContractSerializer round trip; T must be serializable by that
            // serializer.
            using (MemoryStream ms = new MemoryStream())
            {
                // Serialize the current flow item
                DataContractSerializer dcs = new DataContractSerializer(typeof(T));
                dcs.WriteObject(ms, obj);
                ms.Position = 0;

                // Materialize the cloned flow itme
                return (T)dcs.ReadObject(ms);
            }
        }

        /// <summary>
        /// Copies the values from one instance to another instance
        /// of another type whether the field or property members names are identical
        /// </summary>
        /// <param name="objects"></param>
        /// <returns></returns>
        public static IEnumerable<TDestination> CopyMembers<TDestination>(this System.Collections.IEnumerable objects) where TDestination : new()
        {
            foreach (object o in objects)
            {
                // Lazy: a new destination is built and filled only as the result is enumerated.
                TDestination dest = new TDestination();
                CopyMembers(o, dest);
                yield return dest;
            }
        }

        /// <summary>
        /// Copies the values from one instance to another instance
        /// of another type whether the field or property members names are identical
        /// </summary>
        /// <param name="src">Source instance.</param>
        /// <param name="dest">Destination instance.</param>
        public static void CopyMembers(object src, object dest)
        {
            Type srcType = src.GetType();
            Type destType = dest.GetType();

            //set field values
            foreach (FieldInfo srcField in srcType.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                // Members are matched by name only; a field or property of a different type on
                // dest makes SetValue throw.
                FieldInfo destField = destType.GetField(srcField.Name);
                if (destField != null)
                {
                    destField.SetValue(dest, srcField.GetValue(src));
                }
            }

            //set property values
            foreach (PropertyInfo srcProp in srcType.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                // Indexers are skipped since they cannot be read without arguments.
                if (srcProp.CanRead && srcProp.GetIndexParameters().Length == 0)
                {
                    PropertyInfo destProp = destType.GetProperty(srcProp.Name);
                    if (destProp != null && destProp.CanWrite)
                    {
                        destProp.SetValue(dest, srcProp.GetValue(src, null), null);
                    }
                }
            }
        }

        /// <summary>
        /// Copy using binary formatter.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="original"></param>
        /// <returns></returns>
        public static T BinaryCopy<T>(T original)
        {
            // Deep copy by a BinaryFormatter round trip; the object graph must be marked
            // serializable.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(memoryStream, original);
                memoryStream.Position = 0;
                return (T)(formatter.Deserialize(memoryStream));
            }
        }

        /// <summary>
        /// From a specified object, backtrack the call stack for a type different than the one defined in argument.
        /// </summary>
        /// <param name="callee">A specified object</param>
        /// <returns>A Type or null</returns>
        public static Type GetCallerType(object callee)
        {
            Type calleeType = callee.GetType();
            StackTrace trace = new StackTrace();

            //Go over the stack trace, skipping the current frame
            for (int i = 1; i < trace.FrameCount; i++)
            {
                Type frameType = trace.GetFrame(i).GetMethod().ReflectedType;
                // Returns the first frame whose declaring type differs from the callee's exact
                // type, so a frame in one of its base classes also counts.
                if (frameType != calleeType)
                {
                    return frameType;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the given object to the given type
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <param name="conversionType">The type to convert to</param>
        /// <returns>The object as the new type</returns>
        public static object? ChangeType(object? value, Type conversionType)
        {
            return ChangeType(value, conversionType, null);
        }

        /// <summary>
        /// Converts the given object to the given type
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <param name="conversionType">The type to convert to</param>
        /// <param name="provider">The format provider</param>
        /// <returns>The object as the new type</returns>
        public static object? ChangeType(object? value, Type conversionType, IFormatProvider provider)
        {
            if (conversionType == null)
            {
                throw new ArgumentNullException(nameof(conversionType));
            }

            // Convert.ChangeType cannot target Nullable<T>: null stays null, and other values
            // convert to the underlying type.
            if (conversionType.IsGenericType && conversionType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (value == null)
                {
                    return null;
                }

                NullableConverter nullableConverter = new NullableConverter(conversionType);
                conversionType = nullableConverter.UnderlyingType;
            }
            return Convert.ChangeType(value, conversionType, provider);
        }

        /// <summary>
        /// Converts the string value to an object
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <param name="t">The type to convert to</param>
        /// <returns>The converted object</returns>
        public static object FromString(string value, Type t)
        {
            if (IsNumeric(t))
            {
                // Numeric types always come back as double, whatever t is, e.g. "3.5" with int
                // gives 3.5.
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            return value;
        }

        /// <summary>
        /// Converts the object to a string
        /// </summary>
        /// <param name="value">The object to convert</param>
        /// <returns>The converted object as a string</returns>
        public static string? ToString(object? value)
        {
            if (value is Array array)
            {
                return StringUtils.ToString(array, ",");
            }

            if (value is DateTime date)
            {
                // "u" gives a sortable universal form with a trailing Z and no time zone
                // conversion.
                return date.ToString("u");
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts a long value to an hex string
        /// </summary>
        /// <param name="data">The data to convert</param>
        /// <returns>A string that represents the data in hexadecimal</returns>
        public static string ToHexString(long data)
        {
            // X2 only sets a minimum of two digits, so 255 gives "FF" and 4096 gives "1000".
            return data.ToString("X2");
        }

        /// <summary>
        /// Converts the byte to an hex string
        /// </summary>
        /// <param name="data">The data to convert</param>
        /// <returns>A string that represents the data in hexadecimal</returns>
        public static string ToHexString(byte[] data)
        {
            StringBuilder hexString = new StringBuilder();
            foreach (byte b in data)
            {
                hexString.Append(b.ToString("X2"));
            }
            return hexString.ToString();
        }

        /// <summary>
        /// Converts a string to a byte array
        /// </summary>
        /// <param name="data">The data to convert, it has to be a string of hex values</param>
        /// <returns>A byte array that represents the data</returns>
        public static byte[] FromHexString(string data)
        {
            // Expects an even length; with an odd length the last Substring call throws.
            byte[] toReturn = new byte[data.Length / 2];
            for (int i = 0; i < data.Length; i += 2)
            {
                toReturn[i / 2] = byte.Parse(data.Substring(i, 2), NumberStyles.HexNumber);
            }
            return toReturn;
        }

        /// <summary>
        /// String representation of a data value.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string? DataValueString(object? value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            // In the case of a DateTime, remove the timestamp info
            if (value is DateTime date)
            {
                return date.ToShortDateString();
            }

            if (IsFloatNumeric(value!.GetType()))
            {
                // Float types are shown with two decimals using the current culture.
                return string.Format("{0:0.00}", value);
            }

            if (value is string str)
            {
                return str.Trim();
            }

            return value.ToString();
        }

        /// <summary>
        /// Gets a custom attribute of this member.
        /// </summary>
        /// <typeparam name="T">The type of custom attribute to get.</typeparam>
        /// <param name="provider">Provider of custom attributes</param>
        /// <returns>An instance of a T</returns>
        public static T? GetAttribute<T>(ICustomAttributeProvider provider) where T : Attribute
        {
            return GetAttribute<T>(provider, true);
        }

        /// <summary>
        /// Gets a custom attribute of this member.
        /// </summary>
        /// <typeparam name="T">The type of custom attribute to get.</typeparam>
        /// <param name="provider">Provider of custom attributes</param>
        /// <param name="inherit">Whether to look our in the hierarchy</param>
        /// <returns>An instance of a T</returns>
        public static T? GetAttribute<T>(ICustomAttributeProvider provider, bool inherit) where T : Attribute
        {
            object[] attributes = provider.GetCustomAttributes(typeof(T), inherit);
            if (attributes.Length > 0)
            {
                // Only the first match is returned when several are present.
                return (T)attributes[0];
            }
            return null;
        }

        /// <summary>
        /// Creates an instance of a type based on its name
        /// </summary>
        /// <param name="typeName">The name of the type</param>
        /// <returns>An instance of the type</returns>
        public static object? CreateInstance(string typeName)
        {
            Type? type = Type.GetType(typeName);

            if (type != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        /// <summary>
        /// Creates an instance of a type based on its name
        /// </summary>
        /// <param name="assemblyName">The name of the assembly.</param>
        /// <param name="typeName">The name of the type</param>
        /// <returns>An instance of the type</returns>
        public static object? CreateInstance(string assemblyName, string typeName)
        {
            return null;
        }

        /// <summary>
        /// Lists the types from the specified type
        /// </summary>
        /// <typeparam name="T">The base type</typeparam>
        /// <param name="includeAbstractClasses">Whether all the derived classes of the specified type that are not derived should be returned</param>
        /// <returns>An enumeration of types which inherit from the specified type</returns>
        public static IEnumerable<Type> GetAssignableFromTypes<T>(bool includeAbstractClasses = false)
        {
            return TypeUtils.GetAssignableFromTypes(typeof(T), includeAbstractClasses);
        }

        /// <summary>
        /// Lists the types from the specified type
        /// </summary>
        /// <param name="type">The base type</param>
        /// <param name="includeAbstractClasses">Whether all the derived classes of the specified type that are not derived should be returned</param>
        /// <returns>An enumeration of types which inherit from the specified type</returns>
        public static IEnumerable<Type> GetAssignableFromTypes(Type type, bool includeAbstractClasses = false)
        {
            var types = TypeUtils.GetAllTypes();
            if (!includeAbstractClasses)
            {
                types = types.Where(i => !i.IsAbstract);
            }
            types = types.Where(i => type.IsAssignableFrom(i));
            return types;
        }

        /// <summary>
        /// Lists all the types in the AppDomain
        /// </summary>
        /// <returns>An enumeration of all types in the AppDomain</returns>
        public static IEnumerable<Type> GetAllTypes()
        {
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(i => i.GetTypes());
        }

        /// <summary>
        /// Caches hits by the name as given, the empty name included; failed lookups are not
        /// cached, so they repeat the full search.
        /// </summary>
        static readonly IDictionary<string, Type> DetectedTypes = new System.Collections.Concurrent.ConcurrentDictionary<string, Type>();

        /// <summary>
        /// Gets a type based on its name
        /// </summary>
        /// <param name="typeName">The name of the type</param>
        /// <returns>A Type</returns>
        public static Type GetType(string typeName)
        {
            typeName = typeName ?? string.Empty;

            // The empty name resolves to object rather than null.
            if (DetectedTypes.ContainsKey(typeName))
            {
                return DetectedTypes[typeName];
            }

            if (string.IsNullOrEmpty(typeName))
            {
                DetectedTypes[typeName] = typeof(object);
                return typeof(object);
            }

            //try a direct path
            Type? type = Type.GetType(typeName);
            if (type != null)
            {
                DetectedTypes[typeName] = type;
                return type;
            }

            //try to find the type
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // Matches on FullName; GetTypes can throw for assemblies that fail to load,
                    // which the catch skips.
                    type = assembly.GetTypes().FirstOrDefault(i => i.FullName == typeName);
                    if (type != null)
                    {
                        DetectedTypes[typeName] = type;
                        return type;
                    }
                }
                catch { }
            }

            //try using the executing assembly name first
            AssemblyName assemblyName = new AssemblyName(Assembly.GetCallingAssembly().FullName!);
            type = Type.GetType(assemblyName.Name + "." + typeName);
            if (type != null)
            {
                return DetectedTypes[typeName] = type;
            }

            //try with system
            type = Type.GetType("System." + typeName);
            if (type != null)
            {
                return DetectedTypes[typeName] = type;
            }
            return null;
        }

        /// <summary>
        /// Gets the type name
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string GetTypeName(this Type t)
        {
            if (t.IsGenericType)
            {
                // Drops the arity suffix and recurses over arguments, e.g. Dictionary`2 of string
                // and int gives "Dictionary<String,Int32>".
                return t.Name.Split('`')[0] + "<" + string.Join(",", t.GenericTypeArguments.Select(GetTypeName)) + ">";
            } 
            else
            {
                return t.Name;
            }
        }

        /// <summary>
        /// Gets the default instance of a value type, else null.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static object? GetDefault(this Type type)
        {
            if (!type.IsValueType)
            {
                return null;
            }
            return Activator.CreateInstance(type);
        }

        /// <summary>
        /// From a specified base type, searches all referenced assemblies.
        /// </summary>
        /// <param name="assembly">An assembly</param>
        /// <param name="baseType">A base type</param>
        /// <param name="assemblyNameFilter">Assembly name filter, usually the company type write to filter all the custom company's assemblies.</param>
        /// <returns>An array of Type</returns>
        public static Type[] GetDerivedTypes(this Assembly assembly, Type baseType, string assemblyNameFilter)
        {
            List<Type> types = new List<Type>();
            AssemblyName[] references = assembly.GetReferencedAssemblies();

            foreach (AssemblyName assemblyName in references)
            {
                // An empty filter loads every referenced assembly; otherwise names are matched by
                // prefix.
                if (string.IsNullOrEmpty(assemblyNameFilter) || assemblyName.Name.StartsWith(assemblyNameFilter))
                {
                    Assembly referenceAssembly = Assembly.Load(assemblyName);
                    Type[] referenceTypes = referenceAssembly.GetTypes();

                    foreach (Type referenceType in referenceTypes)
                    {
                        //search all types, add the type to our list
                        if (baseType.IsAssignableFrom(referenceType))
                        {
                            types.Add(referenceType);
                        }
                    }
                }
            }
            return types.ToArray();
        }

        /// <summary>
        /// Parse string with default value into bool.
        /// </summary>
        /// <param name="value">input string.</param>
        /// <param name="defaultValue">default value</param>
        /// <returns>the result.</returns>
        public static bool BoolParse(this string value, bool defaultValue)
        {
            bool result;
            if (bool.TryParse(value, out result))
            {
                return result;
            }
            return defaultValue;
        }

        /// <summary>
        /// Parse string into enum object with default.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type"></param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>the parsed enum object if ok, else the default value.</returns>
        public static object EnumParse(this string value, Type type, object defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            // Parsing ignores case and throws on unknown names; only an empty value gets the
            // default.
            return EnumParse(value, type);
        }

        /// <summary>
        /// Parse string into enum object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="type"></param>
        /// <returns>the parsed enum object</returns>
        public static object EnumParse(this string value, Type type)
        {
            return Enum.Parse(type, value, true);
        }

        /// <summary>
        /// Parses the string value into a T with default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static T EnumParse<T>(this string value, T defaultValue)
        {
            return (T)EnumParse(value, typeof(T), defaultValue);
        }

        /// <summary>
        /// Parses the string value into a T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T EnumParse<T>(this string value)
        {
            return (T)EnumParse(value, typeof(T));
        }

        /// <summary>
        /// Reformat the enum into another name.
        /// </summary>
        /// <typeparam name="TDestination">The type of the destination.</typeparam>
        /// <param name="value">The value.</param>
        /// <returns>
        /// The same value but with another enum
        /// </returns>
        /// <example>
        /// <code>
        /// By convention, use
        /// public static TDestination ReMapEnum&lt;TSource, TDestination&gt;(TSource value)
        /// rather than
        /// public static TDestination ReMapEnum&lt;TDestination&gt;(Enum value)
        /// for a better performance.
        /// 
        /// var enum1 = TestEnum1.A;
        /// var enum2 = ReMapEnum&lt;TestEnum2&gt;(enum1);
        /// </code>
        /// </example>
        public static TDestination ReMapEnum<TSource, TDestination>(Enum value)
        {
            // Maps by member name, case sensitive; a name missing from TDestination throws.
            return (TDestination)Enum.Parse(typeof(TDestination), value.ToString(), false);
        }

        /// <summary>
        /// Safe parse of Guid.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Guid GuidParse(string value)
        {
            Guid guid = Guid.Empty;
            if (!string.IsNullOrEmpty(value))
            {
                // An unparsable value leaves guid as Guid.Empty.
                Guid.TryParse(value, out guid);
            }
            return guid;
        }
        
        /// <summary>
        /// Extracts the property value from path
        /// </summary>
        /// <param name="source">Source object</param>
        /// <param name="propertyPath">The property path</param>
        /// <returns></returns>
        public static object ExtractPropertyValue(object source, string propertyPath)
        {
            // Dotted paths recurse segment by segment, e.g. "Order.Customer.Name" reads Order,
            // then Customer, then Name.
            if (propertyPath.Contains("."))
            {
                //split into root and child property
                int pos = propertyPath.IndexOf(".");
                string parentProperty = propertyPath.Substring(0, pos);

                //retrieve child
                object value = ExtractPropertyValue(source, parentProperty);

                //extract child
                return ExtractPropertyValue(value, propertyPath.Substring(pos + 1));
            }

            // A null intermediate value throws here when reached through a path.
            Type objectType = source.GetType();
            PropertyInfo propInfo = objectType.GetProperty(propertyPath);

            if (propInfo != null)
            {
                return propInfo.GetValue(source, null);
            }

            Logger.Global.LogError("Did not find value " + propertyPath + " on " + objectType);

            return null;
        }

        /// <summary>
        /// Returns any enum "types" that originalValue is missing (begins with) newValue's enum types
        /// </summary>
        /// <param name="originalValue">The first enum to compare</param>
        /// <param name="newValue">The enum to compare to originalValue</param>
        /// <returns>The "types" that originalValue is missing (begins with)</returns>
        public static int FlagGetMissingTypes(Enum originalValue, Enum newValue)
        {
            int a = Convert.ToInt32(originalValue);
            int b = Convert.ToInt32(newValue);

            // Bits set in newValue but not in originalValue, e.g. a=0b0101, b=0b0011 gives 7-5=2.
            return (a | b) - a;
        }

        /// <summary>
        /// Determines if the string representation of the object is numeric
        /// </summary>
        /// <param name="expr"></param>
        /// <returns></returns>
        public static bool IsNumeric(object expr)
        {
            decimal number;
            return decimal.TryParse(Convert.ToString(expr), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out number);
        }

        private static readonly Type[] FixedNumberTypes = new[] { typeof(short), typeof(int), typeof(long) };
        private static readonly Type[] FloatNumberTypes = new[] { typeof(float), typeof(double), typeof(decimal) };

        /// <summary>
        /// Determines if this type is a numeric (int, long...)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsFixedNumeric(Type t)
        {
            return FixedNumberTypes.Contains(t);
        }

        /// <summary>
        /// Determines if this type is a floating point numeric type(double, float)
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsFloatNumeric(Type t)
        {
            return FloatNumberTypes.Contains(t);
        }

        /// <summary>
        /// Determines if this type is a numeric
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsNumeric(Type t)
        {
            return FixedNumberTypes.Contains(t) || FloatNumberTypes.Contains(t);
        }

        /// <summary>
        /// Determines if the type is a primitive type
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static bool IsPrimitive(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) ||
                t == typeof(DateTime) || t == typeof(TimeSpan);
        }

        /// <summary>
        /// Determines if the object is primitive or not
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsPrimitive(this object obj)
        {
            return IsPrimitive(obj.GetType());
        }

        /// <summary>
        /// Determines if this value is a default value
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static bool IsEmpty(object obj)
        {
            if (obj == null)
            {
                return true;
            }

            if (obj is string str)
            {
                return string.IsNullOrEmpty(str);
            }

            if (obj is Guid guid)
            {
                return guid == Guid.Empty;
            }

            if (obj is DateTime date)
            {
                return date == DateTime.MinValue;
            }

            if (obj is TimeSpan span)
            {
                return span == TimeSpan.Zero;
            }

            if (obj is Enum)
            {
                // Unboxing to int throws for enums whose underlying type is not int.
                return (int)obj == 0;
            }

            return false;
        }

        /// <summary>
        /// Gets the double value without throwing intermediate casting
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static double GetDoubleSafe(object value)
        {
            // Round trips through invariant text, so anything unparsable, including bool, yields 0
            // instead of throwing.
            if (value != null && double.TryParse(
                Convert.ToString(value, CultureInfo.InvariantCulture),
                NumberStyles.Float,
                CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Converts give string to the valid object based on the provided format.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="format"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static object GetValue(string value, TextBoxFormat format, CultureInfo culture)
        {
            switch (format)
            {
                case TextBoxFormat.Integer:
                        // The integer case parses with the current culture, not the culture
                        // argument.
                        if (int.TryParse(value, out int intResult))
                        {
                            return intResult;
                        }
                        throw new ArgumentException("Not a valid integer");
                case TextBoxFormat.Float:
                    if (decimal.TryParse(
                        value,
                        NumberStyles.AllowDecimalPoint |
                        NumberStyles.AllowLeadingSign |
                        NumberStyles.AllowLeadingWhite |
                        NumberStyles.AllowTrailingWhite,
                        culture,
                        out decimal floatResult))
                    {
                        return floatResult;
                    }
                    throw new ArgumentException("Not a valid float");
            }
            return value;
        }

        /// <summary>
        /// Gets the date from an unknown object
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static bool TryGetDate(object obj, out DateTime dateTime)
        {
            dateTime = DateTime.MinValue;

            if (obj == null)
            {
                return false;
            }

            if (obj is DateTime date)
            {
                dateTime = date;
            }
            else
            {
                string value = obj.ToString();

                //try to parse the value as a datetime
                if (DateTime.TryParse(value, out dateTime))
                {
                    return true;
                }

                //try as a long integer in the convention of yyyyMMdd as many reports return dates as numbers
                if (int.TryParse(value, out int dateValue))
                {
                    //parse date as 20140101
                    int d = dateValue % 100;
                    dateValue /= 100;
                    int m = dateValue % 100;
                    int y = dateValue / 100;

                    if (y < 1 || y > 9999 || m < 1 || m > 12 || d < 1 || d > DateTime.DaysInMonth(y, m))
                    {
                        return false;
                    }

                    dateTime = new DateTime(y, m, d);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
