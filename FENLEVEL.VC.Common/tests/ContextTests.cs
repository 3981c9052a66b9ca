/* Context and VCInit over the host session, and RpcClient's blocking, async and background calls to the RPMS stand-in. */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CIA_CSS;
using FENLEVEL.VC.Common.VueCentric;
using Xunit;

namespace FENLEVEL.VC.Common.Tests
{
    /// <summary>
    /// Checks the shared context and RPC helpers against the session that Host builds. Test bodies
    /// that touch Context, VCInit or RpcClient run inside Host.Ui, so the calls happen on the UI
    /// thread where the session is bound. Tests that change the selected patient or visit restore
    /// patient 101 and visit 5001 at the end, because the other test classes expect that selection.
    /// Reflection reaches RpcClient's private _handlers table and ThreadBoundSession's _session
    /// field. Through them the tests check the async bookkeeping and swap in a session that fails.
    /// </summary>
    public class ContextTests
    {
        /// <summary>
        /// Records each host event as type:stub so a test can compare the exact sequence it
        /// received; the RPC callbacks do nothing because no test here needs them.
        /// </summary>
        private class Recorder : ICSS_SessionEvents
        {
            public readonly List<string> Events = new List<string>();
            public void EventCallback(string type, string stub) => Events.Add(type + ":" + stub);
            public void RPCCallback(int handle, string data) { }
            public void RPCCallbackError(int handle, int code, string text) { }
        }

        /// <summary>A session whose wrapper has been separated from the host's object.</summary>
        private class SeparatedSession : CSS_SessionClass
        {
            /// <summary>
            /// Throws the exception that a COM wrapper raises once it is detached from its object,
            /// so the next integer call goes down ThreadBoundSession's recovery path.
            /// </summary>
            public override int CallRPCInt(string RPCName, object Params) => throw new System.Runtime.InteropServices.InvalidComObjectException();
        }

        /// <summary>
        /// Each row gives a patient, a visit and the expected visit and unlock flags: visit 5002 is
        /// selected but locked, and an empty visit leaves HaveVisit false.
        /// </summary>
        [Theory]
        [InlineData("101", "5001", "DEMO,PATIENT ONE", true, true)]
        [InlineData("101", "5002", "DEMO,PATIENT ONE", true, false)]   // locked visit
        [InlineData("102", "", "DEMO,PATIENT TWO", false, false)]      // no visit
        public void Context_FollowsTheHostsSelection(string dfn, string visit, string name, bool haveVisit, bool unlocked)
        {
            Host.Ui(() =>
            {
                Host.Select(dfn, visit);
                // Kept so that, after ReleaseUnmanagedResources, the test can show a different
                // session object is handed out.
                var session = Context.Session;
                Assert.Equal(haveVisit, Context.HaveVisit());
                Assert.Equal(unlocked, Context.UnlockedVisitSelected);
                Assert.Equal(DateFunctions.DateToFMDate(DateTime.Today), Context.FMToday);
                // FMNow adds the time as a fraction after the date, so flooring it gives FMToday;
                // for example, 3240115.103 floors to 3240115.
                Assert.Equal(Context.FMToday, Math.Floor(Context.FMNow));
                Context.ReleaseUnmanagedResources();
                Assert.NotSame(session, Context.Session);
                Assert.Equal(name, VCInit.VCPatient().Name);
                Assert.Equal("DEMO INDIAN HOSPITAL", Utility.GetSite());
            });
            // Restores the default selection so that later tests start from patient 101, visit
            // 5001.
            Host.Select("101", "5001");
        }

        [Fact]
        public void SetStatus_ReachesTheHost()
        {
            var recorder = new Recorder();
            // Subscribed just before the call and unsubscribed just after, so the recorder sees
            // only the STATUS event that SetStatus raises.
            Host.Session.EventSubscribe("STATUS", recorder);
            Host.Ui(() => Context.SetStatus("Saving"));
            Host.Session.EventUnsubscribe("STATUS", recorder);
            Assert.Equal(new[] { "STATUS:Saving" }, recorder.Events);
        }

