/*
 * Tracks which customer the current async flow works for, as a stack of nested scopes held in an
 * AsyncLocal. Creating a scope pushes it and makes it Current, and disposing it pops the top
 * entry.
 */
using WelraTro.Toolkit.Collections.Generic;
using System;
using System.Collections.Generic;
using System.Threading;

namespace WelraTro.Customers
{
    public class CustomerScope : IDisposable
    {
        private const string CustomerScopeKey = nameof(CustomerScopeKey);

        public Guid CustomerId { get; }

        public CustomerScope(Guid customerId)
        {
            CustomerId = customerId;

            // Locking on the constant string serializes every stack update in the process. The
            // stack is cloned before the push so a stack that another flow already captured is not
            // altered.
            lock (CustomerScopeKey)
            {
                var scopes = _scopes.Value == null
                    ? new Stack<CustomerScope>()
                    : _scopes.Value.Clone();

                scopes.Push(this);

                _scopes.Value = scopes;
            }
        }

        public static CustomerScope Current
        {
            get
            {
                lock (CustomerScopeKey)
                {
                    // Returns null when no scope is active in this flow, or when all of them have
                    // been disposed.
                    return _scopes.Value?.Count > 0 ? _scopes.Value.Peek() : null;
                }
            }
        }

        #region IDisposable

        public void Dispose()
        {
            // Pops the current flow's stack; scopes must be disposed in reverse order of creation.
            // The stack is cloned before popping so a child flow's stack is never changed.
            lock (CustomerScopeKey)
            {
                var scopes = _scopes.Value.Clone();

                scopes.Pop();

                _scopes.Value = scopes;
            }
        }

        /// <summary>
        /// Each async flow sees its own stack reference, and child flows inherit the parent's
        /// reference at the time they start.
        /// </summary>
        private static readonly AsyncLocal<Stack<CustomerScope>> _scopes = new AsyncLocal<Stack<CustomerScope>>();

        #endregion
    }
}
