/*
 * Carries one log entry from LogService to the outputs: its level, the Caller it is credited to,
 * message, title, an optional exception, a custom level name and attached data. Requests can only
 * be built through the static factories, one per kind of entry. The factories all run through the
 * private constructor, so every request gets a Caller and a Title when it is created.
 */
using System;
using System.Text;
using FENLEVEL.VC.Common.Extensions;

namespace FENLEVEL.VC.Common.Service.Logging
{
    public class LogRequest
    {
        public LogLevel Level { get; set; }
        public Caller Caller { get; set; }
        public string Message { get; set; }
        public string Title { get; set; }
        public Exception Exception { get; set; }
        public string CustomDebugLevel { get; set; }
        public object DataObject { get; set; }
        public string DataString { get; set; }

        private LogRequest(LogLevel level, Caller caller, string message, string title = null,
            Exception ex = null, object data=null)
        {
            // A null caller throws here, before any output sees the request, because Title and
            // every output's formatting depend on it.
            Caller = caller ?? throw new ArgumentNullException(nameof(caller));
            Level = level;
            Message = message;
            // A missing title becomes the caller text through the implicit string conversion, for
            // example "[App]:App.Main.Load".
            Title = title ?? Caller;
            Exception = ex;
            DataObject = data;
        }

        /// <summary>
        /// Chains to the main constructor with the DebugCustom level and then records the custom
        /// level name.
        /// </summary>
        private LogRequest(string customDebugLevel, Caller caller, string message, string title = null)
                    : this(LogLevel.DebugCustom, caller, message, title)
        {
            CustomDebugLevel = customDebugLevel;
        }

        public static LogRequest Info(Caller caller, string message, string title) => new LogRequest(LogLevel.Info, caller, message, title);

        public static LogRequest Warn(Caller caller, string message, string title) => new LogRequest(LogLevel.Warn, caller, message, title);

        public static LogRequest Error(Caller caller, string message, string title, Exception ex) =>
            new LogRequest(LogLevel.Error, caller, message, title, ex);

        public static LogRequest Debug(Caller caller, string message, string title) => new LogRequest(LogLevel.Debug, caller, message, title);

        public static LogRequest DebugCustom(string customDebugLevel, Caller caller, string message, string title) => new LogRequest(customDebugLevel, caller, message, title);

        public static LogRequest DebugError(Caller caller, string message, string title, Exception ex) => 
            new LogRequest(LogLevel.DebugError, caller, message, title, ex);

        /// <summary>
        /// Uses the Debug level rather than a level of its own and passes a null message, so text
        /// outputs print nothing after the dash.
        /// </summary>
        public static LogRequest DebugObject(Caller caller, string title, object data) => new LogRequest(LogLevel.Debug, caller, null, title, data: data);

        /// <summary>
        /// Builds a multi-line description that FallbackLog indents. DataObject and DataString are
        /// left out, and the custom level line appears only when a custom level was set.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendLine($"{nameof(LogLevel)}: {Level}");

            if (CustomDebugLevel != null) result.AppendLine("CustomDebugLevel: " + CustomDebugLevel);

            result.AppendLine($"{nameof(Caller)}: {Caller}");

            result.AppendLine("Title: " + Title);
            result.AppendLine("Message: " + Message);

            if (Exception != null) result.AppendLine("Exception: " + Exception.Unroll());

            return result.ToString();
        }
    }
}
