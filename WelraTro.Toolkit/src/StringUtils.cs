using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using WelraTro.Toolkit.IO;
using WelraTro.Toolkit.Diagnostics;

namespace WelraTro.Toolkit
{
	public struct ObjectToStringOptions
	{
		public ObjectToStringFlags Flags;
		public bool IncludeType;
		public bool InsertNewline;

		/// <summary>
		/// Default dumps with the default flags, no type names, and a newline after each member.
		/// </summary>
		public static readonly ObjectToStringOptions Default = new ObjectToStringOptions( ObjectToStringFlags.Default, false, true );


		public ObjectToStringOptions( bool includeType ) : this( ObjectToStringFlags.Default, includeType, true ) { }
		public ObjectToStringOptions( bool includeType, bool insertNewline ) : this( ObjectToStringFlags.Default, includeType, insertNewline ) { }
		public ObjectToStringOptions( ObjectToStringFlags flags ) : this( flags, false, true ) { }
		public ObjectToStringOptions( ObjectToStringFlags flags, bool includeType, bool insertNewline )
		{
			Flags = flags;
			IncludeType = includeType;
			InsertNewline = insertNewline;
		}
	}


	public static class StringUtils
	{

		#region Compression Helpers

		/// <summary>
		/// Creates a URL safe Base64 GZipped encoded string.
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string GZipAndBase64String( string text )
		{
			// Unicode here means UTF-16, so decoding must use the same encoding; the Base64 output
			// uses the standard alphabet with '+' and '/'.
			return GZipAndBase64String( text, System.Text.Encoding.Unicode );
		}

		public static byte[] GZipString( string text, System.Text.Encoding encoding )
		{
			return StreamUtils.CompressGZip( encoding.GetBytes( text ) );
		}

		/// <summary>
		/// Creates a URL safe Base64 GZipped encoded string using the specified encoding.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static string GZipAndBase64String( string text, System.Text.Encoding encoding )
		{
			byte[] bOutput = GZipString( text, encoding );
			return Convert.ToBase64String( bOutput );
		}

		/// <summary>
		/// Un-GZips a Base64 URL safe encoded string
		/// </summary>
		/// <param name="text"></param>
		/// <returns></returns>
		public static string UnGZipBase64String( string text )
		{
			return UnGZipBase64String( text, System.Text.Encoding.Unicode );
		}

		public static string UnGZipString( byte[] sourceData, System.Text.Encoding encoding )
		{
			byte[] bOutput = StreamUtils.DecompressGZip( sourceData );
			return encoding.GetString( bOutput );
		}

		/// <summary>
		/// Un-GZips a Base64 URL safe encoded string
		/// </summary>
		/// <param name="text"></param>
		/// <param name="encoding"></param>
		/// <returns></returns>
		public static string UnGZipBase64String( string text, System.Text.Encoding encoding )
		{
			return UnGZipString( Convert.FromBase64String( text ), encoding );
		}
		#endregion

		#region Join/Split

		private static int IndentSize => System.Diagnostics.Trace.IndentSize;

		/// <summary>
		/// Joins non emptry values in a string list with the specified delimiter.
		/// </summary>
		/// <param name="separator"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static string JoinNonEmpty( string separator, params string[] values )
		{
			return String.Join( separator, values.Where( s => !String.IsNullOrEmpty( s ) ) );
		}

		/// <summary>
		/// Joins an array with a appended according to elements according to the
		/// specified prefixe and suffixes. Pretty much if joining <li></li> tags
		/// with an opening and closing tag.
		/// </summary>
		/// <param name="prefix">Start tag.</param>
		/// <param name="suffix">End tag.</param>
		/// <param name="delimiter"></param>
		/// <param name="values"></param>
		/// <returns></returns>
		public static string Join( string prefix, string suffix, string delimiter, string[] values )
		{
			return prefix + String.Join( suffix + delimiter + prefix, values ) + suffix;
		}