        [Fact]
        public void VCInit_FindsServicesAndCalls()
        {
            Host.Ui(() =>
            {
                Assert.IsType<vcPrint.vcPrintXClass>(VCInit.StartService(typeof(vcPrint.vcPrintXClass).GUID, "vcPrint"));
                // A random GUID matches no registered service, so StartService must throw, and its
                // message must name the service.
                var error = Assert.Throws<Exception>(() => VCInit.StartService(Guid.NewGuid(), "Nothing"));
                Assert.Equal("Unable to start Nothing service.", error.Message);
                var list = new ArrayList();
                VCInit.CallRPCList("CIAVMRPC GETPARLI", list, "CIAV DEMO COLORS", "SYS");
                Assert.Equal(new object[] { "1^red", "2^green" }, list.ToArray());
                Assert.Equal("Hello, Alice", VCInit.CallRPCStr("CIAVMRPC GETPAR", "CIAV DEMO GREETING"));
            });
        }

        [Fact]
        public void ThreadBoundSession_RecoversOffTheUiThread()
        {
            var session = Host.Ui(() => new ThreadBoundSession());
            var field = typeof(ThreadBoundSession).GetField("_session", BindingFlags.NonPublic | BindingFlags.Instance);
            var args = new object[] { "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory" };
            field.SetValue(session, new SeparatedSession());
            // The stored session throws, yet the call made here, off the UI thread, must still
            // return 1, so ThreadBoundSession has to recover instead of letting
            // InvalidComObjectException escape.
            Assert.Equal(1, session.CallRPCInt("CIAVMRPC GETPAR", args));
            // Reset before the Bool call, so it also starts from a separated session and not from
            // whatever the Int call left behind.
            field.SetValue(session, new SeparatedSession());
            Assert.True(session.CallRPCBool("CIAVMRPC GETPAR", args));
        }

        [Fact]
        public void RpcClient_BlockingCalls()
        {
            Host.Ui(() =>
            {
                // The third argument picks the parameter level: SYS returns the system-level text,
                // while the same parameter without it returns the user-level greeting seen in
                // VCInit_FindsServicesAndCalls.
                Assert.Equal("Hello from the system level", RpcClient.CallString("CIAVMRPC GETPAR", "CIAV DEMO GREETING", "SYS"));
                Assert.Equal(new[] { "1^red", "2^green" }, RpcClient.CallList("CIAVMRPC GETPARLI", "CIAV DEMO COLORS"));
                Assert.Equal("First line\r\nSecond line", RpcClient.CallText("CIAVMRPC GETPARWP", "CIAV DEMO NOTE"));
                Assert.True(RpcClient.CallBool("CIAVMRPC GETPAR", "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory"));
                // SETPAR answers "1" and stores 42, which the next line reads back as an integer,
                // so these two lines must stay in this order.
                Assert.Equal("1", RpcClient.CallString("CIAVMRPC SETPAR", "CIAV DEMO COUNT", "42", "USR"));
                Assert.Equal(42, RpcClient.CallInt("CIAVMRPC GETPAR", "CIAV DEMO COUNT"));
                // An unset parameter comes back as an empty string, not as an error.
                Assert.Equal("", RpcClient.CallString("CIAVMRPC GETPAR", "CIAV NOT SET"));
                // An unknown RPC name surfaces as a BMXNetException, not as an empty result.
                var error = Assert.Throws<IndianHealthService.BMXNet.BMXNetException>(() => RpcClient.CallString("NO SUCH RPC"));
                Assert.Contains("doesn't exist", error.Message);
            });
        }

