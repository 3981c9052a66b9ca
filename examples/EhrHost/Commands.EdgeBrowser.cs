/*
 * EhrHost command for EdgeBrowserComponent (006): the host's part for its COM control HostControl
 * (ProgId BEHEHR.EdgeBrowser). A form creates the control and sets its properties as the host
 * does; the control then shows the browser. Under Mono creating it stops at the first WPF type
 * (ElementHost), which is printed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EdgeBrowserComponent;

namespace EhrHost
{
	internal static class EdgeBrowserCommands
	{
		[HostCommand("edge-browser", "EdgeBrowserComponent: a form with HostControl; args: [address] [ie] [size:N] [text] [notoolbar]")]
		private static void OpenBrowser(string[] args)
		{
			Program.Show("HostControl", () => _open(args));
		}

		private static string _open(string[] args)
		{
			string size = args.FirstOrDefault(a => a.StartsWith("size:"));
			var browser = new HostControl { Dock = DockStyle.Fill };
			browser.ButtonSize = size == null ? 30 : double.Parse(size.Substring(5), CultureInfo.InvariantCulture);
			browser.HideButtonText = !args.Contains("text");
			browser.HideToolbar = args.Contains("notoolbar");
			browser.Website = args.FirstOrDefault(a => a != "ie" && a != "text" && a != "notoolbar" && !a.StartsWith("size:")) ?? "about:blank";
			browser.IeMode = args.Contains("ie");

			var form = new Form { Text = "Edge Browser", Width = 1000, Height = 700 };
			form.Controls.Add(browser);
			form.FormClosed += (s, e) => browser.Dispose();
			form.Show(Program.Window);
			return $"shown: Website {browser.Website}, IeMode {browser.IeMode}, ButtonSize {browser.ButtonSize}, HideButtonText {browser.HideButtonText}, HideToolbar {browser.HideToolbar}";
		}
	}
}
