/*
 * Describes one column for XML serialization: name and type name are written as attributes, and
 * the expression as a child element.
 */
using System;
using System.Xml.Serialization;

namespace WelraTro.Reporting.Report.Definition
{
    public class Column
    {
        public Column()
        {
        }

        public Column(string name, Type dataType, string expression)
        {
            Name = name;
            // Stores the type's full name, e.g. typeof(int) gives "System.Int32"; a null dataType
            // throws here.
            DataType = dataType.ToString();
            Expression = expression;
        }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string DataType { get; set; }

        public string Expression { get; set; }
    }
}
