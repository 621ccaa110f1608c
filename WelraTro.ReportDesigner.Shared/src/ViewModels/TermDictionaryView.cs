/*
 * Names a term dictionary together with its culture and native name. Name and CultureName are
 * written as XML attributes and NativeName as an element. The collection is a plain list with an
 * empty constructor and a copying constructor.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace WelraTro.ReportDesigner.Shared.ViewModels
{
    public class TermDictionaryView
    {
        [XmlAttribute]
        public string Name { get; set; }
        [XmlAttribute]
        public string CultureName { get; set; }
        public string NativeName { get; set; }
    }

    public class TermDictionaryViewCollection : List<TermDictionaryView>
    {
        public TermDictionaryViewCollection()
        {

        }

        public TermDictionaryViewCollection(IEnumerable<TermDictionaryView> items) : base(items)
        {

        }
    }
}