		/// <summary>
		/// This function takes a string and splits it into the same for each x bytes
		/// In other words Split("1234567", 2) = {"12", "34", "56", "7"}.
		/// </summary>
		/// <param name="str">String to split.</param>
		/// <param name="count">x bytes to split on.</param>
		/// <returns></returns>
		public static string[] Split( string str, int count )
		{
			if ( String.IsNullOrEmpty( str ) )
				return new string[0]; // Do not return null, just empty arrays.

			// count must be positive; zero divides by zero.
			int size = str.Length / count;
			// Only full chunks are counted here; a remainder shorter than count is appended after
			// the loop, e.g. length 7 by 2 gives 3 full chunks plus "7".
			var lst = new List<string>( size );
			for ( int i = 0; i < size; i++ )
				lst.Add( str.Substring( i * count, count ) );

			// Add any remainder
			if ( size * count < str.Length )
				lst.Add( str.Substring( size * count ) );

			return lst.ToArray();
		}

		public static string RemoveMultiple( string s, char ch )
		{
			string ch1 = new string( ch, 1 );
			string ch2 = new string( ch, 2 );

			// One Replace pass can leave doubles, e.g. four spaces become two, so it repeats until
			// none remain.
			while ( s.Contains( ch2 ) )
				s = s.Replace( ch2, ch1 );

			return s;
		}

		/// <summary>
		/// Performs a case-insensitive string replacement using the invariant culture.
		/// </summary>
		/// <param name="str">Source string.</param>
		/// <param name="oldValue">String to replace.</param>
		/// <param name="newValue">Replacement string.</param>
		/// <returns></returns>
		public static string Replace( string str, string oldValue, string newValue )
		{
			return StringUtils.Replace( str, oldValue, newValue, StringComparison.InvariantCultureIgnoreCase );
		}

		/// <summary>
		/// Replace based on .NET string comparison objects.
		/// If you prefer culture-agnostic, use
		/// String.Replace( old, new, StringComparison.Ordinal );
		/// </summary>
		/// <param name="str">Source string.</param>
		/// <param name="oldValue">String to replace in source.</param>
		/// <param name="newValue">Replacement string.</param>
		/// <param name="comparisonType">Comparison mechanism used. We suggest that for users you use CurrentCulture or CurrentCultureIgnoreCase.</param>
		/// <returns></returns>
		public static string Replace( string str, string oldValue, string newValue, StringComparison comparisonType )
		{
			// Null and empty input both return an empty string, never null.
			if ( String.IsNullOrEmpty( str ) )
				return String.Empty;

			System.Text.StringBuilder sb = new System.Text.StringBuilder( ( int )( str.Length * 1.2 ) );
			int previ = 0;
			int i = 0;

			// An empty oldValue would match at previ every time, so it replaces nothing.
			while ( oldValue.Length > 0 && ( i = str.IndexOf( oldValue, previ, comparisonType ) ) > -1 )
			{
				sb.Append( str.Substring( previ, i - previ ) ).Append( newValue );
				previ = i + oldValue.Length;
			}

			// Append the rest:
			if ( previ < str.Length )
				sb.Append( str.Substring( previ ) );

			return sb.ToString();
		}


		/// This function attempts to normalize white space within a string so that rows don't appear with line
		/// breaks within the the actual treeview.
		/// 
		public static string NormalizeWhiteSpace( string s )
		{
			// Newlines, carriage returns and tabs turn into spaces before runs of spaces are
			// collapsed to one.
			s = s.Replace( '\n', ' ' ).Replace( '\r', ' ' ).Replace( '\t', ' ' ).Trim();
			return RemoveMultiple( s, ' ' );
		}

		public static string NormalizeWhiteSpace( object o )
		{
			return NormalizeWhiteSpace( o.ToString() );
		}

		/// <summary>
		/// Reverses order of a string.
		/// </summary>
		/// <param name="str">String to reverse.</param>
		/// <returns></returns>
		public static string Reverse( string str )
		{
			char[] data = str.ToCharArray();
			Array.Reverse( data );
			return new string( data );
		}

		public static string Repeat( string str, int count )
		{
			if ( str == null )
				return null;

			System.Text.StringBuilder sb = new System.Text.StringBuilder( str.Length * count );
			for ( var i = 0; i < count; i++ )
				sb.Append( str );

			return sb.ToString();
		}

