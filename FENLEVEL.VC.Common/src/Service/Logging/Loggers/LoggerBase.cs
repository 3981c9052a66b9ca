/*
 * Serves as the common base for outputs. Log is the public entry and calls the subclass Write only
 * while the logger is neither paused nor terminated. Pausing and resuming each write a marker
 * entry through Write directly before the flag changes. The class also supplies the shared
 * timestamp format, title formatting and a stack walk for finding a caller.
 */
using System;
using System.Diagnostics;
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Message;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    [DebuggerDisplay("{OutputsTo} - Paused: {PauseLogging}")]
    public abstract class LoggerBase : ILogger
    {
        bool _pauseLogging;
        protected readonly string NL = Environment.NewLine;
        /// <summary>
        /// Subclasses set this to stop output for good; PauseLogging then reads true whatever
        /// _pauseLogging holds.
        /// </summary>
        protected bool _terminateLogging;

        public abstract string OutputsTo { get; }

        public abstract bool CanOpenOutput { get; }

        public abstract string Description { get; }

        protected abstract void Write(LogRequest request);

        public abstract void OpenOutput();

        protected string TimeStamp => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public bool PauseLogging
        {
            get => _pauseLogging || _terminateLogging;
            set
            {
                if (value)
                {
                    // The marker goes through Write, which bypasses the pause check in Log, so it
                    // is sent even if the logger was already paused.
                    if (!_terminateLogging)
                        Write(LogRequest.Debug(Caller.MyCaller() ,
                            $"Pausing Logging: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}", "Logging Paused"));
                }
                else
                {
                    if (!_terminateLogging)
                        Write(LogRequest.Debug(Caller.MyCaller(),
                            $"Resuming Logging: {DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}", "Logging Resumed"));
                }

                // Assigned after the marker. While _terminateLogging is set, assigning false still
                // leaves PauseLogging reading true.
                _pauseLogging = value;
            }
        }

        public void Log(LogRequest request)
        {
            if (!PauseLogging) Write(request);
        }

        protected string _getExceptionText(Exception ex)
        {
            return ex != null ? ex.Unroll().Trim() : string.Empty;
        }

        protected Caller GetCaller()
        {
            // Starts at frame 2 and walks outward past every frame whose declaring type is a
            // LoggerBase or an IMessageService, so the entry is credited to the first method
            // outside the logging and message code.
            var i = 2;
            StackFrame stackFrame;

            bool rejectSf;
            do
            {
                stackFrame = new StackFrame(i++);
                rejectSf = typeof(LoggerBase).IsAssignableFrom(stackFrame.GetMethod().DeclaringType) ||
                          typeof(IMessageService).IsAssignableFrom(stackFrame.GetMethod().DeclaringType);
            } while (rejectSf);

            return new Caller(stackFrame);
        }

        protected string GetTitle(LogRequest request) => GetTitle(request.Caller, request.Title);

        /// <summary>
        /// A null title becomes the caller text. Otherwise newlines, spaces, tabs and dashes are
        /// trimmed from both ends, so "- Saved -\n" becomes "Saved".
        /// </summary>
        protected string GetTitle(Caller caller, string title) =>
            title == null ? (string)caller : title.Trim('\n', '\r', ' ', '\t', '-');
    }
}
