/*
 * Static helpers that forward to the shared Context facade and the RpcClient API, so older plug-in
 * code can reach the session, patient, user, encounter, site, VIM and server time, and make server
 * calls. Each getter reads through Context, which builds its context provider on first use and
 * keeps it until ReleaseAll disposes it. The RPC helpers pass their arguments straight to
 * RpcClient and differ only in how the reply is returned.
 */
namespace FENLEVEL.VC.Common
{
    using System;
    using CIA_CSS;
    using CSS_Encounter;
    using CSS_Patient;
    using CSS_Site;
    using CSS_User;
    using CIA_VIM;
    using System.Collections;
    using FENLEVEL.VC.Common.Service.Logging;
    using VueCentric;
    using FENLEVEL.VC.Common.Threading;

    /// <summary>
    /// Provides static methods for commonly used services, objects and error/status updates
    /// </summary>
    public class VCInit
    {
        /// <summary>
        /// Start a service
        /// </summary>
        /// <param name="clsid">GUID for the service</param>
        /// <param name="service">Service name</param>
        /// <returns>Object of service started</returns>
        public static object StartService(Guid clsid, string service)
        {
            // The service is looked up on the current session by its class GUID. Reading
            // Context.Session creates the default context provider if none is held yet.
            object result = Context.Session.FindServiceByCLSID(clsid);
            if (result == null)
            {
                // A lookup that finds nothing is reported as a plain Exception naming the service,
                // not as a ContextException.
                throw new Exception(string.Format("Unable to start {0} service.", service));
            }

            return result;
        }

        /// <summary>
        /// Changes the status text to param value
        /// </summary>
        /// <param name="text">Text to be displayed on WorkSpace statusline, Windows status and taskbar displays this too.  
        /// Keep status message limited to 20 characters.
        /// </param>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static void StatusText(string text)
        {
            // Fires a local STATUS event on the session with the text as its payload.
            Context.SetStatus(text);
        }

        /// <summary>
        /// Gets a safe reference to the current VueCentric session
        /// </summary>
        /// <returns>Reference to the current VueCentric session</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static ICSS_Session VCSession()
        {
            // Every getter in this class reads Context on each call, so after ReleaseAll the next
            // call gets objects from a freshly built provider.
            return Context.Session;
        }

        /// <summary>
        /// Gets a safe reference to VIM
        /// </summary>
        /// <returns>Reference to VIM</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static IVIM VCVIM()
        {
            return Context.Vim;
        }

        /// <summary>
        /// Gets a safe reference to current encounter's patient
        /// </summary>
        /// <returns>Reference to CSS_Patient</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static ICSS_Patient VCPatient()
        {
            return Context.Patient;
        }

        /// <summary>
        /// Gets a safe reference to current user object
        /// </summary>
        /// <returns>Reference to CSS_User</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static ICSS_User VCUser()
        {
            return Context.User;
        }

        /// <summary>
        /// Gets a safe reference to the current encounter object
        /// </summary>
        /// <returns>Reference to CSS_Encounter</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static ICSS_Encounter VCEncounter()
        {
            return Context.Encounter;
        }

        /// <summary>
        /// Returns the current site reference
        /// </summary>
        /// <returns>Site CSS_Site Object</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static ICSS_Site VCSite()
        {
            return Context.Site;
        }

        /// <summary>
        /// Returns the server date/time as a FileMan date/time
        /// </summary>
        /// <returns>Server FM date/time value</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static double FMNow()
        {
            // The value is a FileMan date/time held as a double, not a DateTime.
            return Context.FMNow;
        }

        /// <summary>
        /// Returns the server date as a FileMan date/time with time set to 00:00:00
        /// </summary>
        /// <returns>Server FM date/time</returns>
        [Obsolete("Please use VcCommon's VueCentric.Context object instead")]
        public static double FMToday()
        {
            return Context.FMToday;
        }

        /// <summary>
        /// Releases all vcCommon objects
        /// </summary>
        public static void ReleaseAll()
        {
            // Caller lookup and logging are skipped when the release runs on the finalizer thread.
            // The context is released either way.
            if (!FinalizerThreadDetector.IsInFinalizerThread)
            {
                // The caller's declaring type and method name go into the log line, so the log
                // shows which component asked for the release.
                var callerInfo = Caller.MyCaller();
                LogService.Info(
                    $"Releasing VcCommon context COM objects at request of {callerInfo.Method.DeclaringType.FullName}.{callerInfo.Method.Name}");
            }

            // Disposes the current provider and clears it. Any later Context access builds a new
            // one.
            Context.ReleaseUnmanagedResources();
        }

        /// <summary>
        /// Calls an RPC and places the results into param 2
        /// </summary>
        /// <param name="rpcName">RPC Name</param>
        /// <param name="retList">List to add the response to</param>
        /// <param name="args">Arguments to be passed to the RPC</param>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static void CallRPCList(string rpcName, ArrayList retList, params object[] args)
        {
            // Results are added to the caller's retList rather than returned.
            RpcClient.CallList(rpcName, retList, args);
        }

        /// <summary>
        /// Calls an RPC and returns the result value as an integer
        /// </summary>
        /// <param name="rpcName">RPC Name</param>
        /// <param name="args">Arguments to be passed to the RPC</param>
        /// <returns>Returns the integer result of the call</returns>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static int CallRPCInt(string rpcName, params object[] args)
        {
            return RpcClient.CallInt(rpcName, args);
        }

        /// <summary>
        /// Calls an RPC and returns the result value as a string
        /// </summary>
        /// <param name="rpcName">RPC Name</param>
        /// <param name="args">Arguments to be passed to the RPC</param>
        /// <returns>Returns the string result of the call</returns>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static string CallRPCStr(string rpcName, params object[] args)
        {
            return RpcClient.CallString(rpcName, args);
        }

        /// <summary>
        /// Calls an RPC and returns relaue of 1 if result value is 1, 0 otherwise
        /// </summary>
        /// <param name="rpcName">RPC Name</param>
        /// <param name="args">Arguments to be passed to the RPC</param>
        /// <returns>Returns true/false depending on result being 0/1, false for all other values</returns>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static bool CallRPCBool(string rpcName, params object[] args)
        {
            return RpcClient.CallBool(rpcName, args);
        }

        /// <summary>
        /// Calls an RPC passing the results back to callback control through the background processing queue..
        /// </summary>
        /// <param name="rpcName">AsyncRPC Name</param>
        /// <param name="callback">Callback control for RPC</param>
        /// <param name="args">Arguments to be passed to the AsyncRPC</param>
        /// <returns>Returns a handle to the RPC for the callback control</returns>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static int CallRPCAsync(string rpcName, ICSS_SessionEvents callback, params object[] args)
        {
            // Only the callback's RPCCallback method is handed to RpcClient, so callback must not
            // be null. The returned handle is the value the callback later receives.
            return RpcClient.CallStringAsync(rpcName, args, callback.RPCCallback, null);
        }

        /// <summary>
        /// Calls an RPC without expecting a result.
        /// </summary>
        /// <param name="rpcName">RPC Name</param>
        /// <param name="args">Arguments to be passed to the RPC</param>
        [Obsolete("Please use VcCommon's VueCentric.RpcClient API instead")]
        public static void CallRPC(string rpcName, params object[] args)
        {
            // Uses the string call and discards the reply.
            RpcClient.CallString(rpcName, args);
        }
    }
}
