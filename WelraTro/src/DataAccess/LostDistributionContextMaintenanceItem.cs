using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Represents a customer account for which one or more child tenant contexts
    /// were lost
    /// </summary>
    [Serializable]
    public class LostDistributionContextMaintenanceItem
    {
        /// <summary>
        /// A copy of the Id of the tenant to which this customer account
        /// belongs
        /// </summary>
        [XmlAttribute]
        public Guid TenantId { get; set; }
                
        /// <summary>
        /// The Id of the customer account 
        /// </summary>
        [XmlAttribute]
        public Guid CustomerId { get; set; }

        /// <summary>
        /// The Id of the parent contexts that are lost - multiple partnern 
        /// contexts can be missing
        /// </summary>
        public List<Guid> LostParentContextIds { get; set; }

        /// <summary>
        /// The Id of the tenant Id that is lost, if any
        /// </summary>
        public Guid? LostTenantContextId { get; set; }

    }
}
