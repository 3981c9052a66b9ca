/*
 * Turns calls on the session into typed blocking, asynchronous and queued background calls.
 * Blocking calls run on the caller's thread. They log their name, type and arguments through a
 * performance token and raise a shared flag while they run. The single background thread waits
 * while that flag is set before taking its next queued entry. Asynchronous calls register a
 * handler under the handle the session returns and drop it when the result or error arrives. A shutdown
 * event sets a flag that stops new background entries and makes the loop empty the queue, pass
 * every registered handle to CallRPCAbort and exit.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENLEVEL.VC.Common.VueCentric.Events;
using FENLEVEL.VC.Common.Performance;
using FENLEVEL.VC.Common.Service.Message;

namespace FENLEVEL.VC.Common.VueCentric {

    /// <summary>
    /// Wrapper for ClarityStudio RPC calls. Simplifies RPC to only standard variable types (no out variables, etc).
    /// </summary>
    public static class RpcClient {
        /// <summary>
        /// Set only by the shutdown event and never cleared. Once true, the Background* methods
        /// return without queuing and the loop exits on its next pass.
        /// </summary>
        private static bool _shutdownInProcess;
        /// <summary>
        /// Runs once, before the class is first used, so the shutdown subscription exists before
        /// any call or background thread.
        /// </summary>
        static RpcClient() {
            EventManager.EhrShutdownInProcess += _eventManager_EhrShutdownInProcess;
        }

        private static void _eventManager_EhrShutdownInProcess() {
            _shutdownInProcess = true;
        }

        #region Properties

        /// <summary>
        /// Maps each handle returned by CallRPCAsync to its handler and keeps the handler
        /// referenced until its result arrives. At shutdown the background loop reads the keys to
        /// abort outstanding calls.
        /// </summary>
        private static readonly Dictionary<int, RpcAsyncHandler> _handlers = new Dictionary<int, RpcAsyncHandler>();
        /// <summary>
        /// Holds entries from the Background* methods, which the background thread takes in order.
        /// It is a concurrent queue because callers enqueue from their own threads while the loop
        /// dequeues on another.
        /// </summary>
        private static readonly ConcurrentQueue<BackgroundRpc> _queuedRpcs = new ConcurrentQueue<BackgroundRpc>();
        /// <summary>
        /// True while a blocking call runs, or while an asynchronous call is being started. The
        /// background loop polls it and holds its next entry until it goes false.
        /// </summary>
        private static bool _foregroundOperationRequested;
        /// <summary>
        /// Created lazily by _ensureBackgroundLoopSetup and replaced if the previous thread has
        /// ended.
        /// </summary>
        private static Thread _backgroundRpcThread;

        /// <summary>
        /// 25 ms (40 times per second) appears to have an effect on performance so raising it slightly 
        /// to have a smaller effect on performance - may still get debug notes now and then.
        /// </summary>
        private const int SLEEP_MS_DEFAULT = 25;

        /// <summary>
        /// 1 ms minimum.
        /// </summary>
        private const int SLEEP_MS_MIN = 1;

        /// <summary>
        /// 200 ms (5 times per second) maximum.
        /// </summary>
        private const int SLEEP_MS_MAX = 200;

        private static int _sleepMs = SLEEP_MS_DEFAULT;

        /// <summary>
        /// Interval in milliseconds between iterations of the background RPC loop, kept between
        /// SLEEP_MS_MIN and SLEEP_MS_MAX.
        /// </summary>
        public static int BackgroundLoopInterval {
            get {
                return _sleepMs;
            }
            set {
                // Clamps into range: 0 becomes 1, 500 becomes 200 and 50 stays 50. The loop reads
                // this on every sleep, so a change takes effect on its next wait.
                _sleepMs = Math.Min(Math.Max(value, SLEEP_MS_MIN), SLEEP_MS_MAX);
            }
        }

        /// <summary>
        /// Chooses which session call ExecuteRpc makes and labels the performance log. CallText
        /// logs under RPC_STRING although it calls CallRPCText.
        /// </summary>
        private enum RpcType {
            RPC_BOOL,
            RPC_INT,
            RPC_STRING,
            RPC_LIST,
        };

        #region Inner classes

        /// <summary>
        /// Simple triple containing RPC name, callback, and arguments
        /// </summary>
        private class BackgroundRpc {
            public string RPC { get; set; }

            public object[] Args { get; set; }

            public Action<object> Callback { get; set; }
            
            public RpcType TypeOfRpc { get; set; }

            /// <summary>
            /// Runs on the background thread. Exceptions from the session propagate to
            /// _backgroundRpcLoop, which reports them and still calls the callback with a null
            /// result.
            /// </summary>
            public object ExecuteRpc() {
                using (var token = PerformanceTrack.Track()) {
                    // Arguments "a", null and 3 log as Args: ['a', '[null]', '3']. Null entries
                    // get a placeholder so ToString is never called on them.
                    token?.Comment("RPC: " + RPC + ", Type: " + TypeOfRpc + ", Args: ['" + String.Join("', '", Args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                    object result = null;
                    switch (TypeOfRpc) {
                        case RpcType.RPC_BOOL:
                            result = Context.Session.CallRPCBool(RPC, Args);
                            break;
                        case RpcType.RPC_INT:
                            result = Context.Session.CallRPCInt(RPC, Args);
                            break;
                        case RpcType.RPC_LIST:
                            // List results are converted to string[] here, which is what the cast
                            // in BackgroundCallList's callback expects.
                            result = _getList(Context.Session.CallRPCList(RPC, Args));
                            break;
                        case RpcType.RPC_STRING:
                            result = Context.Session.CallRPCStr(RPC, Args);
                            break;
                        default:
                            // Unreachable for the four declared values; it throws for any RpcType
                            // value that has no matching case.
                            throw new NotImplementedException("RPC type not implemented for background RPC execution: " + TypeOfRpc);
                    }
                    return result;
                }
            }
        }

        #endregion

        #endregion

        #region Standard RPC calls

        /// <summary>
        /// RPC with a boolean return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static bool CallBool(string rpc, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                // Renders the arguments the same way as ExecuteRpc, with null entries shown as
                // [null].
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_BOOL + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                // The flag is raised before the session call and lowered in finally, so an
                // exception from the session still releases the background loop.
                _foregroundOperationRequested = true;
                try {
                    return Context.Session.CallRPCBool(rpc, args);
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        /// <summary>
        /// RPC with an integer return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static int CallInt(string rpc, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_INT + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                _foregroundOperationRequested = true;
                try {
                    return Context.Session.CallRPCInt(rpc, args);
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        /// <summary>
        /// RPC with a string return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string CallString(string rpc, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_STRING + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                _foregroundOperationRequested = true;
                try {
                    var result = Context.Session.CallRPCStr(rpc, args);
                    // NOTE: CallRPCStr may return a null reference.
                    return result ?? String.Empty;
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        /// <summary>
        /// RPC with a comma delimited list return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IList<string> CallList(string rpc, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_LIST + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                _foregroundOperationRequested = true;
                try {
                    var data = Context.Session.CallRPCList(rpc, args);
                    // The returned list is a fixed-size string array built by _getList.
                    return _getList(data);
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        /// <summary>
        /// Populate <paramref name="returnList"/> argument with the results. This only exists because some code was already written like this.
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="returnList"></param>
        /// <param name="args"></param>
        public static void CallList(string rpc, ArrayList returnList, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_LIST + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                _foregroundOperationRequested = true;
                try {
                    // Fills the caller's list instead of returning one; the list is passed
                    // straight to Utility.CommaTextToList.
                    Utility.CommaTextToList(Context.Session.CallRPCList(rpc, args), returnList);
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        /// <summary>
        /// RPC with an ASCII delimited list return (used infrequently)
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static string CallText(string rpc, params object[] args) {
            using (var token = PerformanceTrack.Track()) {
                token?.Comment("RPC: " + rpc + ", Type: " + RpcType.RPC_STRING + ", Args: ['" + String.Join("', '", args.Select(x => (x == null ? "[null]" : x.ToString())).ToArray()) + "']");
                _foregroundOperationRequested = true;
                try {
                    return Context.Session.CallRPCText(rpc, args);
                }
                finally {
                    _foregroundOperationRequested = false;
                }
            }
        }

        #endregion

        #region Async RPC Calls

        /// <summary>
        /// Async RPC with string return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public static int CallStringAsync(string rpc, object[] args, Action<int, string> callback, Action<int, int, string> errorHandler = null) {
            // The flag is raised only while the request is being started, not while the result is
            // pending, so background entries may run before this call's result arrives.
            _foregroundOperationRequested = true;
            try {
                // The session receives this handler object, and the Callback and ErrorHandler set
                // below are stored on it.
                var handler = new RpcAsyncHandler(rpc);
                // The lambda reads handler.Handle when it runs, after it was assigned from
                // CallRPCAsync below. It removes the registration before invoking the caller's
                // callback, so a callback that throws has still been unregistered.
                handler.Callback = d => {
                    _handlers.Remove(handler.Handle); 
                    callback(handler.Handle, d);
                };
                // errorHandler may be null; the registration is dropped on an error as on a result.
                handler.ErrorHandler = (h, c, t) => { _handlers.Remove(handler.Handle); errorHandler?.Invoke(h, c, t); };
                handler.Handle = Context.Session.CallRPCAsync(rpc, args, handler, false);
                // Dictionary.Add throws ArgumentException if the session returns a handle that is
                // already registered.
                _handlers.Add(handler.Handle, handler);
                // The handle identifies this call in _handlers and is the first argument passed to
                // this overload's callback.
                return handler.Handle;
            }
            finally {
                _foregroundOperationRequested = false;
            }
        }

        /// <summary>
        /// Async RPC with string return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public static int CallStringAsync(string rpc, object[] args, Action<string> callback, Action<int, int, string> errorHandler = null) {
            _foregroundOperationRequested = true;
            try {
                var handler = new RpcAsyncHandler(rpc);
                // Same registration as the overload above, but the caller's callback receives only
                // the data, not the handle.
                handler.Callback = d => {
                    _handlers.Remove(handler.Handle); 
                    callback(d);
                };
                handler.ErrorHandler = (h, c, t) => { _handlers.Remove(handler.Handle); errorHandler?.Invoke(h, c, t); };
                handler.Handle = Context.Session.CallRPCAsync(rpc, args, handler, false);
                _handlers.Add(handler.Handle, handler);
                return handler.Handle;
            }
            finally {
                _foregroundOperationRequested = false;
            }
        }

        /// <summary>
        /// Async RPC with comma delimited list return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        /// <param name="errorHandler"></param>
        /// <returns></returns>
        public static int CallListAsync(string rpc, object[] args, Action<int, IList<string>> callback, Action<int, int, string> errorHandler = null) {
            _foregroundOperationRequested = true;
            try {
                var handler = new RpcAsyncHandler(rpc);
                handler.Callback = d => {
                    _handlers.Remove(handler.Handle); 
                    // The raw comma text is converted to a string[] through _getList before the
                    // caller sees it.
                    var strArray = _getList(d);
                    callback(handler.Handle, strArray);
                };
                handler.ErrorHandler = (h, c, t) => { _handlers.Remove(handler.Handle); errorHandler?.Invoke(h, c, t); };
                handler.Handle = Context.Session.CallRPCAsync(rpc, args, handler, false);
                _handlers.Add(handler.Handle, handler);
                return handler.Handle;
            }
            finally {
                _foregroundOperationRequested = false;
            }
        }

        /// <summary>
        /// Async RPC with comma delimited list return
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="args"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static int CallListAsync(string rpc, object[] args, Action<IList<string>> callback, Action<int, int, string> errorHandler = null) {
            _foregroundOperationRequested = true;
            try {
                var handler = new RpcAsyncHandler(rpc);
                handler.Callback = d => {
                    _handlers.Remove(handler.Handle);
                    // Same conversion as the handle-passing overload; only the list reaches the
                    // callback.
                    var strArray = _getList(d);
                    callback(strArray);
                };
                handler.ErrorHandler = (h, c, t) => { _handlers.Remove(handler.Handle); errorHandler?.Invoke(h, c, t); };
                handler.Handle = Context.Session.CallRPCAsync(rpc, args, handler, false);
                _handlers.Add(handler.Handle, handler);
                return handler.Handle;
            }
            finally {
                _foregroundOperationRequested = false;
            }
        }

        #endregion

        #region Background RPCs

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private static void _ensureBackgroundLoopSetup() {
            // Runs for one caller at a time and returns early while a live thread exists, so
            // repeated Background* calls share one thread. After the loop returns at shutdown,
            // IsAlive is false, but the Background* methods check the shutdown flag before
            // reaching here.
            if (_backgroundRpcThread != null && _backgroundRpcThread.IsAlive) { return; }
            // IsBackground lets the process exit even while the loop is sleeping or waiting.
            _backgroundRpcThread = new Thread(_backgroundRpcLoop) { Name = "Background RPC Thread", IsBackground = true };
            _backgroundRpcThread.Start();
        }

        /// <summary>
        /// Handles the queued background operations. Ideally want a thread pool to do this, but premature optimization.
        /// </summary>
        private static void _backgroundRpcLoop() {
            using (PerformanceTrack.Track().Comment("Initializing background RPC thread")) {
                while (true) {
                    // Sleeping at the start of every pass means an idle loop polls at
                    // BackgroundLoopInterval, 25 ms by default, which is 40 times a second.
                    Thread.Sleep(BackgroundLoopInterval);
                    // At shutdown, queued entries are dropped without callbacks, and each
                    // registered async handle is passed to CallRPCAbort before the thread ends.
                    if (_shutdownInProcess) {
                        CancelQueuedRpcs();
                        foreach (var handler in _handlers) {
                            Context.Session.CallRPCAbort(handler.Key);
                        }
                        return;
                    }
                    if (_queuedRpcs.IsEmpty) { continue; }
                    // Waits out any foreground call; with the default interval the flag is checked
                    // every 25 ms.
                    while (_foregroundOperationRequested) { Thread.Sleep(BackgroundLoopInterval); }

                    BackgroundRpc rpc;
                    // TryDequeue can fail if CancelQueuedRpcs emptied the queue during the wait;
                    // the pass is then skipped.
                    if (!_queuedRpcs.TryDequeue(out rpc)) { continue; }
                    object result = null;
                    // An exception leaves result null and the callback still runs. The wrappers
                    // turn null into false for bool and 0 for int via Convert, and pass a null
                    // reference for string and list.
                    try {
                        result = rpc.ExecuteRpc();
                    }
                    catch (Exception ex) {
                        MessageService.ErrorMessage("Error in BackgroundRpcLoop", ex, "BackgroundRpcLoop");
                    }

                    // A separate try means a throwing callback is reported under the RPC's name
                    // and the loop keeps serving the queue.
                    try {
                        if (rpc.Callback != null) {
                            rpc.Callback(result);
                        }
                    }
                    catch (Exception ex) {
                        MessageService.ErrorMessage(ex, "Error raising background RPC callback (" + rpc.RPC + ")");
                    }
                }
            }
        }

        /// <summary>
        /// Do an RPC that is not called immediately, instead performed in a background thread,
        /// alerts caller via a given callback
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        public static void BackgroundCallBool(string rpc, Action<bool> callback, params object[] args) {
            // After shutdown the request is dropped and its callback is never invoked.
            if (_shutdownInProcess) { return; }
            _ensureBackgroundLoopSetup();

            // Only queues the request; the callback runs later on the background thread, not on
            // the caller's thread.
            var entry = new BackgroundRpc {
                RPC = rpc,
                Args = args,
                Callback = x => {
                    if (callback != null) {
                        // Convert.ToBoolean turns the null from a failed call into false.
                        callback(Convert.ToBoolean(x));
                    }
                },
                TypeOfRpc = RpcType.RPC_BOOL
            };
            _queuedRpcs.Enqueue(entry);
        }

        /// <summary>
        /// Do an RPC that is not called immediately, instead performed in a background thread,
        /// alerts caller via a given callback
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        public static void BackgroundCallInt(string rpc, Action<int> callback, params object[] args) {
            // After shutdown the request is dropped and its callback is never invoked.
            if (_shutdownInProcess) { return; }
            _ensureBackgroundLoopSetup();

            var entry = new BackgroundRpc {
                RPC = rpc,
                Args = args,
                Callback = x => {
                    if (callback != null) {
                        // Convert.ToInt32 turns the null from a failed call into 0.
                        callback(Convert.ToInt32(x));
                    }
                },
                TypeOfRpc = RpcType.RPC_INT
            };
            _queuedRpcs.Enqueue(entry);
        }

        /// <summary>
        /// Do an RPC that is not called immediately, instead performed in a background thread,
        /// alerts caller via a given callback
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        public static void BackgroundCallList(string rpc, Action<string[]> callback, params object[] args) {
            // After shutdown the request is dropped and its callback is never invoked.
            if (_shutdownInProcess) { return; }
            _ensureBackgroundLoopSetup();

            var entry = new BackgroundRpc {
                RPC = rpc,
                Args = args,
                Callback = x => {
                    if (callback != null) {
                        // ExecuteRpc produced a string[] via _getList; a failed call passes null
                        // instead.
                        callback((string[]) x);
                    }
                },
                TypeOfRpc = RpcType.RPC_LIST
            };
            _queuedRpcs.Enqueue(entry);
        }

        /// <summary>
        /// Do an RPC that is not called immediately, instead performed in a background thread,
        /// alerts caller via a given callback
        /// </summary>
        /// <param name="rpc"></param>
        /// <param name="callback"></param>
        /// <param name="args"></param>
        public static void BackgroundCallString(string rpc, Action<string> callback, params object[] args) {
            // After shutdown the request is dropped and its callback is never invoked.
            if (_shutdownInProcess) { return; }
            _ensureBackgroundLoopSetup();

            var entry = new BackgroundRpc {
                RPC = rpc,
                Args = args,
                Callback = x => {
                    if (callback != null) {
                        // A failed call passes null here.
                        callback((string) x);
                    }
                },
                TypeOfRpc = RpcType.RPC_STRING
            };
            _queuedRpcs.Enqueue(entry);
        }

        /// <summary>
        /// There might be some situations where we queue up RPCs that are later unnecessary, so we can cancel them 
        /// before they are dequeued for execution.
        /// </summary>
        public static void CancelQueuedRpcs() {
            BackgroundRpc rpc;
            // Dequeues until the queue is empty. Discarded entries never get their callbacks, and
            // an entry the loop has already taken still runs.
            while (_queuedRpcs.TryDequeue(out rpc)) {
                // Cancel by emptying the queue.
            }
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Splits the session's comma text into an ArrayList via Utility.CommaTextToList, then
        /// copies it to a string[]. The returned IList is a fixed-size array, so Add or Remove on
        /// it throws NotSupportedException.
        /// </summary>
        private static IList<string> _getList(string data) {
            var result = new ArrayList();
            Utility.CommaTextToList(data, result);
            return (string[]) (result.ToArray(typeof(string)));
        }

        #endregion
    }
}
