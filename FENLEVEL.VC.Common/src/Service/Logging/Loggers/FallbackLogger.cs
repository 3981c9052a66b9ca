/*
 * Acts as the last-resort output that LogService uses to report failures of the logging system
 * itself. Every entry goes to the console and the debugger. An entry reaches the file only in a
 * debug session, and only after the user agrees in a one-time prompt whose answer is kept for the
 * life of the process. Fallback files from earlier runs are shredded when the instance is
 * constructed, and an empty file is deleted on dispose.
 */
using System;
using System.Diagnostics;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Util;
using FENLEVEL.VC.Common.Debugging;
using FENLEVEL.VC.Common.Service.Message;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    internal class FallbackLogger : FileLoggerBase
    {
        /// <summary>
        /// Null until the user is first asked; after that it holds true or false for the rest of
        /// the process, so the prompt appears at most once.
        /// </summary>
        private bool? _hasFileWriteAuthorization;

        public override string Description =>
            "This is a 'fallback' log which is used when an element of the logging system encounters an issue. " +
            "This handles situations where the standard logging system cannot log an issue because the issue is with an element of the logging system.";

        protected override string _logFileTag => "FallbackLog";

        private bool HasFileWriteAuthorization
        {
            get
            {
                if (!_hasFileWriteAuthorization.HasValue)
                {
                    // The question is asked on the first attempt to write to the file, not at
                    // construction, so users who never hit a logging error are never prompted.
                    var result = MessageService.Ask(
                        "An internal logging error has occurred.\n" +
                        $"The fallback log location is:\n{LogLocation}" +
                        "\n\nCan the error be written to this file on the hard drive? If allowed to write, the log file may contain PII or PHI and will be safely deleted the next time EHR is launched." +
                        "\n\nIF YOU ARE NOT CURRENTLY WORKING WITH GARRALIN SUPPORT, CLICK 'NO'!",
                        QuestionType.YesNo,
                        "Permission to write log file",
                        true);

                    // Any answer other than Yes counts as a refusal.
                    _hasFileWriteAuthorization = result == InteractionResult.Yes;
                }

                return _hasFileWriteAuthorization.Value;
            }
        }

        public FallbackLogger()
        {
            _purgeExistingLogs();
        }

        protected override void Write(LogRequest request)
        {
            try
            {
                var output = $"{TimeStamp} {request.Level.Tag()} {GetTitle(request.Caller, request.Title)} - {request.Message}";
                Console.WriteLine(output);
                Debug.WriteLine(output);

                // The debug-session check comes first, so outside a debug session the &&
                // short-circuits, no prompt is shown and nothing touches the disk.
                if (DebugUtil.IsDebugSession && HasFileWriteAuthorization)
                {
                    // The base class writes the message, exception and DataString. The flush puts
                    // the entry on disk right away instead of leaving it in the writer's buffer.
                    base.Write(request);

                    _writer.Flush();
                }
            }
            catch (Exception ex)
            {
                // Failures here are only printed and never sent back to LogService, so a broken
                // fallback cannot trigger another fallback report.
                var msg = "Failed to write to fallback log: " + ex.Unroll();

                Console.WriteLine(msg);
                Debug.WriteLine(msg);
            }
        }

        private void _purgeExistingLogs()
        {
            var dir = _getLogFileDirectory();

            if (!System.IO.Directory.Exists(dir)) return;

            // Matches every file whose name starts with the tag, which covers all earlier fallback
            // logs in the shared log folder. The current instance has not yet created its own file
            // at this point.
            var files = System.IO.Directory.GetFiles(dir, _logFileTag + "*");

            foreach (var file in files)
            {
                try
                {
                    IoHelper.Shred(file, 20);
                }
                catch (Exception ex)
                {
                    // A failed shred is reported through the normal LogService path, and the loop
                    // continues with the next file.
                    LogService.Error("Failed to shred file '" + file + "'", ex);
                }
            }
        }

        public override void Dispose()
        {
            // The writer is closed first, so the file is no longer held open when it is checked
            // and deleted.
            base.Dispose();

            try
            {
                // If nothing was ever written, reading LogLocation here builds a new timestamped
                // path for a file that does not exist, and the check is false.
                if (System.IO.File.Exists(LogLocation))
                {
                    var file = new System.IO.FileInfo(LogLocation);

                    // Only an empty file is removed; a file with entries stays until the purge at
                    // the next start.
                    if (file.Length == 0) file.Delete();
                }
            }
            catch (Exception ex)
            {
                var msg = "Exception while checking and deleting file: " + ex.Unroll();
                Debug.WriteLine(msg);
                Console.WriteLine(msg);
            }
        }
    }
}
