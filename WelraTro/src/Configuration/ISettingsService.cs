/*
 * Contract for stored settings keyed by string within named scopes, optionally tied to a user.
 * Readers take a list of scope names. SettingsServiceExtensions maps SettingScope values onto
 * these names and adds typed conversion.
 */
using System;
using System.Collections.Generic;

namespace WelraTro.Configuration
{
	public interface ISettingsService : IDisposable
	{
		string GetValueByKey(string key, params string[] scopes);

        string GetUserValueByKey(string key, Guid userId, params string[] scopes);

        string GetValueByKeyWithoutCaching(string key, params string[] scopes);
		Setting GetSettingByKey(string key, params string[] scopes);

		Setting GetUserSettingByKey(string key, Guid userId, params string[] scopes);

		IEnumerable<Setting> GetUserSettingsByKeys(IEnumerable<string> keys, Guid userId, string scope);

		/// <summary>
		/// Takes a nullable user id, but the GetAllOfType extensions always pass a Guid, using
		/// Guid.Empty when no user is given.
		/// </summary>
		IEnumerable<string> GetAllValuesOfType(Guid? userId, Type type, string scope);

		IEnumerable<Setting> GetAll(Guid? userId, string scope);

		Dictionary<Guid, string> GetAllByUsers(IEnumerable<Guid> userIds, string key, string scope);

		string[] GetScopes();

		void Create(Setting setting, string scope);

		void Update(Setting setting, string scope);

		void Delete(string key, Guid? userId, string scope);

		void DeleteAll(string scope);

		void DeleteAll(Guid? userId, string scope);
	}
}
