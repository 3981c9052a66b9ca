/*
 * Stand-in for the EHR host's print service (vcPrint: vcPrintX / vcPrintXClass), which plug-ins
 * find through the host session by its class id. Format lays a report out as text: the title, the
 * header, the lines (wrapped to the width when one is given, split into pages of the given length
 * with the page-break text between them) and the footer. A header or footer of "@PATIENT" stands
 * for the current patient's name. Preview shows the formatted text in a plain read-only window,
 * modal or not, with a Print button when printing is allowed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CIA_CSS;
using CSS_Patient;

namespace vcPrint
{
	public interface vcPrintX
	{
		void Preview(string Text, string Title, string Header, string Footer, string PageBreak, int Width, bool AllowPrint, bool Modal);
		string Format(string Text, string Title, string Header, string Footer, string PageBreak, int Width, int PageLength);
	}

	[Guid("5E0B7C2A-3F1D-4C39-9A51-2B8E3D6F4A10")]
	[ProgId("vcPrint.vcPrintX")]
	public class vcPrintXClass : vcPrintX
	{
		public virtual string Format(string Text, string Title, string Header, string Footer, string PageBreak, int Width, int PageLength)
		{
			var lines = new List<string>();
			foreach (var line in (Text ?? "").Replace("\r\n", "\n").Split('\n'))
			{
				var rest = line;
				while (Width > 0 && rest.Length > Width)
				{
					lines.Add(rest.Substring(0, Width));
					rest = rest.Substring(Width);
				}
				lines.Add(rest);
			}

			var top = new List<string>();
			if (!string.IsNullOrEmpty(Title)) top.Add(Title);
			if (!string.IsNullOrEmpty(Header)) top.Add(_expand(Header));
			var bottom = string.IsNullOrEmpty(Footer) ? null : _expand(Footer);

			var pages = new List<string>();
			var size = PageLength > 0 ? PageLength : Math.Max(lines.Count, 1);
			for (int i = 0; i < lines.Count; i += size)
			{
				var page = new List<string>(top);
				page.AddRange(lines.GetRange(i, Math.Min(size, lines.Count - i)));
				if (bottom != null) page.Add(bottom);
				pages.Add(string.Join(Environment.NewLine, page));
			}
			return string.Join(Environment.NewLine + PageBreak + Environment.NewLine, pages);
		}

		public virtual void Preview(string Text, string Title, string Header, string Footer, string PageBreak, int Width, bool AllowPrint, bool Modal)
		{
			var text = this.Format(Text, Title, Header, Footer, PageBreak, Width, 0);
			var form = new Form { Text = Title, Width = 640, Height = 480, StartPosition = FormStartPosition.CenterParent };
			var box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9), Text = text };
			form.Controls.Add(box);
			if (AllowPrint)
			{
				var print = new Button { Text = "&Print", Dock = DockStyle.Bottom };
				print.Click += (s, e) => _print(Title, text);
				form.Controls.Add(print);
			}
			if (Modal)
				form.ShowDialog();
			else
				form.Show();
		}

		private static void _print(string title, string text)
		{
			var lines = text.Replace("\r\n", "\n").Split('\n');
			var next = 0;
			var font = new Font(FontFamily.GenericMonospace, 9);
			var document = new PrintDocument { DocumentName = title };
			document.PrintPage += (s, e) =>
			{
				var y = (float)e.MarginBounds.Top;
				while (next < lines.Length && y + font.GetHeight(e.Graphics) <= e.MarginBounds.Bottom)
				{
					e.Graphics.DrawString(lines[next++], font, Brushes.Black, e.MarginBounds.Left, y);
					y += font.GetHeight(e.Graphics);
				}
				e.HasMorePages = next < lines.Length;
			};
			document.Print();
		}

		private static string _expand(string text)
		{
			if (text != "@PATIENT")
				return text;
			var patient = new CSS_Server().Session.FindServiceByProgID("CSS_Patient.Patient") as ICSS_Patient;
			return patient?.Name ?? "";
		}
	}
}
