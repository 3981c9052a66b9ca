/*
 * Defines a pluggable log sink. Every entry reaches the sink through Log as a single LogRequest,
 * and PauseLogging is a read-write switch that callers can flip at runtime. OutputsTo,
 * CanOpenOutput and OpenOutput describe and expose any output kept somewhere other than a file.
 */
namespace FENLEVEL.VC.Common.Service.Logging
{
    public interface ILogger
    {
        /// <summary>
        /// Pauses Logging
        /// </summary>
        bool PauseLogging { get; set; }
        /// <summary>
        /// Other then file logging this will normally be empty
        /// </summary>
        string OutputsTo { get; }
        /// <summary>
        /// If the logger outputs to somewhere other then file
        /// this will allow administrators to view that data
        /// </summary>
        bool CanOpenOutput { get; }
        /// <summary>
        /// Desrciption of the logging type
        /// </summary>
        string Description { get; }
        /// <summary>
        /// Logs the data
        /// </summary>
        void Log(LogRequest request);
        /// <summary>
        /// Opens the log output
        /// </summary>
        void OpenOutput();
    }
}
