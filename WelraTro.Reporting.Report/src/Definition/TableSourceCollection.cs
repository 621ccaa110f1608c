/*
 * A named list of table sources, serialized with TableSources as its XML root.
 */
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    [XmlRoot("TableSources")]
    public class TableSourceCollection : NamedList<TableSource>
    {
        public TableSourceCollection()
        { }
    }
}
