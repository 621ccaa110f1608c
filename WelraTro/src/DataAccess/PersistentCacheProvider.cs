/*
 * Keeps cache entries as PersistentCache rows reached through a repository, wrapping every read in
 * a read-only unit-of-work scope and every write in a scope that saves changes. Values are stored
 * as text together with the full name of their runtime type, which Get uses to turn the text back
 * into an object. Types flagged as serializable go through XmlSerializer, all others through their
 * TypeConverter with the invariant culture. Expiry is an absolute UTC time: Contains ignores
 * expired rows, while GetByDbKey, and so Get, throws on them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Caching;
using WelraTro.Toolkit;

namespace WelraTro.DataAccess
{
    public class PersistentCacheProvider : ICache, IPersistentCache
    {
        private IUnitOfWorkScopeFactory _scopeFactory;
        private IRepository<PersistentCache> _repository;

        public PersistentCacheProvider(IRepository<PersistentCache> repository, IUnitOfWorkScopeFactory scopeFactory)
        {
            _repository = repository;
            _scopeFactory = scopeFactory;
        }

        public object Get(string key)
        {
            return _scopeFactory.CreateReadOnly(() =>
            {
                // A missing key yields null; an expired row makes GetByDbKey throw
                // PersistentCacheItemExpiredException, which propagates out of Get.
                var dbObject = GetByDbKey(key);
                if (dbObject == null)
                    return null;

                // Need to deserialize the xml.
                var type = TypeUtils.GetType(dbObject.Type);
                // The stored type decides whether the text is read as XML or through a
                // TypeConverter, matching how Set wrote it.
                var obj = ConvertValueFromString(dbObject.Value, type);
                return obj;
            });
        }

        public PersistentCache GetByDbKey(string dbKey)
        {
            var p = _scopeFactory.CreateReadOnly(() =>
            {
                return _repository.Read()
                    .FirstOrDefault(i => i.Key == dbKey);
            });

            // An item counts as expired at the exact moment of ExpiresAt, not only after it.
            if (p != null && p.ExpiresAt <= DateTime.UtcNow)
                throw new PersistentCacheItemExpiredException(dbKey);

            return p;
        }

        public PersistentCache GetById(Guid id)
        {
            return _scopeFactory.CreateReadOnly(() =>
            {
                return _repository.GetById(x => x.Id == id);
            });
        }

        public void UpdateCache(PersistentCache cache)
        {
            _scopeFactory.CreateAndSaveChanges(() =>
            {
                _repository.Update(cache);
            });
        }
        
        public object Remove(string key)
        {
            return _scopeFactory.CreateAndSaveChanges(() =>
            {
                _repository.Delete(p => p.Key == key);
            });
        }

        public int Remove(DateTime expireDate)
        {
            return _scopeFactory.CreateAndSaveChanges(() =>
            {
                // Removes rows whose expiry is strictly earlier than the given date.
                _repository.Delete(i => i.ExpiresAt < expireDate);
            });
        }

        public bool Contains(string key)
        {
            return _scopeFactory.CreateReadOnly(() =>
            {
                // Unlike GetByDbKey, an expired row simply counts as absent here.
                return _repository.Read().Any(i => i.Key == key && i.ExpiresAt > DateTime.UtcNow);
            });
        }

        public bool Set(string key, object obj, TimeSpan slidingExpiration, DateTime absoluteExpiration, bool removable)
        {
            _scopeFactory.CreateAndSaveChanges(() =>
            {
                // Looks up an existing row first so each key keeps a single row that is updated in
                // place.
                var cache = _repository.Read().FirstOrDefault(i => i.Key == key);
                if (cache == null)
                {
                    cache = new PersistentCache
                    {
                        Key = key,
                        ExpiresAt = absoluteExpiration.ToUniversalTime(),
                        Type = obj.GetType().FullName,
                        Value = ConvertValueToString(obj)
                    };
                    _repository.Create(cache);
                }
                else
                {
                    cache.ExpiresAt = absoluteExpiration.ToUniversalTime();
                    cache.Value = ConvertValueToString(obj);
                    cache.Type = obj.GetType().FullName;
                    _repository.Update(cache);
                }
            });
            return true;
        }

        public IEnumerable<string> GetKeys()
        {
            return _scopeFactory.CreateReadOnly(() =>
            {
                return _repository.Read().Select(i => i.Key).ToList();
            });
        }

        public IEnumerable<string> GetKeys(string filter)
        {
            // The both-ends case is tested first; otherwise "*abc*" would be taken by the
            // leading-star branch as a suffix match.
            if (filter.StartsWith("*") && filter.EndsWith("*"))
            {
                // Trim removes every leading and trailing star, so "*" alone becomes an empty
                // string and Contains("") matches every key.
                filter = filter.Trim(new char[] {'*'});
                return _scopeFactory.CreateReadOnly(() =>
                {
                    return _repository.Read().Where(i => i.Key.Contains(filter)).Select(i=>i.Key).ToList();
                });
            }

            if (filter.StartsWith("*"))
            {
                filter = filter.Trim(new char[] { '*' });
                return _scopeFactory.CreateReadOnly(() =>
                {
                    return _repository.Read().Where(i => i.Key.EndsWith(filter)).Select(i => i.Key).ToList();
                });
            }

            if (filter.EndsWith("*"))
            {
                filter = filter.Trim(new char[] {'*'});
                return _scopeFactory.CreateReadOnly(() =>
                {
                    return _repository.Read().Where(i => i.Key.StartsWith(filter)).Select(i => i.Key).ToList();
                });
            }

            return _scopeFactory.CreateReadOnly(() =>
            {
                return _repository.Read().Where(i => i.Key == filter).Select(i => i.Key).ToList();
            });
        }

        public void Clear()
        {
            _scopeFactory.CreateAndSaveChanges(() =>
            {
                // Keys are copied into a list before deleting, and all deletes share one
                // save-changes scope.
                foreach (var key in _repository.Read().Select(i=>i.Key).ToList())
                {
                    _repository.Delete(x => x.Key == key);
                }
            });
        }

        #region private methods

        private static string ConvertValueToString<T>(T value)
        {
            // The runtime type is used rather than T, matching the type name Set stores.
            Type convertedType = value.GetType();
            // Types such as int and string are flagged serializable, so they are also written as
            // XML.
            if (IsSerializable(convertedType))
            {
                return Serialize(convertedType,value);
            }
            return TypeDescriptor.GetConverter(convertedType).ConvertToInvariantString(value);
        }

        private static object ConvertValueFromString(string value, Type type)
        {
            if (IsSerializable(type))
            {
                return Deserialize(type,value);
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        internal static string Serialize(Type type, object value)
        {
            var serializer = new XmlSerializer(type);
            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, value);
                return stringWriter.ToString();
            }
        }

        internal static object Deserialize(Type type, string value)
        {
            var serializer = new XmlSerializer(type);
            using (var reader = new StringReader(value))
            {
                return serializer.Deserialize(reader);
            }
        }

        #endregion

        private static bool IsSerializable(Type type)
        {
            // Reads the type's serializable flag, which the [Serializable] attribute sets.
            return type.IsSerializable;
        }

    }
}
