/*
 * Classifies meta-model attributes as account, period or tree dimensions. It returns module
 * information by unique name, or for the period and account modules.
 */
using WelraTro.Customers;
using WelraTro.Events;
using WelraTro.Framework.Meta;
using WelraTro.Reporting.Period;
using WelraTro.Reporting.Rql;
using WelraTro.Reporting.Security;
using WelraTro.Reporting.Tree;
using WelraTro.Tenants;

namespace WelraTro.Reporting
{
    public interface IModuleInfoProvider 
    {
        bool IsAccountDimension(AttributeInfo info);

        bool IsPeriodDimension(AttributeInfo info);

        bool IsTreeDimension(AttributeInfo info);

        ModuleInfo GetModuleInfo(string uniqueName);
        ModuleInfo GetPeriodInfo();
        ModuleInfo GetAccountInfo();

        /// <summary>
        /// Turns an attribute into tree dimension info, for attributes that IsTreeDimension
        /// accepts.
        /// </summary>
        TreeDimensionInfo MapTreeDimension(AttributeInfo info);
    }
}
