/*
 * Process-wide debugging switches: IsDebugSession turns on debug logging and debug messages (on
 * from the start when a debugger is attached), EnableDebugErrorHandling is the debug error
 * handling option of the debug options screen. RegisterDispatcherExceptionHandler catches the
 * unhandled exceptions of one WPF dispatcher, shows (and so logs) them and marks them handled, until
 * UnregisterDispatcherExceptionHandler.
 */
using System.Diagnostics;
using System.Windows.Threading;
using FENLEVEL.VC.Common.Service.Message;

namespace FENLEVEL.VC.Common.Debugging
{
	public static class DebugUtil
	{
		/// <summary>
		/// The dispatcher the handler is registered with, held as object so that this class loads
		/// where WPF is not available.
		/// </summary>
		private static object _dispatcher;

		public static bool IsDebugSession { get; set; } = Debugger.IsAttached;

		public static bool EnableDebugErrorHandling { get; set; }

		public static bool EnableDispatcherExceptionHandler => _dispatcher != null;

		public static void RegisterDispatcherExceptionHandler(Dispatcher dispatcher)
		{
			UnregisterDispatcherExceptionHandler();
			dispatcher.UnhandledException += _dispatcherUnhandledException;
			_dispatcher = dispatcher;
		}

		public static void UnregisterDispatcherExceptionHandler()
		{
			if (_dispatcher is Dispatcher dispatcher)
				dispatcher.UnhandledException -= _dispatcherUnhandledException;
			_dispatcher = null;
		}

		private static void _dispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			MessageService.ErrorMessage("Unhandled exception on the UI dispatcher", e.Exception);
			e.Handled = true;
		}
	}
}
