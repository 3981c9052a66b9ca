/*
 * Wraps one registered logger for display and control in the UI. It exposes the logger's type,
 * output and description, lets Paused be toggled with change notification, and can open the output
 * or remove exactly this logger instance from LogService.
 */
using System;
using System.Windows.Input;
using FENLEVEL.VC.Common.UI;

namespace FENLEVEL.VC.Common.Service.Logging
{
    public class LoggerInfoViewModel : ViewModelBase
    {
        private readonly ILogger _logger;
        private string _description;

        public LoggerInfoViewModel(ILogger logger)
        {
            _logger = logger;
        }

        public Type LoggerType => _logger.GetType();

        public bool Paused
        {
            get => _logger.PauseLogging;
            set
            {
                _logger.PauseLogging = value;
                NotifyPropertyChanged("Paused");
            }
        }

        public string OutputsTo => _logger.OutputsTo;

        public bool CanOpenOutput => _logger.CanOpenOutput;

        /// <summary>
        /// Built on first read and then cached, so later changes to the logger's output or
        /// description text are not picked up.
        /// </summary>
        public string Description => _description ?? (_description = "Output: " + _logger.OutputsTo + "\n\n" +
                                                                     _logger.Description);

        public void RemoveFromLoggerService()
        {
            LogService.Debug(Caller.MyCaller(), "Removing logger " + _logger.GetType().Name + " from service.",
                "Removing Logger");
            // Matches by reference, so only this instance is removed and other loggers of the same
            // type stay registered.
            LogService.RemoveLoggers(x => ReferenceEquals(x, _logger));
        }

        /// <summary>
        /// The command calls OpenOutput on the wrapped logger and is enabled only while
        /// CanOpenOutput is true.
        /// </summary>
        public ICommand OpenOutputCommand =>
            GetCommand("OpenOutputCommand", () => _logger.OpenOutput(), () => CanOpenOutput);
    }
}
