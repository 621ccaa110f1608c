/*
 * Wrappers that carry an entity through before and after notifications for change, create, delete
 * and soft delete. Every constructor takes the entity and a dictionary of property values in the
 * same order. Only the two change notifications keep that dictionary, exposing it as
 * ChangedProperties, while the other types discard it and hold just Data. Listeners such as those
 * in EventsHelper read Data from these wrappers.
 */
using System.Collections.Generic;

namespace WelraTro.Events
{
    public class BeforeChangeNotification<T>
    {
        public BeforeChangeNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
            // Stores the caller's dictionary reference itself, so changes the caller makes to it
            // later show through ChangedProperties.
            ChangedProperties = oldPropertyValues;
        }

        public T Data { get; set; }
        public IDictionary<string, object> ChangedProperties { get; set; }
    }

    public class BeforeCreateNotification<T>
    {
        /// <summary>
        /// Accepts the dictionary only to keep the shared constructor shape; it is not stored.
        /// </summary>
        public BeforeCreateNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class BeforeDeleteNotification<T>
    {

        public BeforeDeleteNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class AfterChangeNotification<T>
    {
        public AfterChangeNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
            // Same reference semantics as BeforeChangeNotification: the dictionary passed in is
            // the one exposed.
            ChangedProperties = oldPropertyValues;
        }
        public T Data { get; set; }
        public IDictionary<string, object> ChangedProperties { get; set; }
    }

    public class AfterCreateNotification<T>
    {
        public AfterCreateNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class AfterDeleteNotification<T>
    {
        public AfterDeleteNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            // Listeners registered by EventsHelper pass only this Data on to their callbacks and
            // handlers.
            Data = data;
        }

        public T Data { get; set; }
    }

    // Soft Delete Notifications
    public class BeforeSoftDeleteNotification<T>
    {
        public BeforeSoftDeleteNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
        }

        public T Data { get; set; }
    }

    public class AfterSoftDeleteNotification<T>
    {
        public AfterSoftDeleteNotification(T data, IDictionary<string, object> oldPropertyValues)
        {
            Data = data;
        }

        public T Data { get; set; }
    }
}
