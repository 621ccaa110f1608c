/*
 * Builds the entries for language and enum pickers. The language list starts with a default entry
 * whose value is empty, then en-US, then each application subfolder that is named like a culture,
 * resolves to a known culture and holds the framework's satellite resource assembly. Enum members
 * are paired with labels looked up under TypeName_MemberName.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using WelraTro.Toolkit;

namespace WelraTro.Framework
{
	public static class ResourceUtils
	{
		public static IEnumerable<NameValueItem> GetAvailableLanguages()
		{
			List<NameValueItem> list = new List<NameValueItem> { new NameValueItem("(Windows Default)", string.Empty) };
			list.AddRange(GetLanguages());

			return list.ToArray();
		}

		public static IEnumerable<NameValueItem> GetLanguages()
		{
			// Shows the culture's own-language name and stores its tag, such as "de-DE", as the
			// value.
			return GetAvailableCultures(CultureInfo.GetCultureInfo("en-US")).Select(i => new NameValueItem(i.NativeName, i.Name));
		}

		public static NameValueItem<T>[] LocalizeEnum<T>()
		{
			Type type = typeof(T);

			if (!type.IsEnum)
				throw new ArgumentException("Type " + type.Name + " is not an enum.");

			string[] names  = Enum.GetNames(type);
			Array    values = Enum.GetValues(type);

			NameValueItem<T>[] items = new NameValueItem<T>[names.Length];
			string             typeName = type.Name;

			for (int i = 0; i < names.Length; i++)
			{
				// Find the name <TypeName>_<EnumName>
				string sourceName = typeName + '_' + names[i];
				// For enum Color, member Red, the key is "Color_Red".
				string name       = Resources.ResourceManager.GetString(sourceName);

				// If this name is not localized, use the source name
				if (string.IsNullOrEmpty(name))
					name = names[i];

				// Enum.GetNames and Enum.GetValues share one order, so index i pairs each name
				// with its value.
				items[i] = new NameValueItem<T>(name, (T) values.GetValue(i));
			}

			return items;
		}

		private static IEnumerable<CultureInfo> GetAvailableCultures(CultureInfo neutralCulture)
		{
			Regex regex      = new Regex("^[A-Za-z]{1,8}(-[A-Za-z0-9]{1,8})*$");
			string startupDir = AppDomain.CurrentDomain.BaseDirectory;
			yield return neutralCulture;

			foreach (string cultureDir in Directory.GetDirectories(startupDir))
			{
				DirectoryInfo dir = new DirectoryInfo(cultureDir);
				if (regex.Match(dir.Name).Success)
				{
					CultureInfo culture;
					try
					{
						// Unknown names throw CultureNotFoundException, an ArgumentException, so
						// those folders are skipped.
						culture = CultureInfo.GetCultureInfo(dir.Name);
					}
					catch (ArgumentException)
					{
						continue;
					}

					if (File.Exists(Path.Combine(cultureDir, "WelraTro.Framework.Resources.resources.dll")))
						yield return culture;
				}
			}
		}
	}
}
