/*
 * Writes each entry as one line to the debugger output through Debug.WriteLine, then writes
 * DataString when it is present. Debug.WriteLine is marked Conditional("DEBUG"), so these calls
 * are compiled out of builds that lack the DEBUG symbol.
 */
using System.Diagnostics;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    [Util.TypeDescription("This logger outputs messages to the debugger output stream.")]
    [Util.SingleInstance]
    public class DebuggerOutputLogger : LoggerBase
    {
        public override string OutputsTo => "Debugger output.";

        public override string Description => "This logger outputs messages to the debugger output stream.";

        public override bool CanOpenOutput => false;

        public override void OpenOutput()
        {
        }

        protected override void Write(LogRequest request)
        {
            // The line holds the timestamp, level tag, title and message. Unlike the stdout and
            // file outputs, the exception is not written.
            var output = $"{TimeStamp} {request.Level.Tag()} {GetTitle(request.Caller, request.Title)} - {request.Message}";
            Debug.WriteLine(output);

            if (request.DataString != null) Debug.WriteLine(request.DataString);
        }
    }
}
