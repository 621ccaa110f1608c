/*
 * Keeps a stack of tenant scopes per async flow. Constructing a TenantScope pushes it and makes it
 * Current, and disposing pops the top. Scopes must be disposed in reverse order of creation within
 * the same flow, because Dispose removes whatever is on top rather than this instance.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Tenants
{
    public class TenantScope : IDisposable
    {
        private const string TenantScopeKey = "TenantScopeKey";

        private static readonly AsyncLocal<Stack<TenantScope>> _scopes = new AsyncLocal<Stack<TenantScope>>();

        public Guid TenantId { get; }

        public TenantScope(Guid tenantId)
        {
            TenantId = tenantId;
            lock (TenantScopeKey)
            {
                // A new flow starts with no stack, so one is created here instead of being cloned.
                var scopes = _scopes.Value == null ? new Stack<TenantScope>() : _scopes.Value.Clone();
                scopes.Push(this);
                _scopes.Value = scopes;
            }
        }
        
        public static TenantScope Current
        {
            get
            {
                lock (TenantScopeKey)
                {
                    // Returns null when no scope is active in this flow.
                    return _scopes.Value?.Count > 0 ? _scopes.Value.Peek() : null;
                }
            }
        }

        public void Dispose()
        {
            // Pops from a clone of the stack visible in the current flow, so flows that share
            // the old stack instance do not see the pop.
            lock (TenantScopeKey)
            {
                var scopes = _scopes.Value.Clone();
                scopes.Pop();
                _scopes.Value = scopes;
            }
        }
    }
}