		/// <summary>
		/// Email address format check: the domain is normalized and the address
		/// is matched against a simple pattern. This approach should <em>not</em> be used in
		/// authentication procedures. It's only a validation helper.
		/// </summary>
		/// <param name="email">Emaill address string.</param>
		/// <returns></returns>
		public static bool IsValidEmail( string email )
		{
			if ( String.IsNullOrWhiteSpace( email ) )
				return false;

			try
			{
				// Normalize the domain
				email = Regex.Replace( email, @"(@)(.+)$", DomainMapper,
									   RegexOptions.None, TimeSpan.FromMilliseconds( 200 ) );

				// Examines the domain part of the email and normalizes it.
				string DomainMapper( Match match )
				{
					// Use IdnMapping class to convert Unicode domain names.
					var idn = new IdnMapping();

					// Pull out and process domain name (throws ArgumentException on invalid)
					string domainName = idn.GetAscii( match.Groups[2].Value );

					return match.Groups[1].Value + domainName;
				}
			}
			catch ( RegexMatchTimeoutException )
			{
				return false;
			}
			catch ( ArgumentException )
			{
				return false;
			}

			try
			{
				// The pattern checks only one '@', no whitespace and a dot in the domain part; it
				// does not prove the address exists.
				return Regex.IsMatch( email,
					@"^[^@\s]+@[^@\s]+\.[^@\s]+$",
					RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds( 250 ) );
			}
			catch ( RegexMatchTimeoutException )
			{
				return false;
			}
		}

		/// <summary>
		/// Returns a StopWatch timer string for output
		/// with display optimizations.
		/// Returns one of the following formats:
		/// ####ms
		/// #:##s
		/// </summary>
		/// <param name="stopWatch"></param>
		/// <returns></returns>
		public static string ToString( System.Diagnostics.Stopwatch stopWatch )
		{
			if ( stopWatch == null )
				throw new ArgumentNullException( "stopWatch" );

			return Formatting.ToFormattedString( stopWatch.Elapsed );
		}

		/// <summary>
		/// Returns a StopWatch timer string for output
		/// with display optimizations.
		/// Returns one of the following formats:
		/// ####ms
		/// #:##s
		/// </summary>
		/// <param name="timeSpan"></param>
		/// <returns></returns>
		public static string ToString( TimeSpan timeSpan )
		{
			return Formatting.ToFormattedString( timeSpan );
		}


		#endregion

		#region Formatting

		/// <summary>
		/// Formats a string for {entity.property:format} syntax using named formatting
		/// with extended syntax that allows for child property parsing.
		/// 
		/// Format:
		/// Template text {entity1.Property1}, text
		/// 
		/// Examples:
		/// string result = StringUtils.Format("Hello {entry.Name} we are on {entry.Company.Name}",
		///                                       new {Name = "Saturn",
		///                                       Company = new {Name="Example"}} );
		///                             
		/// string result = StringUtils.Format("Hello {entry.Name} we are on {entry.Company.Name}",
		///                                       new {Name = "Saturn", Company = "Example"} );
		/// </summary>
		/// <remarks>
		/// uses regular expressions to parse for performance
		/// </remarks>
		/// <param name="Template">Template text containing values to replace with embedded {0} values that are replaced</param>
		/// <param name="Source">Source object to read the values from</param>
		/// <returns></returns>
		public static string Format( string Template, object Source )
		{
			// *** \w = match any word character, 1 to unlimited in length
			// *** \w[\w\.]+\w = match any word character and unlimited \w or \. as long as it ends in a \w
			Regex re = new Regex( @"\{(?<id>\w+(\.\w+)*)(?<param>:[^}]+)?\}" );
			// This result is not used; the loop below runs the match again.
			re.Matches( Template );

			var sb = new System.Text.StringBuilder();
			int lastiPos = 0;
			foreach ( Match match in re.Matches( Template ) )
			{
				if ( lastiPos < match.Index )
					sb.Append( Template.Substring( lastiPos, match.Index - lastiPos ) );

				var tGroup = match.Groups["id"];
				var fGroup = match.Groups["param"];

				// *** This is the parameter - length strings {0,-10} or formatting {0:d}
				string sFormat = "{0" + fGroup.ToString() + "}";

				// *** Indirect support so the named value can contain embedded sub object values {entry.Company.Name}
				object lvValue = TypeUtils.ExtractPropertyValue( Source, tGroup.ToString() );

				sb.AppendFormat( sFormat, lvValue );

				lastiPos = match.Index + match.Length;
			}
			if ( lastiPos < Template.Length )
				sb.Append( Template.Substring( lastiPos ) );

			return sb.ToString();
		}

