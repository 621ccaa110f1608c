using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Toolkit
{
	public abstract class NamedObject : INamedObject
	{
		/// <summary>
		/// Name that represents this instance's name, primarily for use in
		/// collections to quickly identify an item.
		/// </summary>
		[XmlAttribute]
		public string Name
		{
			get;
			set;
		}

		public NamedObject()
		{
		}

		#region Object handling
		public static string[] GetNames( IEnumerable<INamedObject> list )
		{
			return list.Select(item => item.Name).ToArray();
		}

		public static string GetUniqueName( string nameSeed, IEnumerable<INamedObject> list )
		{
			// An INamedIndexer list checks names through its own Contains instead of scanning
			// every item.
			var namedIndexer = list as INamedIndexer;

			if (namedIndexer != null)
				return GetUniqueName( nameSeed, name => namedIndexer.Contains(name) );

			return GetUniqueName( nameSeed, 
					 name => list.Any(item => item.Name == name ) );
		}

		/// <summary>
		/// Returns a unique name based on the names. Returns 'Name' if don't exists
		/// otherwise appends a number to the string for each item that already exists.
		/// </summary>
		/// <param name="nameSeed"></param>
		/// <param name="names"></param>
		/// <returns></returns>    
		public static string GetUniqueName( string nameSeed, IEnumerable<string> names )
		{
			return GetUniqueName( nameSeed, 
					name => names.Any( item => item == name ) );
		}

		public static string GetUniqueName( string nameSeed, Func<string, bool> contains )
		{
			return GetUniqueName( nameSeed, "{0} ({1})", contains );
		}

		public static string GetUniqueName( string nameSeed, string nameFormat, Func<string, bool> contains )
		{
			var index = 0;
			string name = nameSeed;
			// The seed is returned as is when free; otherwise numbers count up from 1, e.g.
			// "Item", then "Item (1)", "Item (2)".
			while ( contains( name ) )
				name = string.Format( nameFormat, nameSeed, ++index );

			return name;
		}
		#endregion
	}

	public static class NamedObjectExtensions
	{
		/// <summary>
		/// Returns the first item with the specified name, or the default value if none exists.
		/// List is expected to be constrained to objects that return a name.
		/// </summary>
		/// <typeparam name="T">Typed object in list - collection is more strongly tied to T.</typeparam>
		/// <param name="list"></param>
		/// <param name="name">Name to search for</param>
		/// <returns></returns>
		public static T GetItem<T>( this IEnumerable<T> list, string name ) where T : INamedObject
		{
			return list.FirstOrDefault( name );
		}

		public static string[] GetNames( this IEnumerable<INamedObject> list )
		{
			return NamedObject.GetNames( list );
		}

		public static T FirstOrDefault<T>( this IEnumerable<T> list, string name ) where T : INamedObject
  {
				return list.FirstOrDefault(  i => i.Name == name );
	   }

		public static bool Remove<T>( this IList<T> list, string name ) where T : INamedObject
		{
			var orgCount = list.Count;
			// Removing from the end keeps the lower indexes valid, so every item with the name is
			// removed, not just the first.
			for ( int x = list.Count - 1; x > -1; x-- ) // delete in reverse order
			{
				if ( list[x].Name == name )
					list.RemoveAt( x );
			}

			return list.Count != orgCount;
		}
	}

}
