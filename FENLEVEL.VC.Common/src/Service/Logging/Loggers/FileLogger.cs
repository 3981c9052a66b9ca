/*
 * Appends each entry to a timestamped file tagged EhrFileLog in the shared log folder. It flushes
 * after every write so the file stays current for crash diagnosis or for support. Building the
 * path, opening the file and formatting entries all come from FileLoggerBase.
 */
using System;
using FENLEVEL.VC.Common.Extensions;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    [Util.TypeDescription("Outputs log messages to a file in the AppData directory. " +
                          "Please be aware that this file may contain PII/PHI, depending on the actions taken after the logger is added.")]
    [Util.SingleInstance]
    public class FileLogger : FileLoggerBase, IDisposable
    {
        protected override string _logFileTag => "EhrFileLog";

        public override string OutputsTo => LogLocation;

        public override bool CanOpenOutput => true;

        public override string Description => "Outputs log messages to a file in the AppData directory. " +
                                              "This is helpful when diagnosing an application crash or for submitting to support.\nPlease be aware that this file may contain PII/PHI.";

        protected override void Write(LogRequest request)
        {
            base.Write(request);

            // Flushing after every entry costs speed but keeps the latest entries on disk if the
            // process dies.
            _writer.Flush();
        }
    }
}
