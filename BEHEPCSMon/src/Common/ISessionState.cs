/*
 * Contract for a keyed object store with add, get and key lookup.
 */
namespace BEHEPCSMon.Common
{
    public interface ISessionState
    {
        void Add(string key, object o);
        object Get(string key);
        bool ContainsKey(string key);
    }
}
