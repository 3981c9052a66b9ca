/*
 * Acts as the shared base for outputs that append entries to a file under the machine-wide
 * application data folder. The path is worked out once, on the first read of LogLocation, from the
 * subclass tag and the current time. The writer opens on the first Write and creates the folder if
 * it is missing. Write formats the usual line plus the unrolled exception and DataString, and it
 * prints its own failures instead of throwing. Subclasses decide when to flush.
 */
using System;
using System.Diagnostics;
using System.IO;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Util;

namespace FENLEVEL.VC.Common.Service.Logging.Loggers
{
    public abstract class FileLoggerBase : LoggerBase, IDisposable
    {
        /// <summary>
        /// Null until the first Write opens it through _initialize.
        /// </summary>
        protected StreamWriter _writer;
        protected string _logLocation;
        protected abstract string _logFileTag { get; }

        /// <summary>
        /// Cached, so every later read and the writer use the same file even though the name
        /// contains a timestamp.
        /// </summary>
        public string LogLocation => _logLocation ?? (_logLocation = _getLogFilePath());

        public override bool CanOpenOutput => true;

        public override string OutputsTo => LogLocation;

        public override void OpenOutput()
        {
            // Starting a process on the .log path hands the file to the shell's default program
            // for that extension.
            var proc = new System.Diagnostics.Process();
            proc.StartInfo.FileName = LogLocation;
            proc.Start();
        }

        protected virtual void _ensureLogDir()
        {
            var path = Path.GetDirectoryName(LogLocation);

            if (Directory.Exists(path)) return;

            IoHelper.CreatePublicReadWriteDirectory(path);
        }

        protected virtual string _getLogFilePath()
        {
            var dir = _getLogFileDirectory();
            // Gives a name of the form Tag_yyyy-MM-dd_HH.mm.ss.fff.log; the time uses dots because
            // colons are not allowed in Windows file names.
            var filename = $"{_logFileTag}_{DateTime.Now:yyyy-MM-dd_HH.mm.ss.fff}.log";
            // Plain concatenation works because the directory string always ends with a backslash.
            return dir + filename;
        }

        protected virtual string _getLogFileDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\GARRALIN\\RPMSEHR\\Logs\\";
        }

        private void _initialize()
        {
            if (_writer == null)
            {
                _ensureLogDir();
                // AppendText adds to an existing file at this path rather than replacing it.
                _writer = File.AppendText(LogLocation);
            }
        }

        public virtual void Dispose()
        {
            try
            {
                _writer?.Dispose();
            }
            catch (Exception ex)
            {
                var msg = "Exception disposing " + GetType().Name + " - " + ex.Unroll();
                Debug.WriteLine(msg);
                Console.WriteLine(msg);
            }
        }

        protected override void Write(LogRequest request)
        {
            try
            {
                _initialize();

                var msg = $"{TimeStamp} {request.Level.Tag()} {GetTitle(request.Caller, request.Title)} - {request.Message}";

                // The unrolled exception goes on new lines after the message line.
                if (request.Exception != null) msg += $"\n{request.Exception.Unroll()}";

                _writer.WriteLine(msg);

                if (request.DataString != null) _writer.WriteLine(request.DataString);
            }
            catch (Exception ex)
            {
                // Failures are printed rather than logged through LogService, so a broken file
                // output does not feed errors back into the logging path.
                var msg = $"Exception writing {nameof(LogRequest)}: " + GetType().Name + " - " + ex.Unroll();
                Debug.WriteLine(msg);
                Console.WriteLine(msg);
            }
        }
    }
}
