using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting
{
    /// <summary>
    /// Conatainer of expression data.
    /// </summary>
    public class ExpressionSetInfo : INamedObject
    {
        
        /// <summary>
        /// Each new instance gets a fresh Guid unless a value is assigned.
        /// </summary>
        public Guid Id{ get { return m_id; } set { m_id = value; } }
        private Guid m_id = Guid.NewGuid();
        #region Name
        /// <summary>
        /// Gets or sets the collection name.
        /// </summary>
        public string Name { get; set; }
        #endregion
					#region DisplayName
					/// <summary>
					/// Gets or sets the DisplayName.
					/// </summary>
					public string DisplayName { get; set; }
					#endregion
        #region IntegrationName
        /// <summary>
        /// Gets or sets the integration name.
        /// </summary>
        public string IntegrationName { get; set; }
        #endregion
        #region ConnectionId
        /// <summary>
        /// Gets or sets the connection id.
        /// </summary>
        public Guid ConnectionId { get; set; }
        #endregion
        #region CompanyCode
        /// <summary>
        /// Gets or sets the company code.
        /// </summary>
        public string CompanyCode { get; set; }
        #endregion
        #region Description
        /// <summary>
        /// Gets or sets a text describing the expression set.
        /// </summary>
        public string Description { get; set; }
        #endregion
        #region Version

        /// <summary>
        /// Gets or sets build version of the designed expression set.
        /// </summary>
        public string Version { get; set; }
        #endregion
        #region Nodes
        private ItemNodeCollection m_nodes = new ItemNodeCollection();

        /// <summary>
        /// Gets or sets the Expression tree.
        /// </summary>
        public ItemNodeCollection Nodes
        {
            get { return m_nodes; }
            set { m_nodes = value; }
        }
        #endregion

        /// <summary>
        /// Gets a <see cref="T:System.Version"/> representation of the <see cref="P:WelraTro.Reporting.ExpressionSetInfo.Version"/> property.
        /// </summary>
        /// <remarks>This property returns version 1.0 if the <see cref="P:WelraTro.Reporting.ExpressionSetInfo.Version"/> property is empty.</remarks>
        public Version GetVersion()
        {
            // An empty Version reads as 1.0; a malformed string makes the Version constructor
            // throw.
            if (string.IsNullOrEmpty(Version))
            {
                return new Version(1, 0);
            }
            return new Version(Version);
        }

        #region Clone

        /// <summary>
        /// The clone gets a new Id, and DisplayName, ConnectionId and CompanyCode are not copied.
        /// </summary>
        public ExpressionSetInfo Clone()
        {
            var clone = new ExpressionSetInfo
            {
                Name = Name,
                IntegrationName = IntegrationName,
                Description = Description,
                Version = Version
            };
            clone.Nodes.AddRange(Nodes.Select(n => n.Clone()));
            return clone;
        }
        #endregion
    }
}
