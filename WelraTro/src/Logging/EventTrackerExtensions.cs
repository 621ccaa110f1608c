/*
 * Extensions over the event tracker that accept elapsed time as a TimeSpan and properties as
 * tuples. The SecurityLog family runs an optional callback, times it and records the event with
 * properties built by GetProperties. Every SecurityLog event carries SecurityLog=true plus
 * whichever of the customer, tenant and user ids are non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Logging
{
    public static class EventTrackerExtensions
    {
        public static void TrackEvent(
            this IEventTracker tracker,
            string eventName,
            TimeSpan elapsed,
            ICollection<KeyValuePair<string, object>> propertyValues = null)
        {
            // The TimeSpan is passed on as fractional milliseconds; for example, 1.5 seconds
            // becomes 1500.0.
            tracker.TrackEvent(eventName, elapsed.TotalMilliseconds, propertyValues);
        }

        public static void TrackEvent(
            this IEventTracker tracker,
            string eventName,
            TimeSpan elapsed,
            params (string Key, object Value)[] properties)
        {
            // A call with no tuples yields an empty list, not null.
            var keyValuePairList =
                properties.Select(p => new KeyValuePair<string, object>(p.Key, p.Value)).ToList();

            tracker.TrackEvent(eventName, elapsed, keyValuePairList);
        }
        
        public static T SecurityLog<T>(
            this IEventTracker tracker,
            string eventName,
            Guid? customerId,
            Guid? tenantId = null,
            Guid? userId = null,
            Func<T> fct = null,
            ICollection<KeyValuePair<string, object>> properties = null)
        {
            // Timing uses the difference between two DateTime.Now readings, so with no callback
            // the elapsed time is near zero; if the callback throws, the exception propagates and
            // no event is tracked.
            var startTime = DateTime.Now;

            T retVal;
            
            if (fct != null)
            {
                retVal = fct.Invoke();
            }
            else
            {
                // With no callback, the method returns default(T), such as null or 0.
                retVal = default(T);
            }
            
            tracker.TrackEvent(eventName, DateTime.Now - startTime,
                GetProperties(customerId, tenantId, userId, properties));

            return retVal;
        }

        public static void SecurityLog(
            this IEventTracker tracker,
            string eventName,
            Guid? customerId,
            Guid? tenantId = null,
            Guid? userId = null, 
            Action action = null,
            ICollection<KeyValuePair<string, object>> properties = null)
        {
            var startTime = DateTime.Now;
            
            if(action!=null) action.Invoke();
            
            tracker.TrackEvent(eventName, DateTime.Now - startTime,
                GetProperties(customerId, tenantId, userId, properties));
        }

        public static void SecurityLog(
            this IEventTracker tracker,
            string eventName,
            Guid? customerId,
            Guid? tenantId = null,
            Guid? userId = null,
            params (string Key, object Value)[] properties)
        {
            var keyValuePairList =
                properties.Select(p => new KeyValuePair<string, object>(p.Key, p.Value)).ToList();
            
            // This overload runs no callback, so it records a zero duration.
            tracker.TrackEvent(eventName, TimeSpan.Zero,
                GetProperties(customerId, tenantId, userId, keyValuePairList));
        }

        private static ICollection<KeyValuePair<string, object>> GetProperties(
            Guid? customerId, Guid? tenantId = null, Guid? userId = null,
            ICollection<KeyValuePair<string, object>> properties = null)
        {
            // SecurityLog is always present, so a caller property named SecurityLog is always
            // dropped.
            var dict = new Dictionary<string, object>()
            {
                {"SecurityLog", true}
            };
            if (customerId != null)
            {
                dict.Add("CustomerId", customerId.Value);
            }

            if (tenantId != null)
            {
                dict.Add("TenantId", tenantId.Value);
            }

            if (userId != null)
            {
                dict.Add("UserId", userId.Value);
            }

            if (properties != null)
            {
                // Keys are captured before caller properties are added, so a caller property whose
                // key is already present is dropped: when a customer id is given, a caller
                // "CustomerId" is ignored, but when customerId is null, it passes through.
                var keys = dict.Keys.ToHashSet();
                dict.AddRange((from p in properties where !keys.Contains(p.Key) select p));
            }

            return dict;
        }
    }
}
