/*
 * Stand-in for the EHR host's session COM library (CIA_CSS): the session interfaces, its event
 * interfaces and delegates as the code calls them, and CSS_SessionClass, the one session of the
 * host process, which CSS_Server/CSS_ServerClass hand out through Session.
 *
 * CSS_SessionClass keeps its state in plain members: named parameters, registered objects and
 * services, event subscribers, traces, and the current patient, encounter, site and user. Every
 * server call goes through CallRPC (the typed CallRPC* methods and CallRPCAsync convert its text),
 * which sends it to the RPMS stand-in server through the broker client stand-in (stubs/BMXNet); the
 * server's address comes from RPMS_SERVER ("127.0.0.1:port") and the sign-on codes from RPMS_SIGNON
 * ("namespace;access code;verify code"), environment variables or application settings of those names;
 * the session connects on its first call. A list parameter goes as one field, its lines joined by
 * LF; a list reply comes back as comma text. SetPatient, SetEncounter, SetUser and SetSite (the
 * host's part) look the context up on the server; a patient or encounter change fires
 * CONTEXT.PATIENT or CONTEXT.ENCOUNTER. Remote events go through the server, which the session
 * polls for the events it subscribed to.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using IndianHealthService.BMXNet;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace CIA_CSS
{
	public enum EnumCCOWState
	{
		Disabled = 0,
		Joined = 1,
		Suspended = 2
	}

	public delegate void ICSS_SessionEvents_RPCCallbackEventHandler(int Handle, string Data);
	public delegate void ICSS_SessionEvents_RPCCallbackErrorEventHandler(int Handle, int ErrorCode, string ErrorText);
	public delegate void ICSS_SessionEvents_EventCallbackEventHandler(string EventType, string EventStub);

	/// <summary>Callback interface: receives subscribed events and the results of asynchronous calls.</summary>
	public interface ICSS_SessionEvents
	{
		void EventCallback(string EventType, string EventStub);
		void RPCCallback(int Handle, string Data);
		void RPCCallbackError(int Handle, int ErrorCode, string ErrorText);
	}

	public interface ICSS_SessionEvents_Event
	{
		event ICSS_SessionEvents_RPCCallbackEventHandler RPCCallback;
		event ICSS_SessionEvents_RPCCallbackErrorEventHandler RPCCallbackError;
		event ICSS_SessionEvents_EventCallbackEventHandler EventCallback;
	}

	public interface ICSS_Session
	{
		object get_Param(string name);
		void set_Param(string name, object value);
		bool Connect(string HostName);
		void Disconnect();
		bool CCOWJoin();
		void CCOWLeave();
		string CallRPCList(string RPCName, object Params);
		string CallRPCText(string RPCName, object Params);
		string CallRPCStr(string RPCName, object Params);
		int CallRPCInt(string RPCName, object Params);
		bool CallRPCBool(string RPCName, object Params);
		DateTime CallRPCDate(string RPCName, object Params);
		int CallRPCAsync(string RPCName, object Params, ICSS_SessionEvents CallBack, bool PlainText);
		void CallRPCAbort(int Handle);
		void RegisterObject(object ObjRef);
		void UnregisterObject(object ObjRef);
		string ReplaceParams(string Source);
		object FindObjectByCLSID(Guid CLSID, object Last);
		object FindObjectByProgID(string ProgID, object Last);
		object FindObjectByIID(Guid IID, object Last);
		object FindServiceByCLSID(Guid CLSID);
		object FindServiceByProgID(string ProgID);
		void EventSubscribe(string EventType, ICSS_SessionEvents CallBack);
		void EventUnsubscribe(string EventType, ICSS_SessionEvents CallBack);
		void EventFireLocal(string EventType, string EventStub);
		void EventFireRemote(string EventType, string EventStub, string Recipients);
		void ContextChangeBegin();
		void ContextChangeEnd();
		bool EventHasSubscribers(string EventType);
		int TraceBegin(string TraceClass, string TraceType);
		void TraceAdd(int Handle, string Value, bool IsHeader);
		void TraceEnd(int Handle);
		bool CanDisconnect(bool Survey);
		void UnregisterServices();
		string HostName { get; }
		int HostPort { get; }
		EnumCCOWState CCOWState { get; }
		bool DebugMode { get; set; }
		DateTime HostDateTime { get; }
		string DomainName { get; }
		string HostAddress { get; }
		string SiteName { get; }
		int SessionID { get; }
		bool TraceMode { get; set; }
		string Version { get; }
	}

	public interface CSS_Session : ICSS_Session, ICSS_SessionEvents_Event
	{
	}

	/// <summary>Hands out the host's one session.</summary>
	public class CSS_Server
	{
		private static readonly object _lock = new object();
		private static CSS_SessionClass _session;

		public virtual ICSS_Session Session
		{
			get
			{
				lock (_lock)
					return _session ?? (_session = new CSS_SessionClass());
			}
		}
	}

	public class CSS_ServerClass : CSS_Server
	{
	}

	/// <summary>The host session.</summary>
	public class CSS_SessionClass : CSS_Session
	{
		private static int _lastSessionId;

		private readonly object _lock = new object();
		private readonly Dictionary<string, object> _params = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private readonly List<object> _objects = new List<object>();
		private readonly Dictionary<string, List<ICSS_SessionEvents>> _subscribers = new Dictionary<string, List<ICSS_SessionEvents>>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<int, StringBuilder> _traces = new Dictionary<int, StringBuilder>();
		private readonly HashSet<int> _aborted = new HashSet<int>();
		private int _lastHandle;
		private int _contextChanges;
		private BMXNetBroker _broker;
		private Timer _poll;

		public CSS_SessionClass()
		{
			this.SessionID = Interlocked.Increment(ref _lastSessionId);
		}

		#region state

		public virtual CSS_Patient.PatientClass Patient { get; } = new CSS_Patient.PatientClass();
		public virtual CSS_Encounter.EncounterClass Encounter { get; } = new CSS_Encounter.EncounterClass();
		public virtual CSS_Site.SiteClass Site { get; } = new CSS_Site.SiteClass();
		public virtual CSS_User.UserClass User { get; } = new CSS_User.UserClass();
		public virtual CIA_VIM.VIMClass Vim { get; } = new CIA_VIM.VIMClass();

		public virtual string HostName { get; protected set; } = "";
		public virtual int HostPort { get; protected set; }
		public virtual EnumCCOWState CCOWState { get; protected set; }
		public virtual bool DebugMode { get; set; }
		public virtual DateTime HostDateTime => this.CallRPCDate("CIA HOST TIME", null);
		public virtual string DomainName { get; protected set; } = "";
		public virtual string HostAddress { get; protected set; } = "";
		public virtual string SiteName => this.Site.LongName;
		public virtual int SessionID { get; }
		public virtual bool TraceMode { get; set; }
		public virtual string Version => typeof(CSS_SessionClass).Assembly.GetName().Version.ToString();

		#endregion

		#region events

		public event ICSS_SessionEvents_RPCCallbackEventHandler RPCCallback;
		public event ICSS_SessionEvents_RPCCallbackErrorEventHandler RPCCallbackError;
		public event ICSS_SessionEvents_EventCallbackEventHandler EventCallback;

		#endregion

		#region parameters and connection

		public virtual object get_Param(string name)
		{
			lock (_lock)
				return _params.TryGetValue(name, out var value) ? value : null;
		}

		public virtual void set_Param(string name, object value)
		{
			lock (_lock)
				_params[name] = value;
		}

		/// <summary>HostName is "host:port"; signs on with the RPMS_SIGNON codes and takes the signed-on user as the current user.</summary>
		public virtual bool Connect(string HostName)
		{
			var parts = (HostName ?? "").Split(':');
			var signOn = (_setting("RPMS_SIGNON") ?? "").Split(';');
			lock (_lock)
			{
				this.Disconnect();
				var broker = BMXNetBroker.CreateSocketBroker();
				broker.Open(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 0, signOn[0], signOn.Length > 1 ? signOn[1] : "", signOn.Length > 2 ? signOn[2] : "", 30000, 30000);
				_broker = broker;
				this.HostName = parts[0];
				this.HostAddress = parts[0];
				this.HostPort = parts.Length > 1 ? int.Parse(parts[1]) : 0;
				foreach (var name in _subscribers.Keys)
					_broker.Send("SUB", name);
				_poll = new Timer(__ => this._pollEvents(), null, 500, 500);
			}
			this.SetUser("");
			return true;
		}

		public virtual void Disconnect()
		{
			lock (_lock)
			{
				_poll?.Dispose();
				_poll = null;
				_broker?.Close();
				_broker = null;
				this.HostName = "";
				this.HostAddress = "";
				this.HostPort = 0;
			}
		}

		/// <summary>The setting from the environment, else from the application settings; null when neither has it.</summary>
		private static string _setting(string name)
		{
			return Environment.GetEnvironmentVariable(name) ?? ConfigurationManager.AppSettings[name];
		}

		/// <summary>The connection to the server, made on first use from the RPMS_SERVER setting.</summary>
		private BMXNetBroker _server()
		{
			lock (_lock)
			{
				if (_broker == null)
					this.Connect(_setting("RPMS_SERVER") ?? throw new InvalidOperationException("The session is not connected: set RPMS_SERVER to the RPMS server's host:port."));
				return _broker;
			}
		}

		private void _pollEvents()
		{
			string[] events;
			try
			{
				events = _broker?.Send("POLL") ?? new string[0];
			}
			catch (Exception)
			{
				return;
			}
			for (int i = 0; i + 1 < events.Length; i += 2)
				this.EventFireLocal(events[i], events[i + 1]);
		}

		public virtual bool CanDisconnect(bool Survey)
		{
			return _contextChanges == 0;
		}

		public virtual bool CCOWJoin()
		{
			this.CCOWState = EnumCCOWState.Joined;
			return true;
		}

		public virtual void CCOWLeave()
		{
			this.CCOWState = EnumCCOWState.Disabled;
		}

		public virtual void ContextChangeBegin()
		{
			Interlocked.Increment(ref _contextChanges);
		}

		public virtual void ContextChangeEnd()
		{
			if (Interlocked.Decrement(ref _contextChanges) < 0)
				Interlocked.Exchange(ref _contextChanges, 0);
		}

		/// <summary>Replaces each |name| in Source with the value of the session parameter name.</summary>
		public virtual string ReplaceParams(string Source)
		{
			if (string.IsNullOrEmpty(Source))
				return Source;
			var parts = Source.Split('|');
			for (int i = 1; i < parts.Length - 1; i += 2)
				parts[i] = Convert.ToString(this.get_Param(parts[i]), CultureInfo.InvariantCulture);
			return string.Join("", parts);
		}

		#endregion

		#region server calls

		/// <summary>
		/// Runs one server call and returns its reply text. Params is one value or an array of
		/// them; a value that is itself a list (not a string) is sent as its lines joined by LF.
		/// </summary>
		protected virtual string CallRPC(string RPCName, object Params)
		{
			var values = Params is object[] array ? array : Params == null ? new object[0] : new[] { Params };
			var fields = values.Select(v => v is string || !(v is System.Collections.IEnumerable list)
				? _text(v) : string.Join("\n", list.Cast<object>().Select(_text)));
			return this._server().Send(new[] { "RPC", RPCName }.Concat(fields).ToArray())[0];
		}

		private static string _text(object value)
		{
			return value is bool b ? (b ? "1" : "0") : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
		}

		private static string[] _lines(string reply)
		{
			return string.IsNullOrEmpty(reply) ? new string[0] : reply.Replace("\r\n", "\n").TrimEnd('\n').Split('\n');
		}

		/// <summary>The reply's lines as comma text: a line holding a space, comma or quote is quoted, its quotes doubled.</summary>
		public virtual string CallRPCList(string RPCName, object Params)
		{
			return _commaText(_lines(this.CallRPC(RPCName, Params)));
		}

		private static string _commaText(string[] lines)
		{
			return string.Join(",", lines.Select(l => l.IndexOfAny(new[] { ' ', ',', '"' }) < 0 ? l : "\"" + l.Replace("\"", "\"\"") + "\""));
		}

		/// <summary>The reply's lines joined by CR LF.</summary>
		public virtual string CallRPCText(string RPCName, object Params)
		{
			return string.Join("\r\n", _lines(this.CallRPC(RPCName, Params)));
		}

		public virtual string CallRPCStr(string RPCName, object Params)
		{
			return this.CallRPC(RPCName, Params);
		}

		public virtual int CallRPCInt(string RPCName, object Params)
		{
			int.TryParse(this.CallRPC(RPCName, Params)?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result);
			return result;
		}

		public virtual bool CallRPCBool(string RPCName, object Params)
		{
			return this.CallRPCInt(RPCName, Params) != 0;
		}

		/// <summary>The reply is a FileMan date (YYYMMDD.HHMMSS, YYY being the year less 1700).</summary>
		public virtual DateTime CallRPCDate(string RPCName, object Params)
		{
			return _fmDate(this.CallRPC(RPCName, Params));
		}

		private static DateTime _fmDate(string reply)
		{
			var text = (reply ?? "").Trim();
			if (!decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var fm) || fm < 1)
				return DateTime.MinValue;
			var date = (int)fm;
			var time = ((fm - date).ToString("0.000000", CultureInfo.InvariantCulture) + "000000").Substring(2, 6);
			return new DateTime(date / 10000 + 1700, date / 100 % 100, date % 100)
				.AddHours(int.Parse(time.Substring(0, 2)))
				.AddMinutes(int.Parse(time.Substring(2, 2)))
				.AddSeconds(int.Parse(time.Substring(4, 2)));
		}

		/// <summary>
		/// Starts the call on a worker thread and returns its handle at once. The reply (PlainText:
		/// its lines joined by CR LF; otherwise a one-line reply as it is, more lines as comma text) goes to
		/// CallBack and the RPCCallback event (an error to RPCCallbackError) on the caller's
		/// synchronization context when it has one; an aborted call reports nothing.
		/// </summary>
		public virtual int CallRPCAsync(string RPCName, object Params, ICSS_SessionEvents CallBack, bool PlainText)
		{
			var handle = Interlocked.Increment(ref _lastHandle);
			var context = SynchronizationContext.Current;
			ThreadPool.QueueUserWorkItem(_ =>
			{
				string data = null;
				Exception error = null;
				try
				{
					var lines = _lines(this.CallRPC(RPCName, Params));
					data = PlainText ? string.Join("\r\n", lines) : lines.Length > 1 ? _commaText(lines) : lines.FirstOrDefault() ?? "";
				}
				catch (Exception ex)
				{
					error = ex;
				}

				SendOrPostCallback report = __ =>
				{
					lock (_lock)
						if (_aborted.Remove(handle))
							return;
					if (error == null)
					{
						CallBack?.RPCCallback(handle, data);
						this.RPCCallback?.Invoke(handle, data);
					}
					else
					{
						CallBack?.RPCCallbackError(handle, -1, error.Message);
						this.RPCCallbackError?.Invoke(handle, -1, error.Message);
					}
				};
				if (context != null)
					context.Post(report, null);
				else
					report(null);
			});
			return handle;
		}

		public virtual void CallRPCAbort(int Handle)
		{
			lock (_lock)
				_aborted.Add(Handle);
		}

		#endregion

		#region objects and services

		public virtual void RegisterObject(object ObjRef)
		{
			lock (_lock)
				if (ObjRef != null && !_objects.Contains(ObjRef))
					_objects.Add(ObjRef);
		}

		public virtual void UnregisterObject(object ObjRef)
		{
			lock (_lock)
				_objects.Remove(ObjRef);
		}

		public virtual void UnregisterServices()
		{
			lock (_lock)
				_objects.Clear();
		}

		public virtual object FindObjectByCLSID(Guid CLSID, object Last)
		{
			return this._findAfter(this._registered(), Last, o => o.GetType().GUID == CLSID);
		}

		public virtual object FindObjectByProgID(string ProgID, object Last)
		{
			return this._findAfter(this._registered(), Last, o => _hasProgId(o, ProgID));
		}

		public virtual object FindObjectByIID(Guid IID, object Last)
		{
			return this._findAfter(this._registered(), Last, o => o.GetType().GetInterfaces().Any(i => i.GUID == IID));
		}

		/// <summary>Services are the session's context objects and the objects registered with it.</summary>
		public virtual object FindServiceByCLSID(Guid CLSID)
		{
			return this._services().FirstOrDefault(o => o.GetType().GUID == CLSID);
		}

		public virtual object FindServiceByProgID(string ProgID)
		{
			return this._services().FirstOrDefault(o => _hasProgId(o, ProgID));
		}

		private object[] _registered()
		{
			lock (_lock)
				return _objects.ToArray();
		}

		private IEnumerable<object> _services()
		{
			return new object[] { this.Patient, this.Encounter, this.Site, this.User, this.Vim }.Concat(this._registered());
		}

		private object _findAfter(IEnumerable<object> objects, object last, Func<object, bool> match)
		{
			var found = objects.Where(match).ToList();
			var index = last == null ? -1 : found.IndexOf(last);
			return index + 1 < found.Count ? found[index + 1] : null;
		}

		private static bool _hasProgId(object obj, string progId)
		{
			var attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(obj.GetType(), typeof(ProgIdAttribute));
			return string.Equals(attribute?.Value ?? obj.GetType().FullName, progId, StringComparison.OrdinalIgnoreCase);
		}

		#endregion

		#region events

		public virtual void EventSubscribe(string EventType, ICSS_SessionEvents CallBack)
		{
			lock (_lock)
			{
				if (!_subscribers.TryGetValue(EventType, out var list))
					_subscribers[EventType] = list = new List<ICSS_SessionEvents>();
				if (!list.Contains(CallBack))
					list.Add(CallBack);
				if (list.Count == 1)
					_broker?.Send("SUB", EventType);
			}
		}

		public virtual void EventUnsubscribe(string EventType, ICSS_SessionEvents CallBack)
		{
			lock (_lock)
				if (_subscribers.TryGetValue(EventType, out var list))
					list.Remove(CallBack);
		}

		public virtual bool EventHasSubscribers(string EventType)
		{
			lock (_lock)
				return _subscribers.TryGetValue(EventType, out var list) && list.Count > 0;
		}

		/// <summary>Hands the event to the subscribers of its type, then to the EventCallback event.</summary>
		public virtual void EventFireLocal(string EventType, string EventStub)
		{
			ICSS_SessionEvents[] targets;
			lock (_lock)
				targets = _subscribers.TryGetValue(EventType, out var list) ? list.ToArray() : new ICSS_SessionEvents[0];

			foreach (var target in targets)
				target.EventCallback(EventType, EventStub);
			this.EventCallback?.Invoke(EventType, EventStub);
		}

		/// <summary>Sends the event through the server to every session subscribed to it, this one included.</summary>
		public virtual void EventFireRemote(string EventType, string EventStub, string Recipients)
		{
			this.CallRPC("CIA HOST EVENT", new object[] { EventType, EventStub });
		}

		#endregion

		#region context (the host's part)

		/// <summary>Makes the patient with this DFN current ("" for none) and fires CONTEXT.PATIENT.</summary>
		public virtual void SetPatient(string dfn)
		{
			var p = string.IsNullOrEmpty(dfn) ? new string[3] : this.CallRPCStr("CIA HOST PATIENT", dfn).Split('^');
			this.Patient.Handle = string.IsNullOrEmpty(dfn) ? 0 : double.Parse(dfn, CultureInfo.InvariantCulture);
			this.Patient.Name = p[0] ?? "";
			this.Patient.Sex = p[1] ?? "";
			this.Patient.DOB = string.IsNullOrEmpty(p[2]) ? DateTime.MinValue : _fmDate(p[2]);
			this.EventFireLocal("CONTEXT.PATIENT", dfn);
		}

		/// <summary>Makes the visit with this id current ("" for none) and fires CONTEXT.ENCOUNTER.</summary>
		public virtual void SetEncounter(string visitId)
		{
			var e = string.IsNullOrEmpty(visitId) ? new[] { "", "0", "", "0" } : this.CallRPCStr("CIA HOST ENCOUNTER", visitId).Split('^');
			this.Encounter.VisitID = visitId ?? "";
			this.Encounter.Provider = double.Parse(e[1], CultureInfo.InvariantCulture);
			this.Encounter.ProviderName = e[2];
			this.Encounter.Locked = e[3] == "1";
			this.EventFireLocal("CONTEXT.ENCOUNTER", visitId);
		}

		/// <summary>Makes the user with this DUZ current ("": the signed-on user).</summary>
		public virtual void SetUser(string duz)
		{
			var u = this.CallRPCStr("CIA HOST USER", duz).Split('^');
			this.User.Handle = double.Parse(u[0], CultureInfo.InvariantCulture);
			this.User.ESig = u[2];
		}

		public virtual void SetSite(string number)
		{
			this.Site.LongName = this.CallRPCStr("CIA HOST SITE", number);
			this.Site.Handle = double.Parse(number, CultureInfo.InvariantCulture);
		}

		#endregion

		#region traces

		public virtual int TraceBegin(string TraceClass, string TraceType)
		{
			var handle = Interlocked.Increment(ref _lastHandle);
			lock (_lock)
				_traces[handle] = new StringBuilder().AppendLine($"{TraceClass} {TraceType}");
			return handle;
		}

		public virtual void TraceAdd(int Handle, string Value, bool IsHeader)
		{
			lock (_lock)
				if (_traces.TryGetValue(Handle, out var trace))
					trace.AppendLine(IsHeader ? "== " + Value : Value);
		}

		/// <summary>Writes the finished trace to the trace listeners when TraceMode is on.</summary>
		public virtual void TraceEnd(int Handle)
		{
			StringBuilder trace;
			lock (_lock)
			{
				if (!_traces.TryGetValue(Handle, out trace))
					return;
				_traces.Remove(Handle);
			}
			if (this.TraceMode)
				Trace.Write(trace.ToString());
		}

		#endregion
	}
}
