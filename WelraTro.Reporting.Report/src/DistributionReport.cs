/*
 * DistributionReport adds an optional parent id to the definition header, written at XML element
 * order 24; DistributionFolder is a named folder with an optional parent and an org item id.
 */
namespace WelraTro.Reporting.Report
{
    using WelraTro.Reporting.Report.Definition;

    using System;

    public class DistributionReport : DefinitionHeader
    {
        [System.Xml.Serialization.XmlElement(Order = 24)]
        public Guid? ParentId { get; set; }
    }

    public class DistributionFolder
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public Guid? ParentId { get; set; }

        public Guid OrgItemId { get; set; }
    }
}
