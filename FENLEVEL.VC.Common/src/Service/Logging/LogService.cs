/*
 * Serves as the static entry point for all logging. Each Info, Warn, Error or Debug call builds a
 * LogRequest and hands it to one shared BackgroundLogger, which holds the registered outputs. A
 * separate FallbackLogger receives reports about failures inside the logging system itself.
 * Overloads without a Caller capture one through MyCaller and forward to the overload that takes a
 * Caller. The debug-family methods return before doing any work unless DebugUtil reports a debug
 * session.
 */
using System;
using System.Collections.Generic;
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging.Loggers;
using JetBrains.Annotations;

namespace FENLEVEL.VC.Common.Service.Logging
{
    public static class LogService
    {
        /// <summary>
        /// Both instances are created when the class is first used. FallbackLogger's constructor
        /// shreds fallback files from earlier runs at that moment.
        /// </summary>
        private static readonly BackgroundLogger _logHandler = new BackgroundLogger();
        private static readonly FallbackLogger _fallbackLogger = new FallbackLogger();

        public static void AddLogger<T>(bool exclusive = false) where T : ILogger
        {
            _logHandler.AddLogger<T>(exclusive);
        }

        public static void AddLogger(ILogger logger)
        {
            _logHandler.AddLogger(logger);
        }

        public static void RemoveLoggers<T>() where T : ILogger
        {
            _logHandler.RemoveLoggers<T>();
        }

        /// <summary>
        /// Removes every registered logger for which the predicate returns true.
        /// LoggerInfoViewModel passes a reference check so that only one instance is removed.
        /// </summary>
        public static void RemoveLoggers(Func<ILogger, bool> shouldRemove)
        {
            _logHandler.RemoveLoggers(shouldRemove);
        }

        public static List<LoggerInfoViewModel> GetLoggerInfo()
        {
            return _logHandler.GetActiveLoggerInfo();
        }

        public static void Info([NotNull] string message, string title = null)
        {
            // Inside MyCaller, frame 2 is the method that called Info, so the entry is credited to
            // that code and not to LogService.
            var caller = Caller.MyCaller();

            Info(caller, message, title);
        }

        public static void Info([NotNull] Caller caller, [NotNull] string message, string title = null)
        {
            _logHandler.Log(LogRequest.Info(caller, message, title));
        }

        public static void Warn([NotNull] string message, string title = null)
        {
            var caller = Caller.MyCaller();

            Warn(caller, message, title);
        }

        public static void Warn(Caller caller, [NotNull] string message, string title = null)
        {
            _logHandler.Log(LogRequest.Warn(caller, message, title));
        }

        public static void Error(string message, Exception ex = null, string title = null)
        {
            var caller = Caller.MyCaller();

            Error(caller, message, ex, title);
        }

        public static void Error(string message, string title = null)
        {
            var caller = Caller.MyCaller();

            Error(caller, message, null, title);
        }

        public static void Error(Caller caller, string message, Exception ex = null, string title = null)
        {
            _logHandler.Log(LogRequest.Error(caller, message, title, ex));
        }

        public static void Error(Exception ex, string title = null)
        {
            var caller = Caller.MyCaller();

            Error(caller, ex, title);
        }

        public static void Error([NotNull] Caller caller, [NotNull] Exception ex, string title = null)
        {
            // Passes string.Empty as the message, so text outputs show the title and a dash with
            // nothing after it, followed by the unrolled exception.
            _logHandler.Log(LogRequest.Error(caller, string.Empty, title, ex));
        }

        public static void Debug(string message, string title = null)
        {
            // Checked before MyCaller so that outside a debug session no stack frame is captured.
            if (!DebugUtil.IsDebugSession) return;

            var caller = Caller.MyCaller();

            Debug(caller, message, title);
        }

        public static void Debug(Caller caller, string message, string title = null)
        {
            // Checked again because code that already holds a Caller calls this overload directly
            // and skips the check above.
            if (!DebugUtil.IsDebugSession) return;

            _logHandler.Log(LogRequest.Debug(caller, message, title));
        }

        public static void DebugCustom(string customLevel, Caller caller, string message, string title = null)
        {
            if (!DebugUtil.IsDebugSession) return;

            // The customLevel string is stored on the request; VcTraceLogger uses it as the trace
            // level name.
            _logHandler.Log(LogRequest.DebugCustom(customLevel, caller, message, title));
        }


        public static void DebugError(string message, Exception ex = null, string title = null)
        {
            if (!DebugUtil.IsDebugSession) return;

            var caller = Caller.MyCaller();

            DebugError(caller, message, ex, title);
        }

        public static void DebugError(Caller caller, string message, Exception ex = null, string title = null)
        {
            if (!DebugUtil.IsDebugSession) return;

            _logHandler.Log(LogRequest.DebugError(caller, message, title, ex));
        }

        public static void DebugObject(object data, string title = null)
        {
            if (!DebugUtil.IsDebugSession) return;

            var caller = Caller.MyCaller();

            DebugObject(caller, data, title);
        }

        public static void DebugObject(Caller caller, object data, string title = null)
        {
            if (!DebugUtil.IsDebugSession) return;

            // Builds a Debug-level request with a null message and puts the object in DataObject
            // rather than in Message.
            _logHandler.Log(LogRequest.DebugObject(caller, title, data));
        }

        /// <summary>
        ///     This is the __LAST__ place you can write a log; after this, there is no other logger available. If you are using
        ///     this method, please be sure you have a legitimate reason for using it.
        /// </summary>
        internal static void FallbackLog(LogRequest request, ILogger faulting, Exception ex)
        {
            // Indents every line of the request text with a tab so that it nests under the heading
            // line; for example "A\nB" becomes "\tA\n\tB".
            var requeststring = "\t" + string.Join("\n\t", request.ToString().Split('\n'));
            // Names the logger type that threw, so the fallback entry shows which output failed.
            var msg = "Exception in " + faulting.GetType().Name + " while logging request:\n" + requeststring;

            // Goes straight to the fallback logger and not through _logHandler, so a failing
            // output never receives the report of its own failure. The logger's exception travels
            // as the request's exception, and the null title defaults to the caller text.
            _fallbackLogger.Log(LogRequest.DebugError(Caller.MyCaller(), msg, null, ex));
        }

        /// <summary>
        /// MyCaller's frame 2 is the code that called this overload, which is then credited with
        /// the entry.
        /// </summary>
        internal static void FallbackLog(string message, string title = null, Exception ex = null) 
            => FallbackLog(Caller.MyCaller(), message, title, ex);

        internal static void FallbackLog(Caller caller, string message, string title = null, Exception ex = null)
        {
            _fallbackLogger.Log(LogRequest.DebugError(caller, message, title, ex));
        }
    }
}
