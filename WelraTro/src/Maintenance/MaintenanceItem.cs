/*
 * Persisted maintenance request stored in the Maintenance table, holding an XML-serialized
 * payload, its type name, an insert time and an optional wait-until time; the constructor assigns
 * a new id and a UTC insert time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using WelraTro.DataAccess;
using WelraTro.Toolkit;

namespace WelraTro.Maintenance
{
    [Serializable]
    [Table("Maintenance")]
    public class MaintenanceItem : IMasterEntity
    {
        public Guid Id { get; set; }

        public string Type { get; set; }

        public string Data { get; set; }

        public DateTime InsertDate { get; set; }

        public DateTime? WaitUntilDate { get; set; }

        public MaintenanceItem()
        {
            Id = Guid.NewGuid();
            InsertDate = DateTime.UtcNow;
        }

        public T GetRequestData<T>()
        {
            return XmlUtils.DeserializeFromString<T>(Data);
        }

        public void SetRequestData<T>(T data)
        {
            Data = XmlUtils.SerializeToString(data);
            // The type name comes from the runtime type of data, whereas the AddRequest extension
            // uses the static type T.
            Type = data.GetType().GetAssemblyTypeName();
        }
    }
}
