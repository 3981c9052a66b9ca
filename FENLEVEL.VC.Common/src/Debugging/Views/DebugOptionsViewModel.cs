/*
 * Backs the debug options screen by reading and writing static settings on DebugUtil and
 * PerformanceTrack, so changes apply process-wide and outlive the screen. It also keeps a list of
 * LogService loggers. The add-logger dialog adds entries through its callback, and delete removes
 * them from both the service and the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Licensing;
using FENLEVEL.VC.Common.Performance;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.UI;
using FENLEVEL.VC.Common.Util;


namespace FENLEVEL.VC.Common.Debugging.Views
{
	public class DebugOptionsViewModel: ViewModelBase
	{
		public bool DebugEnabled
		{
			get { return DebugUtil.IsDebugSession; }
			set { DebugUtil.IsDebugSession = value; NotifyPropertyChanged("DebugEnabled"); }
		}
		public bool DebugErrorHandlingEnabled
		{
			get { return DebugUtil.EnableDebugErrorHandling; }
			set { DebugUtil.EnableDebugErrorHandling = value; NotifyPropertyChanged("DebugErrorHandlingEnabled"); }
		}
		public bool DispatcherExceptionHandlingEnabled
		{
			get { return DebugUtil.EnableDispatcherExceptionHandler; }
			set
			{
				// The handler is registered with the dispatcher of whichever thread runs this
				// setter.
				if (value) DebugUtil.RegisterDispatcherExceptionHandler(Dispatcher.CurrentDispatcher);
				else DebugUtil.UnregisterDispatcherExceptionHandler();
				
				LogService.Debug($"Setting {nameof(DispatcherExceptionHandlingEnabled)} = {value}");
				NotifyPropertyChanged("DispatcherExceptionHandlingEnabled");
			}
		}
		public bool EnablePerformanceTraceLogging
		{
			get { return PerformanceTrack.EnablePerformanceLogging; }
			set { PerformanceTrack.EnablePerformanceLogging = value; LogService.Debug($"Setting {nameof(EnablePerformanceTraceLogging)} = {value}"); NotifyPropertyChanged("EnablePerformanceTraceLogging"); }
		}
		public LogEvent PerformanceTraceTrigger
		{
			get { return PerformanceTrack.LogTrigger; }
			set { PerformanceTrack.LogTrigger = value; LogService.Debug($"Setting {nameof(PerformanceTraceTrigger)} = {value}"); NotifyPropertyChanged("PerformanceTraceTrigger"); }
		}
		public ObservableCollection<LoggerInfoViewModel> ActiveLoggers
		{
			get
			{
				// Filled from LogService once, on first read; after that it changes only through
				// _insertLogger and the delete command.
				return _activeLoggers
					?? (_activeLoggers = LogService.GetLoggerInfo().AsObservable());
			}
		}

		private ObservableCollection<LoggerInfoViewModel> _activeLoggers;

		private void _insertLogger(LoggerInfoViewModel logger)
		{
			ActiveLoggers.Add(logger);
		}

		public ICommand AddLoggerCommand { get {
			return GetCommand("AddLoggerCommand",
				() => {
						AddLoggerWindow dlg = new AddLoggerWindow();
						// Passing _insertLogger as the callback makes a saved logger appear in
						// ActiveLoggers; setting the view model's Owner to the dialog lets its
						// commands close it.
						AddLoggerVm viewModel = new AddLoggerVm(_insertLogger);
						dlg.DataContext = viewModel;
						dlg.Owner = Owner;
						viewModel.Owner = dlg;
						dlg.ShowDialog();
					},
					() => true); } }

		public ICommand CloseCommand { get {
			return GetCommand("CloseCommand",
				() => { Owner?.Close(); }, // ok
				() => true); } }

		public ICommand DeleteLoggerCommand { get {
			return GetCommand("DeleteLoggerCommand",
				(object x) => {
						LoggerInfoViewModel logger = x as LoggerInfoViewModel;
						// The logger is removed from the service before it leaves the displayed
						// list.
						logger.RemoveFromLoggerService();
						ActiveLoggers.Remove(logger);
				},
				() => true
			); } }

		public ICommand ViewLicenseInfoCommand { get {
			return GetCommand("ViewLicenseInfoCommand",
				() => LicenseInfoService.ShowLicenseInfo(Owner),
				() => true); } }
		
	}
}
