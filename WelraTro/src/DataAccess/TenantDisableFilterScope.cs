/*
 * Switches off the tenant filter for a block by storing a flag in the logical call context under
 * TenantFilterScopeKey. A scope created while the flag is already set counts as nested and leaves
 * the flag alone on Dispose, so only the outermost scope clears it.
 */
using System;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Disables the tenant filter
    /// </summary>
    public class TenantDisableFilterScope : IDisposable
    {
        protected const string TenantFilterScopeKey = nameof(TenantFilterScopeKey);
        private bool isNested;

        public static bool DisableFilter
        {
            // Reads false when nothing has been stored yet in this logical context.
            get => (bool?)System.Runtime.Remoting.Messaging.CallContext.LogicalGetData(TenantFilterScopeKey) ?? false;
            set => System.Runtime.Remoting.Messaging.CallContext.LogicalSetData(TenantFilterScopeKey, value);
        }

        public TenantDisableFilterScope()
        {
            if (DisableFilter)
            {
                isNested = true;
                return;
            }

            DisableFilter = true;
        }

        public void Dispose()
        {
            if (!isNested)
                DisableFilter = false;
        }
    }
}
