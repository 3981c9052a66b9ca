/*
 * Receives the session callbacks for one asynchronous server call. It times the call from
 * construction until the result or error arrives, then passes the data to Callback or the error to
 * ErrorHandler. General session events are ignored.
 */
namespace FENLEVEL.VC.Common.VueCentric
{
    using System;
    using CIA_CSS;
    using Performance;
    using Service.Logging;

    /// <summary>
    /// Handles native VueCentric session events from RPC results.
    /// </summary>
    /// <seealso cref="CIA_CSS.ICSS_SessionEvents" />
    internal class RpcAsyncHandler : ICSS_SessionEvents
    {
        /// <summary>
        /// Created in the constructor and disposed when either result callback runs, so the
        /// measured time spans the whole call.
        /// </summary>
        private PerformanceTrack.TrackingToken _track;

        /// <summary>
        /// Gets or sets the callback.
        /// </summary>
        /// <value>The callback.</value>
        public Action<string> Callback { get; set; }

        /// <summary>
        /// Gets or sets the error handler.
        /// </summary>
        /// <value>The error handler.</value>
        public Action<int, int, string> ErrorHandler { get; set; }

        /// <summary>
        /// Gets or sets the handle.
        /// </summary>
        /// <value>The handle.</value>
        public int Handle { get; set; }

        /// <summary>
        /// Gets the name of the RPC.
        /// </summary>
        /// <value>The name of the RPC.</value>
        public string RpcName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="RpcAsyncHandler"/> class.
        /// </summary>
        /// <param name="rpcName">Name of the RPC.</param>
        public RpcAsyncHandler(string rpcName)
        {
            RpcName = rpcName;
            _track = PerformanceTrack.Track("DEFAULT");
        }

        /// <summary>
        /// Events the callback.
        /// </summary>
        /// <param name="eventType">Type of the event.</param>
        /// <param name="eventStub">The event stub.</param>
        public void EventCallback(string eventType, string eventStub)
        {
        }

        /// <summary>
        /// RPCs the callback.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="data">The data.</param>
        public void RPCCallback(int handle, string data)
        {
            _track?.Comment($"Async RPC: '{RpcName}' ({handle}) completed successfully");
            _track?.Dispose();

            // Callback is invoked without a null check and must be set before the result arrives.
            Callback(data);
        }

        /// <summary>
        /// RPCs the callback error.
        /// </summary>
        /// <param name="handle">The handle.</param>
        /// <param name="errorCode">The error code.</param>
        /// <param name="errorText">The error text.</param>
        public void RPCCallbackError(int handle, int errorCode, string errorText)
        {
            _track?.Comment($"Async RPC: '{RpcName}' ({handle}) completed with error ({errorCode}) - {errorText}");
            _track?.Dispose();

            // Errors are always logged, even when no ErrorHandler is set.
            LogService.Error($"Async RPC [{handle}] error {errorCode}: {errorText}", (Exception)null);

            // ErrorHandler is optional. When it is null, the logged entry is the only trace of the
            // failure.
            ErrorHandler?.Invoke(handle, errorCode, errorText);
        }
    }
}
