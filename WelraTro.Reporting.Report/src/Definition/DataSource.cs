/*
 * Names one data source of a report and links it to a model by id and version strings and to an
 * integration name. All of these are stored as XML attributes, two of them under the shorter names
 * Model and Integration.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Name} - {IntegrationName}")]
    public class DataSource : INamedObject
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute("Model")]
        public Guid ModelId { get; set; }

        [XmlAttribute]
        public string ModelVersion { get; set; }

        [XmlAttribute]
        public string ModelCompatibilityVersion { get; set; }

        [XmlAttribute("Integration")]
        public string IntegrationName { get; set; }

        public bool HasModel => ModelId != Guid.Empty;
    }
}
