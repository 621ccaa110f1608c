/*
 * Keeps a stack of scopes for each async flow, each scope carrying key-value properties. Creating
 * a scope pushes it, disposing it pops the top, and ActivePropertyValues merges the properties of
 * every scope on the current flow's stack. Each change writes a new stack into the AsyncLocal
 * instead of altering the existing one, so changes made in a child flow do not show in the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WelraTro.Toolkit.Collections.Generic;

namespace WelraTro.Logging
{
    public class LoggingScope : IDisposable
    {
        private static readonly AsyncLocal<Stack<LoggingScope>> _scopes = new AsyncLocal<Stack<LoggingScope>>();
        private const string LoggingScopeKey = "LoggingScopeKey";

        public IEnumerable<KeyValuePair<string, object>> ScopeProperties { get; }

        public LoggingScope(IEnumerable<KeyValuePair<string, object>> scopeProperties)
        {
            if (scopeProperties == null)
            {
                throw new ArgumentNullException(nameof(scopeProperties), "Logging scope key values are missing");
            }

            // The sequence is stored as given and is enumerated again on every read of
            // ActivePropertyValues.
            ScopeProperties = scopeProperties;

            //we are creating a clone here to avoid inheriting a full copy from the executioncontext,
            //but to allow us to add to the current stackframe
            lock (LoggingScopeKey)
            {
                var scopes = _scopes.Value == null ? new Stack<LoggingScope>() : _scopes.Value.Clone();
                scopes.Push(this);
                _scopes.Value = scopes;
            }
        }

        public static Dictionary<string, object> ActivePropertyValues
        {
            get
            {
                var result = new Dictionary<string, object>();
                lock (LoggingScopeKey)
                {
                    var scopes = _scopes.Value;
                    if (scopes != null)
                    {
                        // Stack enumeration starts at the top, where the newest scope was pushed,
                        // so Reverse lets the newest scope's values win: an outer scope with {A=1}
                        // and an inner scope with {A=2} give A=2.
                        foreach (var scope in scopes.Reverse())
                        {
                            foreach (var scopeValue in scope.ScopeProperties)
                            {
                                result[scopeValue.Key] = scopeValue.Value;
                            }
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Pops whichever scope is on top without checking that it is this one, so scopes need to
        /// be disposed in the reverse order of their creation.
        /// </summary>
        public void Dispose()
        {
            lock (LoggingScopeKey)
            {
                // A clone is popped so a child flow still sees the stack it inherited.
                var scopes = _scopes.Value.Clone();
                scopes.Pop();
                _scopes.Value = scopes;
            }
        }
    }
}
