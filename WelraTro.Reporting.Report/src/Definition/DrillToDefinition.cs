/*
 * Holds a named drill-through target made of a column collection and a filter-group collection,
 * plus a list type that searches all such targets for uses of one parameter. FindParameterUse
 * hands a single result collection to every definition's filter groups in list order, so whatever
 * each one adds ends up in one collection.
 */
using WelraTro.Reporting.Rql;
using WelraTro.Toolkit;
using System.Diagnostics;

namespace WelraTro.Reporting.Report.Definition
{
    [DebuggerDisplay("{Name} Columns: {Columns.Count} Filters: {Filters.Count}")]
    public class DrillToDefinition : NamedObject
    {
        readonly AttributeInfoCollection m_columns;

        readonly ExpressionInfoGroupCollection m_filters;


        public DrillToDefinition()
            : this(null, new AttributeInfoCollection(), new ExpressionInfoGroupCollection())
        {
        }

        /// <summary>
        /// The collections are stored as passed, not copied, so the caller and this definition
        /// share them. The parameterless constructor passes a null name and two new empty
        /// collections.
        /// </summary>
        public DrillToDefinition(string name, AttributeInfoCollection columns, ExpressionInfoGroupCollection filters)
        {
            Name = name;
            m_columns = columns;
            m_filters = filters;
        }

        public string ModuleHint { get; set; }

        public AttributeInfoCollection Columns { get { return m_columns; } }

        public ExpressionInfoGroupCollection Filters { get { return m_filters; } }
    }

    public class DrillToDefinitionCollection : NamedList<DrillToDefinition>
    {
        /// <summary>
        /// Returns a new collection on each call, and an empty one when the list has no
        /// definitions.
        /// </summary>
        public ExpressionInfoCollection FindParameterUse(string name)
        {
            var result = new ExpressionInfoCollection();
            foreach (var def in this)
                def.Filters.FindParameterUse(name, result);

            return result;
        }
    }
}
