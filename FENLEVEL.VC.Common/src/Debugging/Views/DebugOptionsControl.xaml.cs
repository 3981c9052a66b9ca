/*
 * Code-behind for the debug options user control; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENLEVEL.VC.Common.Debugging.Views
{
	/// <summary>
	/// Interaction logic for DebugOptionsControl.xaml
	/// </summary>
	public partial class DebugOptionsControl : UserControl
	{
		public DebugOptionsControl()
		{
			InitializeComponent();
		}
	}
}
