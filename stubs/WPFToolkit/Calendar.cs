/*
 * Stand-in for the WPF Toolkit's calendar (assembly WPFToolkit, Microsoft.Windows.Controls), which
 * is not served: the toolkit's Calendar hands on to WPF's own Calendar, looking and behaving as it
 * does, and the toolkit's XML namespace maps to these types. WPF's own calendar is drawn by WPF's
 * CalendarItem, which is sealed, so the toolkit's CalendarItem below is never the one holding the
 * mouse: the Calendar itself releases a capture its CalendarItem keeps after a click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls.Primitives")]

namespace Microsoft.Windows.Controls
{
	public class Calendar : System.Windows.Controls.Calendar
	{
		static Calendar()
		{
			// Use WPF's own calendar style and template.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Calendar), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.Calendar)));
		}

		protected override void OnPreviewMouseUp(MouseButtonEventArgs e)
		{
			base.OnPreviewMouseUp(e);
			if (Mouse.Captured is System.Windows.Controls.Primitives.CalendarItem)
				Mouse.Capture(null);
		}
	}
}

namespace Microsoft.Windows.Controls.Primitives
{
	/// <summary>The toolkit's month view inside a Calendar.</summary>
	public class CalendarItem : Control
	{
	}
}