		/// <summary>
		/// Performs basic formatting of a string that stripps out excess
		/// spaces and puts things on new lines. We don't parse the
		/// SQL, but merely look for some key words and insert
		/// linebreaks to group the SQL visually better. This method is poor man's SQL
		/// formatting - it's fine for debug statements but not for anything real.
		/// </summary>
		/// <remarks>
		/// This is not perfect due to the generic nature and
		/// does not work in all situations.
		/// </remarks>
		/// <param name="sql">SQL source.</param>
		/// <returns></returns>
		public static string SqlFormat( string sql )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( ( int )Math.Ceiling( sql.Length * 1.1 ) );

			int chP = 0;

			foreach ( char ch in sql )
			{
				switch ( ch )
				{
					case '\r':
						continue;
					// Newlines become spaces so that keywords at line starts still have the
					// surrounding spaces the regex needs.
					case '\n':
						sb.Append( ' ' );
						continue;
					case '(':
						chP++;
						break;
					case ')':
						chP--;
						if ( chP == 0 )
						{
							sb.Append( ch ).AppendLine().Append( ' ' );
							continue;
						}
						break;
					case ';':
						sb.Append( ch ).AppendLine().Append( ' ' );
						continue;
					case ',':
						if ( chP == 0 )
						{
							sb.Append( ch ).AppendLine();
							continue;
						}
						break;
				}
				sb.Append( ch );
			}

			// Keywords are matched only when surrounded by spaces, so a keyword at the very start
			// of the text is not moved.
			sql = Regex.Replace( sb.ToString(), @" (SELECT|DELETE|INSERT|UPDATE|FROM|WHERE|ON|OVER|GROUP BY|ORDER BY|BEGIN|END) ", "\n$1\n ", RegexOptions.IgnoreCase );
			sql = Regex.Replace( sql, @" (LEFT OUTER JOIN|RIGHT OUTER JOIN|INNER JOIN|JOIN|WHEN|AND|OR) ", "\n$1 ", RegexOptions.IgnoreCase );
			return sql;
		}


		/// <summary>
		/// Formats an RQL string that is useful for funky custom rql syntax. Not parsed but looks for some specific
		/// keywords for formatting.
		/// 
		/// Currently looks for:
		///   ; )
		/// Puts a line feed after.
		/// 
		/// CONDITION and GROUP start a new line
		/// </summary>
		/// <param name="rql"></param>
		/// <returns></returns>
		public static string RqlFormat( string rql )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( ( int )Math.Ceiling( rql.Length * 1.1 ) );

			int chP = 0;

			foreach ( char ch in rql )
			{
				switch ( ch )
				{
					// Whitespace - this is tricky as some RQL adds extra carriage returns
					case '\r':
						continue;
					case '\n':
						// Put a space so that CRLF and carriage return don't get separated by Regex.Replace
						sb.Append( ' ' );
						continue;
					case '(':
						chP++;
						break;
					case ')':
						chP--;
						if ( chP == 0 )
						{
							sb.Append( ch ).AppendLine().Append( ' ' );
							continue;
						}
						break;
					case ';':
						sb.Append( ch ).AppendLine().Append( ' ' );
						continue;
				}
				sb.Append( ch );
			}

			rql = Regex.Replace( sb.ToString(), @" (CONDITION|GROUP) ", "\n$1 ", RegexOptions.IgnoreCase );

