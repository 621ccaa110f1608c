/*
 * Provides an in-memory session for code that needs an HttpSessionStateBase without a live ASP.NET
 * session, backed by a SessionStateItemCollection supplied by the caller. Reads and writes go
 * straight to that collection, so the caller sees every change.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Web;
using System.Web.SessionState;

namespace WelraTro.Toolkit.Web
{
    public class FakeHttpSessionState : HttpSessionStateBase
    {
        private readonly SessionStateItemCollection _sessionItems;

        public FakeHttpSessionState(SessionStateItemCollection sessionItems)
        {
            _sessionItems = sessionItems;
        }

        public override int Count => _sessionItems.Count;

        public override NameObjectCollectionBase.KeysCollection Keys => _sessionItems.Keys;

        public override object this[string name]
        {
            get => _sessionItems[name];
            set => _sessionItems[name] = value;
        }

        public bool Exists(string key)
        {
            // Returns false both for missing keys and for keys stored with a null value.
            return _sessionItems[key] != null;
        }

        public override object this[int index]
        {
            get => _sessionItems[index];
            set => _sessionItems[index] = value;
        }

        public override void Add(string name, object value)
        {
            // Uses the indexer, so adding an existing name overwrites its value instead of
            // failing.
            _sessionItems[name] = value;
        }

        public override IEnumerator GetEnumerator()
        {
            return _sessionItems.GetEnumerator();
        }

        public override void Remove(string name)
        {
            _sessionItems.Remove(name);
        }
    }

}
