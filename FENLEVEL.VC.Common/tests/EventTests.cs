/* Host events: DesignModeTracker follows VIM.DESIGNMODE, CachedData (through CacheMonitor's VcEvents) follows patient and encounter changes. */
using System.Collections.Generic;
using FENLEVEL.VC.Common.Data;
using FENLEVEL.VC.Common.VueCentric;
using Xunit;

namespace FENLEVEL.VC.Common.Tests
{
    /// <summary>
    /// Fires host events and checks that the library's subscribers react to them. DesignModeTracker
    /// raises opened or closed only when VIM.DESIGNMODE changes state. CachedData fetches again
    /// after a patient or encounter change, but only for caches that asked to go stale on it.
    /// Handlers are attached on the UI thread after Context.Session has started the library, and
    /// the cache test restores the default selection at the end.
    /// </summary>
    public class EventTests
    {
        [Fact]
        public void DesignModeTracker_FollowsTheHost()
        {
            var seen = new List<string>();
            Host.Ui(() =>
            {
                Assert.NotNull(Context.Session);   // the library's start subscribes the tracker
                DesignModeTracker.DesignModeOpened += (s, e) => seen.Add("opened");
                DesignModeTracker.DesignModeClosed += (s, e) => seen.Add("closed");
            });
            // The repeated False raises no second closed event, because only changes of state
            // count.
            foreach (var stub in new[] { "True", "False", "False" })
                Host.Session.EventFireLocal("VIM.DESIGNMODE", stub);
            Assert.Equal(new[] { "opened", "closed" }, seen);
            Assert.False(DesignModeTracker.DesignModeActive);
        }

        [Fact]
        public void CachedData_GoesStaleOnContextChange()
        {
            int fetches = 0;
            Host.Ui(() =>
            {
                // Each fetch appends an increasing counter, so the number in the result shows how
                // many times the value was fetched.
                var byPatient = new CachedData<string>(() => Context.Patient.Name + ++fetches, staleOnPatientChange: true);
                var byVisit = new CachedData<string>(() => Context.Encounter.VisitID, staleOnEncounterChange: true);
                var keyed = 0;
                // The keyed cache calls its function once until it goes stale, so two Gets both
                // return all1.
                var byKey = new CachedData<string, string>(p => "all" + ++keyed, staleOnPatientChange: true);
                Assert.Equal("all1", byKey.Get());
                Assert.Equal("all1", byKey.Get());
                Assert.Equal("DEMO,PATIENT ONE1", byPatient.Get());
                Assert.Equal("5001", byVisit.Get());
                Assert.Equal("DEMO,PATIENT ONE1", byPatient.Get());
                // Changing patient and visit together makes all three caches stale, so each next
                // Get fetches again.
                Host.Select("102", "5003");
                Assert.Equal("DEMO,PATIENT TWO2", byPatient.Get());
                Assert.Equal("5003", byVisit.Get());
                Assert.Equal("all2", byKey.Get());
                byKey.Dispose();
                byPatient.Dispose();
                byVisit.Dispose();
            });
            // Restores patient 101, visit 5001 for the tests that follow.
            Host.Select("101", "5001");
        }
    }
}
