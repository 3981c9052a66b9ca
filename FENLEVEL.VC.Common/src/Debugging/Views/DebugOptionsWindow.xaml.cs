/*
 * Code-behind for the debug options window; it loads its markup, joins a new DebugOptionsViewModel
 * (owned by this window, so its Close, Add Logger and Licenses commands use it) and then writes a
 * debug log line on creation.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using FENLEVEL.VC.Common.Service.Logging;


namespace FENLEVEL.VC.Common.Debugging.Views
{
	/// <summary>
	/// Interaction logic for DebugOptionsWindow.xaml
	/// </summary>
	public partial class DebugOptionsWindow: Window
	{
		public DebugOptionsWindow()
		{
			InitializeComponent();
			DataContext = new DebugOptionsViewModel { Owner = this };
			LogService.Debug("Creating DebugOptionsWindow");
		}
	}
}
