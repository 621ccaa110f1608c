/*
 * Holds a definition item's elements of mixed kinds and answers parameter questions by filtering
 * them by type. Parameter use is searched only in the filter groups of selection elements, while
 * parameter entries are counted among parameter elements.
 */
using System.Collections.Generic;
using System.Linq;
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;

namespace WelraTro.Reporting.Report.Definition
{
    public class DefinitionElementCollection : List<DefinitionElement>
    {
        public ExpressionInfoCollection FindParameterUse(string name)
        {
            var ret = new ExpressionInfoCollection();
            // Delegates to the overload below, which appends matches into a collection the caller
            // supplies.
            FindParameterUse(name, ret);
            return ret;
        }

        public void FindParameterUse(string name, ExpressionInfoCollection coll)
        {
            foreach (var elem in this.OfType<SelectionElement>())
                elem.FilterGroups.FindParameterUse(name, coll);
        }

        public int FindGetParameterEntries(string name)
        {
            // Uses string equality, so a parameter named with different case is not counted.
            return this.OfType<ParameterElement>().Count(parameterElement => parameterElement.Parameter.Equals(name));
        }

        public void FindParametersInUse(HashSet<string> coll)
        {
            foreach (var elem in this.OfType<SelectionElement>())
                elem.FilterGroups.FindParametersInUse(coll);
        }

        public override string ToString()
        {
            return StringUtils.ToString(this, '\n');
        }

        internal void CopyFrom(IEnumerable<DefinitionElement> source)
        {
            // Adds each element's Clone result rather than the source element itself.
            foreach (var elem in source)
                Add(elem.Clone());
        }
    }
}
