using System;
using System.Collections.Generic;
using System.Threading;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.DataAccess
{
    /// <summary>
    /// Use this type to temporarily disable the org item filtering
    /// </summary>
    public class DisableOrgItemFilterScope : IDisposable
    {
        /// <summary>
        /// Locks on an interned string constant, so any other code that locks on the same literal
        /// shares this lock.
        /// </summary>
        private const string DisableOrgItemFilterScopeKey = "DisableOrgItemFilterScopeKey";
        private static readonly AsyncLocal<Stack<DisableOrgItemFilterScope>> _scopes = new AsyncLocal<Stack<DisableOrgItemFilterScope>>();

        public bool Disabled { get; }

        /// <summary>
        /// Construct new scope
        /// </summary>
        /// <param name="disabled"></param>
        public DisableOrgItemFilterScope(bool disabled)
        {
            // Each new scope clones the stack and then replaces it, so async flows that already
            // captured the old stack are not changed.
            Disabled = disabled;

            lock (DisableOrgItemFilterScopeKey)
            {
                // Make sure changes have to be done using temp variable to
                // make sure the write operation is atomic.
                var temp = _scopes.Value == null
                    ? new Stack<DisableOrgItemFilterScope>()
                    : _scopes.Value.Clone();

                temp.Push(this);

                _scopes.Value = temp;
            }
        }

        /// <summary>
        /// When no scope is active, this returns a new scope that is not disabled. Building that
        /// scope also pushes it onto the stack.
        /// </summary>
        public static DisableOrgItemFilterScope Current
        {
            get
            {
                lock (DisableOrgItemFilterScopeKey)
                    return _scopes.Value != null && _scopes.Value.Count > 0 ?
                        _scopes.Value.Peek() : new DisableOrgItemFilterScope(false);
            }
        }

        /// <summary>
        /// Pops whatever is on top of the current stack, so scopes have to be disposed in reverse
        /// order of creation.
        /// </summary>
        public void Dispose()
        {
            lock (DisableOrgItemFilterScopeKey)
            {
                var temp = _scopes.Value.Clone();
                temp.Pop();
                _scopes.Value = temp;
            }
        }
    }
}
