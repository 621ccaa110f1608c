using System;
using System.Xml.Serialization;

namespace WelraTro.Tenants
{
    /// <summary>
    /// Used to add tenant to cleanup queue
    /// </summary>
    [Serializable]
    public class TenantBlobCleanupMaintenance
    {
        /// <summary>
        /// Serialized as XML attributes, not child elements.
        /// </summary>
        [XmlAttribute]
        public Guid TenantId { get; set; }

        [XmlAttribute]
        public Guid CustomerId { get; set; }
    }
}
