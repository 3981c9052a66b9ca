/*
 * Writes each entry to standard output in the same one-line format the other text outputs use. The
 * unrolled exception follows on new lines, then DataString when it is present. The text can only
 * be seen when the process's standard output is redirected somewhere.
 */
using System;
using FENLEVEL.VC.Common.Extensions;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    [Util.TypeDescription("Outputs messages to the standard output stream (stdout).")]
    [Util.SingleInstance]
    public class StdOutLogger : LoggerBase
    {
        public override string OutputsTo => "Standard Output stream (Stdout)";

        public override bool CanOpenOutput => false;

        public override string Description => "Logs messages to the standard output stream (stdout).\nThis can be retrieved by starting vim.exe with at least one command line argument and redirecting stdout to a file (eg \"vim.exe /trace > %localappdata%\\outfile.txt\")";

        public override void OpenOutput()
        {
        }

        protected override void Write(LogRequest request)
        {
            var output = $"{TimeStamp} {request.Level.Tag()} {GetTitle(request.Caller, request.Title)} - {request.Message}";
            // Unlike the debugger output, this output includes the exception text.
            if (request.Exception != null) output += "\n" + request.Exception.Unroll();

            Console.WriteLine(output);

            if (request.DataString != null) Console.WriteLine(request.DataString);
        }
    }
}
