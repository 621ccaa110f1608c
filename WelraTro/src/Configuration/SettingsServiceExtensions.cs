/*
 * Typed layer over ISettingsService that stores values as strings, converted with type converters
 * or XML serialization. Getters turn SettingScope values into scope names, or use the service's
 * own scopes when none are given. They then fetch the raw string, convert it and fall back to a
 * default when it is null. Setters read the existing setting first, refuse to overwrite system
 * settings, and then update or create it with the value's string form and its type name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WelraTro.Configuration
{
	public static class SettingsServiceExtensions
	{
		public static T GetValue<T>(this ISettingsService service, string key, params SettingScope[] scopes)
		{
			return GetValue<T>(service, key, default(T), scopes);
		}

		public static T GetValue<T>(this ISettingsService service, string key, T defaultValue, params SettingScope[] scopes)
		{
			// A null or empty scope list means every scope the service reports. For example,
			// GetValue<int>(s, "Retries") with no scopes passes GetScopes() through.
			var scopesText = scopes != null && scopes.Length > 0
				? scopes.Select(GetScopeName).ToArray()
				: service.GetScopes();

			var value = service.GetValueByKey(key, scopesText);
			if (value != null)
			{
				// Only a null string falls back to the default; an empty or malformed string still
				// goes to the converter, which can throw.
				return (T)ConvertValueFromString(value, typeof(T));
			}

			return defaultValue;
		}

		public static T GetValueWithoutCaching<T>(this ISettingsService service, string key, T defaultValue, params SettingScope[] scopes)
	    {
		    var scopesText = scopes != null && scopes.Length > 0
			    ? scopes.Select(GetScopeName).ToArray()
			    : service.GetScopes();

		    var value = service.GetValueByKeyWithoutCaching(key, scopesText);
		    if (value != null)
		    {
			    return (T) ConvertValueFromString(value, typeof(T));
		    }

		    return defaultValue;
		}

		public static T GetValue<T>(this ISettingsService service, string key, T defaultValue, string[] scopes)
		{
			var scopesText = scopes != null && scopes.Length > 0 ? scopes : service.GetScopes();

			var value = service.GetValueByKey(key, scopesText);
			if (value != null)
			{
				return (T)ConvertValueFromString(value, typeof(T));
			}

			return defaultValue;
		}

		public static T GetUserValue<T>(this ISettingsService service, Guid userId, string key, params SettingScope[] scopes)
		{
			return GetUserValue<T>(service, userId, key, default(T), scopes);
		}

		public static T GetUserValue<T>(this ISettingsService service, Guid userId, string key, T defaultValue, params SettingScope[] scopes)
		{
			var scopesText = scopes != null && scopes.Length > 0
				? scopes.Select(GetScopeName).ToArray()
				: service.GetScopes();
			var value = service.GetUserValueByKey(key, userId, scopesText);
			if (value != null)
			{
				return (T)ConvertValueFromString(value, typeof(T));
			}

			return defaultValue;
		}

		public static System.Collections.Generic.IEnumerable<T> GetAllOfType<T>(this ISettingsService service, SettingScope scope)
		{
			return GetAllOfType<T>(service, Guid.Empty, scope);
		}

		public static System.Collections.Generic.IEnumerable<T> GetAllOfType<T>(this ISettingsService service, Guid userId, SettingScope scope)
		{
			return service.GetAllValuesOfType(userId, typeof(T), GetScopeName(scope))
				.Select(i => (T)ConvertValueFromString(i, typeof(T)));
		}

		public static System.Collections.Generic.Dictionary<Guid, T> GetAllByUsers<T>(this ISettingsService service, System.Collections.Generic.IEnumerable<Guid> userIds, string key, SettingScope scope)
		{
			// ToDictionary converts every value at once, unlike GetAllOfType.
			return service.GetAllByUsers(userIds, key, GetScopeName(scope)).ToDictionary(i => i.Key, i => (T)ConvertValueFromString(i.Value, typeof(T)));
		}

		public static string GetCultureName(this ISettingsService service, Guid userId)
		{
			// NOTE: When UserCultureName is not set a well, it defaults to the current UI culture.
			return service.GetUserValue(userId, "UserCultureName", CultureInfo.CurrentUICulture.Name, SettingScope.Master);
		}

		public static void Set<T>(this ISettingsService service, T value, SettingScope scope)
		{
			// Uses the type's full name as the key, which is the key the registration sources read
			// typed settings from.
			Set(service, typeof(T).FullName, value, scope);
		}

		public static void Set<T>(this ISettingsService service, string key, T value, SettingScope scope)
		{
			// NOTE: we don't keep a language/culture in the key because it can lead to weird issues in languages that differ from
			// the language that settings were originally written in. This way we can reliably support all languages with defaults
			// and customizations.

			var scopeText = GetScopeName(scope);
			// Looks up the setting in just this scope to decide between Update and Create.
			var setting = service.GetSettingByKey(key, scopeText);
			if (setting != null)
			{
				// System settings cannot be changed through this path and raise
				// NotSupportedException.
				if (setting.IsSystemSetting)
				{
					throw new NotSupportedException("Cannot programmatically update system setting " + key + ".");
				}

				setting.Value = ConvertValueToString(value);
				// Records typeof(T).ToString(), the declared type, even when value's runtime type
				// is a subclass.
				setting.Type = typeof(T).ToString();
				service.Update(setting, scopeText);
			}
			else
			{
				setting = new Setting
				{
					Key = key,
					Value = ConvertValueToString(value),
					Type = typeof(T).ToString()
				};

				service.Create(setting, scopeText);
			}
		}

		public static void Set<T>(this ISettingsService service, Guid userId, string key, T value, SettingScope scope)
		{
			// NOTE: we don't keep a language/culture in the key because it can lead to weird issues in languages that differ from
			// the language that settings were originally written in. This way we can reliably support all languages with defaults
			// and customizations.

			var scopeText = GetScopeName(scope);
			// Same flow as the non-user Set, except that the lookup and any new setting carry
			// userId.
			var setting = service.GetUserSettingByKey(key, userId, scopeText);
			if (setting != null)
			{
				if (setting.IsSystemSetting)
				{
					throw new NotSupportedException("Cannot programmatically update system setting " + key + ".");
				}

				setting.Value = ConvertValueToString(value);
				setting.Type = typeof(T).ToString();
				service.Update(setting, scopeText);
			}
			else
			{
				setting = new Setting
				{
					Key = key,
					Value = ConvertValueToString(value),
					UserId = userId,
					Type = typeof(T).ToString()
				};

				service.Create(setting, scopeText);
			}
		}

		public static void DeleteAll(this ISettingsService service, SettingScope scope)
		{
			service.DeleteAll(GetScopeName(scope));
		}

		public static void DeleteAll(this ISettingsService service, Guid userId, SettingScope scope)
		{
			// Guid.Empty is rejected, so this overload cannot wipe the settings that are not tied
			// to a user.
			if (userId.Equals(Guid.Empty))
			{
				throw new ArgumentException("It is not allowed to delete all settings for non-users", nameof(userId));
			}

			service.DeleteAll(userId, GetScopeName(scope));
		}

		public static void Delete(this ISettingsService service, string key, SettingScope scope)
		{
			// Passes default(Guid), which equals Guid.Empty, as the user id.
			Delete(service, key, default(Guid), scope);
		}

		public static void Delete(this ISettingsService service, string key, Guid userId, SettingScope scope)
		{
			service.Delete(key, userId, GetScopeName(scope));
		}

		/// <summary>
		/// Write order: XML serialization for serializable classes, then a converter that can
		/// produce a string, then ToString. For example, an int goes through its converter and is
		/// written in invariant culture as "1234", while a [Serializable] settings class becomes an
		/// XML document.
		/// </summary>
		private static string ConvertValueToString<T>(T value)
		{
			var type = typeof(T);
			var converter = TypeDescriptor.GetConverter(type);
			if (IsSerializable(type))
			{
				return Serialize(value);
			}
			else if (converter.CanConvertTo(typeof(string)))
			{
				return converter.ConvertToInvariantString(value);
			}
			else
			{
				return value.ToString();
			}
		}

		/// <summary>
		/// Read order differs from write order. A converter that accepts strings wins first, then
		/// XML deserialization, then ConvertTo, and otherwise the raw string is returned. For
		/// example, "1234" read as int goes through Int32Converter and gives 1234.
		/// </summary>
		private static object ConvertValueFromString(string value, Type type)
		{
			var converter = TypeDescriptor.GetConverter(type);
			if (converter.CanConvertFrom(typeof(string)))
			{
				return converter.ConvertFromInvariantString(value);
			}
			else if (IsSerializable(type))
			{
				return Deserialize(type, value);
			}
			else if (converter.CanConvertTo(type))
			{
				return converter.ConvertTo(value, type);
			}
			else
			{
				return value;
			}
		}

		internal static string Serialize(object value)
		{
			// The serializer is built from the runtime type, while Deserialize uses the requested
			// type.
			var serializer = new XmlSerializer(value.GetType());
			using (var stringWriter = new StringWriter())
			{
				serializer.Serialize(stringWriter, value);
				return stringWriter.ToString();
			}
		}

		internal static object Deserialize(Type type, string value)
		{
			var serializer = new XmlSerializer(type);
			using (var stringReader = new StringReader(value))
			{
				return serializer.Deserialize(stringReader);
			}
		}

		/// <summary>
		/// Indexed by the SettingScope value, so the order must stay Master 0, Customer 1, Tenant
		/// 2. A cast value outside 0 to 2 throws IndexOutOfRangeException.
		/// </summary>
		private static readonly string[] ScopeTexts = new[] { SettingScopes.Master, SettingScopes.Customer, SettingScopes.Tenant };
		/// <summary>
		/// Strings and primitives have other TypeCodes and value types are excluded, so only
		/// serializable classes take the XML path.
		/// </summary>
		private static bool IsSerializable(Type type) => Type.GetTypeCode(type) == TypeCode.Object && type.IsSerializable && !type.IsValueType;
		private static string GetScopeName(SettingScope scope) => ScopeTexts[(int)scope];
	}
}
