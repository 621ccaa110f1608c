/*
 * A named list of selection dimensions, adding no behavior of its own.
 */
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class SelectionDimensionCollection : NamedList<SelectionDimension>
    {
        public SelectionDimensionCollection()
        { }
    }
}
