/*
 * Abstract base for table sources; the XmlInclude list lets XmlSerializer write and read the
 * derived query and filter types through this base.
 */
using System.Xml.Serialization;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    [XmlInclude(typeof(CsvQuery))]
    [XmlInclude(typeof(ContextQuery))]
    [XmlInclude(typeof(SqlQuery))]
    [XmlInclude(typeof(RqlQuery))]
    [XmlInclude(typeof(RqlLookupQuery))]
    [XmlInclude(typeof(TransformationFilter))]
    public abstract class TableSource : INamedObject
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Filter { get; set; }
        public Destination Destination { get; set; }

        [XmlIgnore]
        public SourceContext SourceContext { get; set; }

        /// <summary>
        /// Setting it always creates a SourceContext, even from null, while a null context gives
        /// null, so the DataSource attribute is omitted.
        /// </summary>
        [XmlAttribute("DataSource")]
        public string DataSourceChannel
        {
            get
            {
                if (SourceContext != null)
                {
                    return SourceContext.ToString();
                }
                return null;
            }
            set
            {
                SourceContext = WelraTro.Reporting.Report.Definition.SourceContext.Parse(value);
            }
        }

        /// <summary>
        /// Sources and columns are fixed collections created with the object; callers fill them
        /// rather than replace them.
        /// </summary>
        public SourceCollection Sources { get { return _sources; } }
        public ColumnCollection Columns { get { return _columns; } }

        private readonly ColumnCollection _columns = new ColumnCollection();
        private readonly SourceCollection _sources = new SourceCollection();

        protected TableSource() { }
    }
}
