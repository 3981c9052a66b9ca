/*
 * A thread-safe store of objects keyed by string, where Add overwrites any value already held for
 * the key.
 */
using System.Collections.Concurrent;

namespace BEHEPCSMon.Common
{
    public class SessionState : ISessionState
    {
        private readonly ConcurrentDictionary<string, object> store = new ConcurrentDictionary<string, object>();

        public void Add(string key, object value) => store.AddOrUpdate(key, value, (k, y) => value);

        public object Get(string key)
        {
            // A missing key returns null, the same as a stored null; ContainsKey tells the two
            // apart.
            if (!store.ContainsKey(key)) return null;

            store.TryGetValue(key, out var value);

            return value;
        }

        public bool ContainsKey(string key) => store.ContainsKey(key);
    }
}
