/*
 * A plain list of sources, adding no behavior of its own.
 */
using System.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class SourceCollection : List<Source>
    {
        public SourceCollection()
        { }
    }
}
