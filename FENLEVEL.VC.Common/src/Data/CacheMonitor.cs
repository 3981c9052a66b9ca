/*
 * Decides when cached clinical data goes stale and links each cache to the matching change event.
 * CacheMonitor keeps one shared VcEvents instance. Register reads a cache's CacheTerms and
 * subscribes its Invalidate to patient or encounter changes, and Unregister detaches it. The
 * shared events are disposed when the record system signals shutdown. CacheTerms stores the idle
 * timeout as one seconds value, which both the minute and second properties read and write.
 */
using FENLEVEL.VC.Common.VueCentric.Events;

namespace FENLEVEL.VC.Common.Data
{
    internal static class CacheMonitor
    {
        /// <summary>
        /// All registered caches share this instance, so disposing it at shutdown ends every
        /// subscription at once.
        /// </summary>
        static VcEvents _events = new VcEvents(typeof(CacheMonitor));

        static CacheMonitor()
        {
            EventManager.EhrShutdownInProcess += _eventManager_EhrShutdownInProcess;
        }

        static void _eventManager_EhrShutdownInProcess()
        {
            _events.Dispose();
        }

        
        public static void Register(CachedData cache)
        {
            var terms = cache.Terms;

            // Encounter change is checked first, so a cache with both flags set is hooked only to
            // OnEncounterChanged and never to both events.
            if (terms.StaleOnEncounterChange)
            {
                _events.OnEncounterChanged += cache.Invalidate;
            }
            else if (terms.StaleOnPatientChange)
                _events.OnPatientChanged += cache.Invalidate;
        }

        public static void Unregister(CachedData cache)
        {
            _events.OnPatientChanged -= cache.Invalidate;
            _events.OnEncounterChanged -= cache.Invalidate;
        }
    }

    /// <summary>
    /// Defines conditions that govern how long a CachedData structure is considered valid
    /// </summary>
    public class CacheTerms
    {
        /// <summary>
        /// The timeout is kept in seconds. MinutesBeforeStale reads it with integer division, so 90
        /// seconds reads back as 1 minute.
        /// </summary>
        uint _staleTimeout;

        public CacheTerms
        (
            bool staleOnPatientChange = false,
            bool staleOnEncounterChange = false,
            uint secondsBeforeStale = 0
        )
        {
            StaleOnPatientChange = staleOnPatientChange;
            StaleOnEncounterChange = staleOnEncounterChange;
            SecondsBeforeStale = secondsBeforeStale;
        }

        /// <summary>
        /// Determine the amount of time, in minutes, that must pass without a request to be considered stale by timeout
        /// </summary>
        public uint MinutesBeforeStale
        {
            set{_staleTimeout = value * 60;}
            get{return _staleTimeout / 60;}
        }

        /// <summary>
        /// Determine the amount of time, in seconds, that must pass without a request to be considered stale by timeout
        /// </summary>
        public uint SecondsBeforeStale
        {
            set { _staleTimeout = value; }
            get { return _staleTimeout; }
        }

        /// <summary>
        /// Determine whether the cached value is no longer valid when the current encounter changes
        /// </summary>
        public bool StaleOnEncounterChange{set; get;}

        /// <summary>
        /// Determine whether the cached value is no longer valid when the current patient changes
        /// </summary>
        public bool StaleOnPatientChange { set; get; }
    }
}
