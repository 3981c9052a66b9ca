/*
 * Code-behind for the add-logger dialog; it writes a debug log line, then loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using FENLEVEL.VC.Common.Service.Logging;

namespace FENLEVEL.VC.Common.Debugging.Views
{
	public partial class AddLoggerWindow
	{
		public AddLoggerWindow()
		{
			LogService.Debug("Creating AddLoggerWindow");
			InitializeComponent();
		}
	}
}
