/*
 * A named list of attribute mappings, used for nested storage mappings.
 */
using WelraTro.Toolkit;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Reporting.Report.Definition
{
    public class StorageMappingCollection : NamedList<AttributeMapping>
    {
        public StorageMappingCollection()
        { }
    }
}
