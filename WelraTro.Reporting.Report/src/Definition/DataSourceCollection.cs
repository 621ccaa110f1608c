/*
 * A list of DataSource entries whose XML root element is named DataSources.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    [XmlRoot("DataSources")]
    public class DataSourceCollection : List<DataSource>
    {
    }
}