        [Fact]
        public void RpcClient_AsyncCalls_CallBackOnTheUiThread()
        {
            Host.Ui(() =>
            {
                var results = new List<string>();
                var ui = Environment.CurrentManagedThreadId;
                // The callback appends whether it ran on the captured UI thread, so the greeting
                // ends in True only if it was called back on that thread.
                RpcClient.CallStringAsync("CIAVMRPC GETPAR", new object[] { "CIAV DEMO GREETING" }, (h, d) => results.Add(d + (Environment.CurrentManagedThreadId == ui)));
                RpcClient.CallListAsync("CIAVMRPC GETPARLI", new object[] { "CIAV DEMO COLORS" }, l => results.Add(string.Join("|", l)));
                // WaitFor pumps messages on this same UI thread, which lets the posted callbacks
                // run while the test waits.
                Assert.True(Host.WaitFor(() => results.Count == 2));
                // Sorted before comparing because the two callbacks can finish in either order.
                Assert.Equal(new[] { "1^red|2^green", "Hello, AliceTrue" }, results.OrderBy(r => r));
                // Once their results arrive, both handlers must be gone from _handlers.
                Assert.Empty(_handlers());
            });
        }

        [Fact]
        public void RpcClient_AsyncError_DropsTheHandler()
        {
            Host.Ui(() =>
            {
                var errors = new List<string>();
                // The returned handle is the key under which the handler sits in _handlers until
                // it reports.
                var handle = RpcClient.CallStringAsync("CIAVMRPC GETPAR", new object[] { "X" }, (h, d) => { }, (h, c, t) => errors.Add(t));
                Context.Session.CallRPCAbort(handle);
                // The host reports a refused call to the handler it was given (here by hand: the
                // stand-in's report goes through LogService, which can't load under Mono).
                var handler = (ICSS_SessionEvents)_handlers()[handle];
                // Takes the handler's ErrorHandler delegate by reflection and invokes it the way
                // the host would after refusing the call.
                var onError = (Action<int, int, string>)handler.GetType().GetProperty("ErrorHandler").GetValue(handler);
                onError(handle, -1, "refused");
                Assert.Equal(new[] { "refused" }, errors);
                // An error report removes the handler, just as a result does.
                Assert.Empty(_handlers());
            });
        }

        [Fact]
        public void RpcClient_BackgroundCalls_RunInOrder_AndCancel()
        {
            Host.Ui(() => Context.Session);   // the session is bound to the UI thread first, as in the host
            var results = new List<string>();
            RpcClient.BackgroundCallString("CIAVMRPC GETPAR", r => results.Add(r), "CIAV DEMO GREETING", "SYS");
            RpcClient.BackgroundCallList("CIAVMRPC GETPARLI", r => results.Add(string.Join("|", r)), "CIAV DEMO COLORS");
            RpcClient.BackgroundCallBool("CIAVMRPC GETPAR", r => results.Add(r.ToString()), "APSP NCPDP USER SERVICE LEVEL", "USR.`2", "MedHistory");
            // An unset parameter read as an integer gives 0.
            RpcClient.BackgroundCallInt("CIAVMRPC GETPAR", r => results.Add(r.ToString()), "CIAV NOT SET");
            Assert.True(Host.WaitFor(() => results.Count == 4));
            // The exact-sequence check proves that background calls complete in the order they
            // were queued.
            Assert.Equal(new[] { "Hello from the system level", "1^red|2^green", "True", "0" }, results);

            // A longer loop interval keeps the next call queued long enough for CancelQueuedRpcs
            // to remove it before it runs.
            RpcClient.BackgroundLoopInterval = 200;
            RpcClient.BackgroundCallString("CIAVMRPC GETPAR", r => results.Add(r), "CIAV DEMO GREETING");
            RpcClient.CancelQueuedRpcs();
            // Waits out the full timeout hoping no fifth result appears; its return value is
            // ignored because false is the passing outcome here.
            Host.WaitFor(() => results.Count > 4);
            // Restored before the assertion, so a failure cannot leave the slower interval in
            // place for later tests.
            RpcClient.BackgroundLoopInterval = 25;
            Assert.Equal(4, results.Count);
        }

        /// <summary>
        /// Reads RpcClient's private static table of pending async handlers, which the tests use to
        /// check that none are left behind.
        /// </summary>
        private static IDictionary _handlers() =>
            (IDictionary)typeof(RpcClient).GetField("_handlers", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }
}
