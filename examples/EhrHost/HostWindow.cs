/*
 * The EHR host's window: shows the current patient, encounter and user, and the status text the
 * plug-ins send (the session's STATUS event). Context changes (CONTEXT.PATIENT, CONTEXT.ENCOUNTER)
 * refresh it; each event it receives is also written to the console.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CIA_CSS;

namespace EhrHost
{
	public class HostWindow : Form, ICSS_SessionEvents
	{
		private readonly CSS_SessionClass _session;
		private readonly Label _context = new Label { Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericSansSerif, 10) };
		private readonly StatusStrip _status = new StatusStrip();
		private readonly ToolStripStatusLabel _statusText = new ToolStripStatusLabel("Ready");

		public HostWindow(CSS_SessionClass session)
		{
			_session = session;
			Text = "EHR host";
			ClientSize = new Size(420, 120);
			_status.Items.Add(_statusText);
			Controls.Add(_context);
			Controls.Add(_status);
			foreach (var name in new[] { "STATUS", "CONTEXT.PATIENT", "CONTEXT.ENCOUNTER" })
				session.EventSubscribe(name, this);
			_showContext();
		}

		private void _showContext()
		{
			_context.Text = $"Patient: {_session.Patient.Name} ({_session.Patient.Handle})\n" +
				$"Visit: {_session.Encounter.VisitID}  Provider: {_session.Encounter.ProviderName}\n" +
				$"User: {_session.User.Handle}  Site: {_session.Site.LongName}";
		}

		public void EventCallback(string EventType, string EventStub)
		{
			Console.WriteLine($"[host] event {EventType}: {EventStub}");
			if (EventType == "STATUS")
				_statusText.Text = EventStub;
			else
				_showContext();
		}

		public void RPCCallback(int Handle, string Data)
		{
		}

		public void RPCCallbackError(int Handle, int ErrorCode, string ErrorText)
		{
		}
	}
}
