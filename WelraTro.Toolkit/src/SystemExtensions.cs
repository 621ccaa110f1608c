using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
	public static class SystemExtensions
	{
		#region System.Enum
		/// <summary>
		/// Gets the name of a constant in an enumeration.
		/// </summary>
		/// <param name="value">The enum value.</param>
		/// <returns>A string containing the name of the enumerated constant.</returns>
		public static string GetName( this Enum value )
		{
			return Enum.GetName( value.GetType(), value );
		}
		#endregion

		#region System.Enum
		public static T SetFlag<T>( this Enum type, Enum flag )
		{
			return type.ToggleFlag<T>( flag, true );
		}

		public static T ClearFlag<T>( this Enum type, Enum flag )
		{
			return type.ToggleFlag<T>( flag, false );
		}

		public static T ToggleFlag<T>( this Enum type, Enum flag, bool set )
		{
			// T must itself be an enum; the result is boxed as int and unboxed to T, which works
			// only when T's underlying type is also int.
			if ( !typeof( T ).IsEnum )
			{
				throw new ArgumentException( "Type '" + typeof( T ).FullName + "' is not an enum." );
			}

			// The enum value is unboxed straight to int, so this only works for enums whose
			// underlying type is int; any other underlying type throws InvalidCastException.
			int numberValue = ( int )(object)type;
			int flagValue = ( int )(object)flag;

			if ( !set )
			{
				// Clearing keeps every bit of the value except those in the flag, e.g. 0b0111 with
				// flag 0b0010 gives 0b0101.
				return (T)(object)( numberValue & ( ~flagValue ) );
			}
			// Setting ORs the flag in, so setting a bit that is already set leaves the value
			// unchanged.
			return (T)(object)( numberValue | flagValue );
		}
		#endregion

		#region System.String
		/// <summary>
		/// String replacement using the specified
		/// <see cref="StringComparison"/> mechanism for finding the substring to replace.
		/// </summary>
		/// <param name="source">The source <see cref="string"/> from which
		/// to search and replaced substrings.</param>
		/// <param name="oldValue">The <see cref="string"/> value to be replaced.</param>
		/// <param name="newValue">The replacement <see cref="string"/>.</param>
		/// <param name="comparisonType">One of the <see cref="StringComparison"/>
		/// enumerated values that specifies the way in which a comparison should proceed.</param>
		/// <returns>A <see cref="string"/> with the replacement having been done.</returns>
		public static string Replace( this string source, string oldValue, string newValue, StringComparison comparisonType )
		{
			var sb = new System.Text.StringBuilder();
			int previousIndex = 0;
			// An empty oldValue is found at index 0 every time, so this loop never ends for an
			// empty search string.
			int index = source.IndexOf( oldValue, comparisonType );

			while ( index != -1 )
			{
				sb.Append( source.Substring( previousIndex, index - previousIndex ) );
				sb.Append( newValue );
				// Searching resumes after the whole match, so occurrences never overlap and a
				// replacement is never matched again.
				index += oldValue.Length;

				previousIndex = index;
				index = source.IndexOf( oldValue, index, comparisonType );
			}

			sb.Append( source.Substring( previousIndex ) );

			return sb.ToString();
		}

		public static bool EqualsInvariant( this string a, string b, bool ignoreCase )
		{
			return string.Equals( a, b, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture );
		}

		public static bool EqualsInvariant( this string a, string b )
		{
			return a.EqualsInvariant( b, true );
		}


		/// <summary>
		/// Performs an invariant culture version of EndsWith and defaults to case-insensitive comparison
		/// </summary>
		/// <param name="source"></param>
		/// <param name="endsWith"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static bool EndsWithInvariant( this string source, string endsWith, bool ignoreCase = true )
		{
			return source.EndsWith( endsWith, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture );
		}

		/// <summary>
		/// Performs an invariant culture version of StartsWith and defaults to case-insensitive comparison
		/// </summary>
		/// <param name="source"></param>
		/// <param name="startsWith"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static bool StartsWithInvariant( this string source, string startsWith, bool ignoreCase = true )
		{
			return source.StartsWith( startsWith, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture );
		}

		/// <devdoc>
		/// determines whether a specified string occurs in the source using a specified string comparison.
		/// when compares with StringComparison.Ordinal, the method is fast.
		/// </devdoc>
		/// <param name="source">source string</param>
		/// <param name="contains">a string to be found.</param>
		/// <param name="comparisonType">string comparison type.</param>
		/// <returns>true if the specified string is found in the source string, otherwise false.</returns>
		public static bool Contains( this string source, string contains, StringComparison comparisonType )
		{
			if ( contains == null )
				throw new ArgumentNullException( "contains" );

			// Equal strings, including two empty ones, count as found before IndexOf is used.
			if ( ( source == contains ) || ( source == "" && contains == "" ) )
				return true;

			return source.IndexOf( contains, comparisonType ) >= 0;
		}

		/// <summary>
		/// perform an invariant culture IndexOf comparison and defaults to case insensitive comparison
		/// </summary>
		/// <param name="source"></param>
		/// <param name="contains"></param>
		/// <param name="ignoreCase"></param>
		/// <returns></returns>
		public static bool ContainsInvariant( this string source, string contains, bool ignoreCase = true )
		{
			return source.Contains( contains, ignoreCase ? StringComparison.InvariantCultureIgnoreCase : StringComparison.InvariantCulture );
		}


		/// <summary>
		/// Generates a dictionary from a name value lists separated by a name separator
		/// and name value separator. Example:
		/// key=value; key2=value;
		/// </summary>
		/// <param name="input"></param>
		/// <param name="pairSeparator"></param>
		/// <param name="keyValueSeparator"></param>
		/// <returns></returns>
		public static Dictionary<string, string> ToDictionary( this string input, string pairSeparator = ";", string keyValueSeparator = "=" )
		{
			// A key that appears twice makes ToDictionary throw ArgumentException.
			return
				input.Split( new string[] { pairSeparator }, StringSplitOptions.RemoveEmptyEntries )
					 .Select( pair => pair.Split( new string[] { keyValueSeparator }, StringSplitOptions.RemoveEmptyEntries ) )
					 .ToDictionary( i => i[0], i =>
					 {
						 // allow for zero length values
						 if ( i.Length <= 1 )
							 return null;

						 return i[1];
					 } );
		}


		/// <summary>
		/// Trims the suffix from the end of the string as long as it is found
		/// </summary>
		/// <param name="input"></param>
		/// <param name="suffixToRemove"></param>
		/// <returns></returns>
		public static string TrimEnd( this string input, string suffixToRemove )
		{
			// The loop strips repeated suffixes, e.g. "a.txt.txt" with ".txt" gives "a"; an empty
			// suffix would loop forever because every string ends with it.
			while ( input != null && suffixToRemove != null && input.EndsWith( suffixToRemove ) )
				input = input.Substring( 0, input.Length - suffixToRemove.Length );

			return input;
		}

		public static string Format( this string input, IDictionary<string, object> arguments )
		{
			var sb = new System.Text.StringBuilder( input );
			// Keys are replaced one at a time, so a value that itself contains "{otherKey}" may be
			// replaced again by a later key.
			foreach ( var key in arguments.Keys )
				sb = sb.Replace( "{" + key + "}", ( arguments[key] ?? "" ).ToString() );

			return sb.ToString();
		}
		#endregion

		public static TypeConverter GetTypeConverter( this Type targetType )
		{
			return TypeDescriptor.GetConverter( targetType );
		}

		/// <summary>
		/// Extension method that retrieves assembly qualified type names
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		public static string GetAssemblyTypeName( this Type type )
		{
			return type.FullName + ", " + type.Assembly.GetName().Name;
		}

		/// <summary>
		/// Gets a FieldInfo optionally searching recursively through base classes.
		/// 
		/// </summary>
		/// <param name="type"></param>
		/// <param name="name"></param>
		/// <param name="bindingAttr"></param>
		/// <param name="recursive">Whether to perform a recursive search for the field up the type hierarchy</param>
		/// <returns></returns>
		public static FieldInfo GetField( this Type type, string name, BindingFlags bindingAttr, bool recursive )
		{
			FieldInfo fi;
			if ( recursive )
			{
				fi = type.GetField( name, bindingAttr );
				// The search stops at object; a type whose BaseType is null, such as an interface,
				// would recurse with a null type.
				if ( fi == null && type != typeof( object ) )
					fi = GetField( type.BaseType, name, bindingAttr, true );
			}
			else
				fi = type.GetField( name, bindingAttr );

			return fi;
		}

		/// <summary>
		/// Converts the object to a string using the specified format provider
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="provider"></param>
		/// <returns></returns>
		public static string ToString( this object obj, IFormatProvider provider )
		{
			if ( obj == null )
				return null;

			// IConvertible is tried first so that primitives and strings format with the provider;
			// IFormattable then covers types such as structs with custom formatting.
			if ( obj is IConvertible convertible )
				return convertible.ToString( provider );

			else if ( obj is IFormattable formattable )
				return formattable.ToString( null, provider );

			return obj.ToString();
		}

		/// <summary>
		/// Converts the object to a string using the invariant culture
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string ToStringInvariant( this object obj )
		{
			if ( obj == null )
				return null;

			return ToString( obj, System.Globalization.CultureInfo.InvariantCulture );
		}

		/// <summary>
		/// Generic version of TypeConverter.ConvertTo
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static T ConvertTo<T>( this object obj )
		{
			Type destType = typeof( T );
			TypeConverter converter = GetTypeConverter( destType );

			if ( !converter.CanConvertTo( destType ) )
				throw new ArgumentException( "Cannot convert object to type " + typeof( T ) + "." );

			return (T)converter.ConvertTo( obj, destType );
		}

		/// <summary>
		/// Determines whether the passed object is of its type's
		/// default value. Valid on both reference and value types.
		/// It provides a more general version of numeric zero checks
		/// and null checks on reference types.
		/// </summary>
		public static bool EqualsDefault<T>( this T obj )
		{
			return EqualityComparer<T>.Default.Equals( obj, default( T ) );
		}

		static readonly Version _emptyVersion = new Version();
		public static bool IsEmpty( this Version version )
		{
			// A Version built with no arguments is 0.0, so both null and 0.0 count as empty.
			return ( version == null || version == _emptyVersion );
		}

		public static DateTime GetBuildDateTime( this Version v, int? versionEpoch = null )
		{
			if ( versionEpoch != null )
			{
				// The leading "0" pads the build number so a four-digit build splits into three
				// pairs, e.g. build 1231 becomes "01231" and splits to "01", "23", "1"; only a
				// five-digit padded result gives three parts.
				string[] build = StringUtils.Split( "0" + v.Build.ToString(), 2 );
				// Revision is padded to four digits to give hour and minute, e.g. 905 becomes
				// "0905", giving 09:05.
				string[] rev = StringUtils.Split( v.Revision.ToString( "D4" ), 2 ); // pad out to make full year work

				// Any build or revision that does not yield exactly three and two parts returns
				// DateTime.MinValue instead of throwing.
				if ( build.Length == 3 && rev.Length == 2 )
					return new DateTime(
						versionEpoch.Value + int.Parse( build[0] ),
						int.Parse( build[1] ),
						int.Parse( build[2] ),
						int.Parse( rev[0] ),
						int.Parse( rev[1] ), 0 );
				else
					return DateTime.MinValue;
			}

			return AssemblyUtils.GetAssemblyBuildDate( v );
		}
		/// <summary>
		/// Returns a member object's underlying type for Field, Property, Method or Event objects.
		/// </summary>
		public static Type GetUnderlyingType( this MemberInfo member )
		{
			switch ( member.MemberType )
			{
				case MemberTypes.Event:
					return ( (EventInfo)member ).EventHandlerType;
				case MemberTypes.Field:
					return ( (FieldInfo)member ).FieldType;
				case MemberTypes.Method:
					return ( (MethodInfo)member ).ReturnType;
				case MemberTypes.Property:
					return ( (PropertyInfo)member ).PropertyType;
				default:
					throw new ArgumentException( "Input MemberInfo must be if type EventInfo, FieldInfo, MethodInfo, or PropertyInfo" );
			}
		}

		#region String Serializer Wrappers
		public static string SerializeToString( this XmlSerializer serializer, object o )
		{
			using ( var sw = new StringWriter() )
			{
				serializer.Serialize( sw, o );
				return sw.ToString();
			}
		}

		public static T DeserializeFromString<T>( this XmlSerializer serializer, string objectData )
		{
			return (T)serializer.DeserializeFromString( objectData );
		}

		public static object DeserializeFromString( this XmlSerializer serializer, string objectData )
		{
			using ( var sr = new StringReader( objectData ) )
			{
				return serializer.Deserialize( sr );
			}
		}
		#endregion

		#region Assembly Resource Access
		/// <summary>
		/// Gets a string resource out of the assembly
		/// Note: assumes the assembly was namespaces and
		/// only accepts the filename part (extension optional)
		/// E.g. GetResourceString("configErrorTemplate.htm")
		/// </summary>
		public static string GetResourceString( this Assembly assembly, string resourceName )
		{
			using ( var sr = new StreamReader( GetResourceStream( assembly, resourceName ) ) )
				return sr.ReadToEnd();
		}

		/// <summary>
		/// Gets a resource stream from the current assembly.
		/// </summary>
		public static Stream GetResourceStream( this Assembly assembly, string resourceName )
		{
			Stream st = assembly.GetManifestResourceStream( resourceName );
			if ( st != null )
			{
				return st;
			}

			// Without an exact match, the assembly name is tried as a namespace prefix and
			// shortened one dotted segment at a time, e.g. "A.B.C" then "A.B" then "A".
			string assemblyName = assembly.GetName().Name;
			do
			{
				st = assembly.GetManifestResourceStream( assemblyName + "." + resourceName );
				int lastPos = assemblyName.LastIndexOf( "." );
				// When no dot remains the name becomes empty, which ends the loop after the last
				// prefix was tried.
				assemblyName = assemblyName.Substring( 0, lastPos < 0 ? 0 : lastPos );
			} while ( st == null && assemblyName.Length > 0 );

			if ( st == null )
			{
				assembly.GetManifestResourceNames();
				throw new ArgumentException( "Resource not found: " + resourceName );
			}

			return st;
		}

		#endregion

		#region Dictionary Conversion
		public static System.Collections.Specialized.NameValueCollection ToNameValueCollection(this IEnumerable<KeyValuePair<string, string>> values)
		{
			var result = new System.Collections.Specialized.NameValueCollection();

			foreach (var kvpair in values)
			{
				// Indexer assignment means a repeated key keeps only the last value.
				result[kvpair.Key] = kvpair.Value;
			}

			return result;
		}
		#endregion
	}
}