			return rql;
		}

		/// <summary>
		/// Returns a fixed length string from an object padded out to the
		/// specified length.
		/// </summary>
		/// <param name="obj">Any object - ToString'd.</param>
		/// <param name="length">The length of the string.</param>
		/// <returns></returns>
		public static string FixedLength( this object obj, int length )
		{
			string blank = new string( ' ', length );
			if ( obj != null )
				return ( obj?.ToString() + blank ).Substring( 0, length );

			return blank;
		}

		/// <summary>
		/// Hides part of a secret string such as a password with *s while leaving enough of the string to
		/// identity the value, but leaving enough room for the secret to stay secret. For example, lengths <= 12 offer
		/// not a lot of secrecy to start with and we want to show most of the string while still having it be somewhat
		/// obscured.
		/// 
		/// This routine displays the first <paramref name="first"/> and the last <paramref name="last"/> characters of the string
		/// and replaces the remainder with stars up to <paramref name="totalLength"/> characters.
		/// Example: Hel**************rld
		/// </summary>
		/// <param name="secret"></param>
		/// <param name="first">First x characters to display</param>
		/// <param name="last">Last x characters to display</param>
		/// <param name="totalLength">Total length of final string</param>
		/// <returns></returns>
		public static string HideSecret( string secret, int first = 3, int last = 3, int totalLength = 20 )
		{
			// At least one star must fit between the shown parts, e.g. first 3 and last 3 need
			// totalLength of 7 or more.
			if ( totalLength < first + last + 1 )
				throw new ArgumentException( "The provided arguments does not combine into an obfuscated string." );

			if ( string.IsNullOrEmpty( secret ) )
				return new string( '*', totalLength );

			// Secret is Shorter than combo of first and last - split the string roughly
			if ( first + last >= secret.Length )
			{
				double high = secret.Length / 2.0;
				first = ( int )Math.Ceiling( high ) - 1;
				last = ( int )Math.Max( Math.Floor( high ) - 1, 0 );
			}

			return secret.Substring( 0, first ) +
				   new string( '*', totalLength - first - last ) +
				   ( last > 0 ?
						secret.Substring( secret.Length - last )
						:
						string.Empty
				   );
		}


		/// <summary>
		/// Formats a text segment string from the start portion of the string
		/// and cuts of with an elipsis '...'
		/// </summary>
		/// <param name="txt"></param>
		/// <param name="maxLength"></param>
		/// <param name="ellipsis"></param>
		/// <returns></returns>
		public static string Ellipsify( string txt, int maxLength, string ellipsis = "..." )
		{
			if ( txt != null && txt.Length > maxLength )
				return txt.Substring( 0, maxLength - ellipsis.Length ) + ellipsis;

			return txt;
		}

		/// <summary>
		/// Formats a text segment string from the middle with an elipsis bisecting.
		/// So you get data from the start and end with ... inbetween.
		/// </summary>
		/// <param name="txt"></param>
		/// <param name="maxLength"></param>
		/// <param name="ellipsis"></param>
		/// <returns></returns>
		public static string MidEllipsify( string txt, int maxLength, string ellipsis = "..." )
		{
			if ( txt == null || maxLength < 5 )
				return null;

			if ( txt.Length > maxLength )
			{
				// Space left after the ellipsis is split in two, e.g. maxLength 10 gives 3.5, so 4
				// chars from the start and 3 from the end.
				double count = ( maxLength - ellipsis.Length ) / 2.0;

				string segment1 = txt.Substring( 0, ( int )Math.Ceiling( count ) );
				string segment2 = txt.Substring( txt.Length - ( int )Math.Floor( count ), ( int )Math.Floor( count ) );

				return segment1 + ellipsis + segment2;
			}

			return txt;
		}

		/// <summary>
		/// Formats a text segment string from the middle with an elipsis bisecting.
		/// This variation keeps entire rows (terminated by Carriage Returns) intact 
		/// where possible. So you get data from the start and end with ... inbetween.
		/// </summary>
		/// <param name="txt"></param>
		/// <param name="maxLength"></param>
		/// <param name="ellipsis"></param>
		/// <returns></returns>
		public static string MidEllipsifyKeepRowsIntact( string txt, int maxLength, string ellipsis = "..." )
		{
			if ( string.IsNullOrEmpty( txt ) || txt.Length <= maxLength )
				return txt;

			// Add a little more space for the cr/lf pair
			double count = ( maxLength - ellipsis.Length - 2 ) / 2.0;

			int start = ( int )Math.Ceiling( count );
			int end = ( int )Math.Floor( count );

			// Move start backwards to the next cr/lf
			char ch;
			while ( ( ch = txt[--start] ) != '\n' && start > 0 ) ;
			if ( start <= 0 )
				start = ( int )Math.Ceiling( count );  // Didn't find a cr/lf, revert back

			// Move end to just after the next cr/lf from end position
			int end2 = txt.IndexOf( '\n', txt.Length - end ) + 1;

			// If no '\n' follows, or it is the last character, the tail is cut at the plain
			// character count.
			if ( end2 <= 0 || end2 >= txt.Length )
				end2 = txt.Length - end;  // Didn't find a cr/lf, revert back

			return txt.Substring( 0, start ) + Environment.NewLine +
					ellipsis + Environment.NewLine +
					txt.Substring( end2 );
		}
		#endregion

		#region Resource Handling

		#endregion

		#region Object Conversion

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string ObjectToString( object obj )
		{
			return ObjectToString( obj, ObjectToStringOptions.Default, 0 );
		}

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="singleLine"></param>
		/// <returns></returns>
		public static string ObjectToString( object obj, bool singleLine )
		{
			var opt = ObjectToStringOptions.Default;
			opt.InsertNewline = !singleLine;
			return ObjectToString( obj, opt );
		}

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		public static string ObjectToString( object obj, ObjectToStringOptions options )
		{
			return ObjectToString( obj, options, 0 );
		}

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="obj"></param>
		/// <param name="options"></param>
		/// <param name="indentLevel"></param>
		/// <returns></returns>
		public static string ObjectToString( object obj, ObjectToStringOptions options, int indentLevel )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder( 127 );
			ObjectToString( sb, obj, options, indentLevel );

			return sb.ToString();
		}


		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="buf"></param>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static System.Text.StringBuilder ObjectToString( System.Text.StringBuilder buf, object obj )
		{
			return ObjectToString( buf, obj, ObjectToStringOptions.Default, 0 );
		}

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="buf"></param>
		/// <param name="obj"></param>
		/// <param name="options"></param>
		/// <returns></returns>
		public static System.Text.StringBuilder ObjectToString( System.Text.StringBuilder buf, object obj, ObjectToStringOptions options )
		{
			return ObjectToString( buf, obj, options, 0 );
		}

		/// <summary>
		/// Returns an object dump in a simple string.
		/// For example:
		/// Field1 = null
		/// Field2 = d1a443b9
		/// Property1 = Hello World
		/// </summary>
		/// <param name="buf"></param>
		/// <param name="obj"></param>
		/// <param name="options"></param>
		/// <param name="indentLevel"></param>
		/// <returns></returns>
		public static System.Text.StringBuilder ObjectToString( System.Text.StringBuilder buf, object obj, ObjectToStringOptions options, int indentLevel )
		{
			// The indent width comes from Trace.IndentSize, so changing that setting also changes
			// the dump layout.
			string indent = new string( ' ', indentLevel * IndentSize );

			if ( obj == null )
			{
				buf.Append( indent ).AppendLine( "null" );
				return buf;
			}

			Type type = obj.GetType();

			// Primitive and string handling
			if ( type.IsPrimitive || type == typeof( string ) )
				buf.Append( obj.ToString() );
			else
			{
				// The option flags are cast straight to BindingFlags, so they must share
				// BindingFlags values; GetField and GetProperty decide which member kinds are
				// dumped.
				BindingFlags binding = BindingFlags.Instance | ( BindingFlags )options.Flags;

				if ( ( binding & BindingFlags.GetField ) == BindingFlags.GetField )
				{
					foreach ( FieldInfo fi in type.GetFields( binding ) )
					{
						buf.Append( indent );
						if ( options.IncludeType )
							buf.Append( fi.FieldType.ToString() ).Append( ' ' );

						buf.AppendFormat( "{0}={1}", fi.Name, fi.GetValue( obj ) );

						buf.Append( options.InsertNewline ? Environment.NewLine : " " );
					}
				}
				if ( ( binding & BindingFlags.GetProperty ) == BindingFlags.GetProperty )
				{
					foreach ( PropertyInfo pi in type.GetProperties( binding ) )
					{
						// An indexer has no value without its index arguments.
						if ( pi.GetIndexParameters().Length > 0 )
							continue;
						buf.Append( indent );
						if ( options.IncludeType )
							buf.Append( pi.PropertyType.ToString() ).Append( ' ' );

						buf.AppendFormat( "{0}={1}", pi.Name, pi.GetValue( obj, null ) );

						buf.Append( options.InsertNewline ? Environment.NewLine : " " );
					}
				}
			}
			return buf;
		}

		#endregion

		#region String Parsers and Stripping Functions

		/// <summary>
		/// Brackets can mess up when the profiler tries to parse the DLL it freaks
		/// out and kills the process
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string RemoveBrackets( string s )
		{
			if ( String.IsNullOrEmpty( s ) )
				return s;

			if ( s[0] == '[' )
				s = s.Substring( 1 );

			if ( s[s.Length - 1] == ']' )
				s = s.Substring( 0, s.Length - 1 );

			return s.Trim();
		}

		/// <summary>
		/// Removes an enclosing character from a string with an optional edge trim.
		/// This works for any wrapper characters at the start and end of string like () [] '' ""
		/// </summary>
		/// <param name="s"></param>
		/// <param name="prefix"></param>
		/// <param name="suffix"></param>
		/// <returns></returns>
		public static string RemoveEnclosingCharacters( string s, string prefix, string suffix )
		{
			if ( s.Length < ( prefix.Length + suffix.Length ) || !s.StartsWith( prefix ) || !s.EndsWith( suffix ) )
				return s;

			// Substring from prefix position length and strip off suffix length from the length calc.
			return s.Substring( prefix.Length, s.Length - prefix.Length - suffix.Length );
		}

		public static void RemoveBrackets( string[] sarr )
		{
			for ( int i = 0; i < sarr.GetLength( 0 ); i++ )
				sarr[i] = RemoveBrackets( sarr[i] );
		}

		/// <summary>
		/// Splits a period or dot list.
		/// s1.s2.s3.s4
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string[] SplitDotList( string s )
		{
			return SplitList( s, '.' );
		}

		/// <summary>
		/// Splits a comma separated list.
		/// s1,s2,s3,s4
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string[] SplitCommaList( string s )
		{
			return SplitList( s, ',' );
		}

		/// <summary>
		/// Splits a list based on a separator.
		/// </summary>
		/// <param name="s"></param>
		/// <param name="sep"></param>
		/// <returns></returns>
		public static string[] SplitList( string s, char sep )
		{
			if ( String.IsNullOrEmpty( s ) )
				return new string[0];

			string[] ret = s.Split( sep );
			RemoveBrackets( ret );
			return ret;
		}

		/// <summary>
		/// Joins a period separated list of items.
		/// </summary>
		/// <param name="s1"></param>
		/// <param name="s2"></param>
		/// <param name="s3"></param>
		/// <returns></returns>
		public static string JoinDotList( string s1, string s2, string s3 )
		{
			if ( !String.IsNullOrEmpty( s1 ) )
				return StringUtils.WithBrackets( s1 ) + "." + StringUtils.WithBrackets( s2 ) + "." + StringUtils.WithBrackets( s3 );
			else if ( !String.IsNullOrEmpty( s2 ) )
				return StringUtils.WithBrackets( s2 ) + "." + StringUtils.WithBrackets( s3 );
			else
				return StringUtils.WithBrackets( s3 );
		}

		/// <summary>
		/// Brackets can mess up when the profiler tries to parse the DLL it freaks
		/// out and kills the process
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string WithBrackets( string s )
		{
			// An empty string gets both brackets and gives "[]".
			if ( s.Length == 0 || s[0] != '[' )
				s = "[" + s;

			if ( s[s.Length - 1] != ']' )
				s += "]";

			return s;
		}

		#endregion

		#region Array and Collection ToString Wrappers

		/// <summary>
		/// A String join function that works on an array. Creates delimited
		/// list of items.
		/// </summary>
		/// <param name="array">Any String or object array.</param>
		/// <param name="separator">Separator characters to be embedded.</param>
		/// <param name="index">Starting index.</param>
		/// <param name="count">Number of items to join.</param>
		/// <returns></returns>
		public static string ToString( Array array, string separator, int index, int count )
		{
			if ( array == null )
				throw new ArgumentNullException( "array" );
			if ( separator == null )
				throw new ArgumentNullException( "separator" );
			// A negative index throws ArgumentNullException even though the argument is not null.
			if ( index < 0 )
				throw new ArgumentNullException( "index" );
			if ( array.Length == 0 || count < 1 )
				return String.Empty;

			var buf = new System.Text.StringBuilder( count * 7 );

			// count is capped at the array end, so asking for more items than remain just stops
			// early.
			for ( int i = index; i < Math.Min( array.Length, index + count ); i++ )
			{
				object o = array.GetValue( i );
				buf.Append( separator ).Append( TypeUtils.ToString( o ) );
			}

			// *** Strip off first separator
			if ( buf.Length > 0 )
				buf.Remove( 0, separator.Length );

			return buf.ToString();
		}

		public static string ToString( Array array, char separator, int index, int length )
		{
			return ToString( array, separator.ToString(), index, length );
		}

		public static string ToString( Array array, string separator, int index )
		{
			return ToString( array, separator, index, array.Length - index );
		}

		public static string ToString( Array array, string separator )
		{
			return ToString( array, separator, 0, array.Length );
		}

		public static string ToString( Array array, char separator )
		{
			return ToString( array, separator.ToString() );
		}

		public static string ToString( ICollection collection, char separator )
		{
			return ToString( collection, separator.ToString() );
		}

		public static string ToString( ICollection collection, string separator )
		{
			if ( collection == null )
				throw new ArgumentNullException( "collection" );
			if ( separator == null )
				throw new ArgumentNullException( "separator" );

			var sb = new System.Text.StringBuilder( collection.Count * 7 );
			foreach ( object item in collection )
				sb.Append( separator ).Append( item );

			// *** Strip off first separator
			if ( sb.Length > 0 )
				sb.Remove( 0, separator.Length );

			return sb.ToString();
		}

		public static string ToString<T>( IEnumerable<T> collection, char separator, System.Converter<T, string> converter )
		{
			return ToString<T>( collection, separator.ToString(), converter );
		}

		public static string ToString<T>( IEnumerable<T> collection, string separator, System.Converter<T, string> converter )
		{
			return ToString( new System.Text.StringBuilder( 64 ), collection, separator, converter );

		}


		public static string ToString<T>( ICollection<T> collection, char separator, System.Converter<T, string> converter )
		{
			return ToString<T>( collection, separator.ToString(), converter );
		}

		public static string ToString<T>( ICollection<T> collection, string separator, System.Converter<T, string> converter )
		{
			// The early return keeps an empty collection from asking for a zero-capacity builder.
			if ( collection.Count == 0 )
				return string.Empty;

			return ToString( new System.Text.StringBuilder( collection.Count * 7 ), collection, separator, converter );
		}

		private static string ToString<T>( System.Text.StringBuilder buf, IEnumerable<T> collection, string separator, System.Converter<T, string> converter )
		{
			if ( collection == null )
				throw new ArgumentNullException( "collection" );
			if ( separator == null )
				throw new ArgumentNullException( "separator" );
			if ( converter == null )
				throw new ArgumentNullException( "converter" );

			foreach ( var item in collection )
				buf.Append( separator ).Append( converter.Invoke( item ) );

			// *** Strip off first separator
			if ( buf.Length > 0 )
				buf.Remove( 0, separator.Length );

			return buf.ToString();
		}




		#endregion
	}
}
