/*
 * A plain list of Column entries that adds no members of its own.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class ColumnCollection : List<Column>
    {
    }
}
