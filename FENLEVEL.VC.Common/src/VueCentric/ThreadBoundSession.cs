/*
 * Wraps a session object obtained from CSS_Server so that every ICSS_Session member runs on the UI
 * thread tracked by UiSyncContext. Each method and property first checks UiSyncContext.IsUiAccess.
 * Off the UI thread it re-enters itself through UiSyncContext.OnUI. On the UI thread it calls
 * _session inside a try block whose InvalidComObjectException filter asks _recoverSession to
 * replace _session with a fresh session, and then the same member is called again. _session is the
 * only shared state: _recoverSession overwrites it and Dispose releases it. Repeated recovery is
 * bounded by _inCallLoop, which inspects the call stack rather than keeping a counter.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CIA_CSS;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Threading;
using FENLEVEL.VC.Common.Util;

namespace FENLEVEL.VC.Common.VueCentric
{
	#region class ThreadBoundSession
	/// <summary>
	/// The class implements the session interfaces itself, so it can be passed wherever a session
	/// is expected. Every member forwards to the single _session field. The event accessors forward
	/// to that same object cast to ICSS_SessionEvents_Event.
	/// </summary>
	public class ThreadBoundSession : ICSS_Session, CSS_Session, ICSS_SessionEvents_Event, IDisposable
	{
		#region ICSS_Session events

		/// <summary>
		/// Event accessors are neither marshalled to the UI thread nor wrapped in recovery. Each
		/// add or remove goes straight to the object _session holds at that moment, so the
		/// subscription is tied to that particular object.
		/// </summary>
		public event ICSS_SessionEvents_RPCCallbackEventHandler RPCCallback
		{
			add { ((ICSS_SessionEvents_Event)this._session).RPCCallback += value; }
			remove { ((ICSS_SessionEvents_Event)this._session).RPCCallback -= value; }
		}
		public event ICSS_SessionEvents_RPCCallbackErrorEventHandler RPCCallbackError
		{
			add { ((ICSS_SessionEvents_Event)this._session).RPCCallbackError += value; }
			remove { ((ICSS_SessionEvents_Event)this._session).RPCCallbackError -= value; }
		}
		public event ICSS_SessionEvents_EventCallbackEventHandler EventCallback
		{
			add { ((ICSS_SessionEvents_Event)this._session).EventCallback += value; }
			remove { ((ICSS_SessionEvents_Event)this._session).EventCallback -= value; }
		}

		#endregion

		#region constructor

		/// <summary>
		/// The constructor must run either on the UI thread or after UiSyncContext has already been
		/// initialized. Off the UI thread with no initialized context, it throws
		/// InvalidOperationException before trying to create a session, because the off-thread
		/// branch below depends on OnUI.
		/// </summary>
		public ThreadBoundSession()
		{
			if (!UiSyncContext.IsInitialized)
			{
				// Being on the UI thread is enough to initialize the context here, so a UI-thread
				// caller does not need to set it up beforehand.
				if (UiSyncContext.IsUiAccess)
					UiSyncContext.Initialize();
				else
					throw new InvalidOperationException("Cannot create a ThreadBoundSession before the FENLEVEL.VC.Common.Threading.UiSyncContext has been initialized.");
			}

			// If we are already on the UI thread, just create and assign _session.
			if (UiSyncContext.IsUiAccess)
				this._session = new CSS_Server().Session;
			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			else
				UiSyncContext.OnUI(() => this._session = new CSS_Server().Session);

			// This line is reached only after _session has been assigned without an exception on
			// whichever path ran above.
			ProgramContext.SessionInitialized = true;
		}

		#endregion

		#region ICSS_Session implementation (calls are marshalled through UiSyncContext to UI thread)
		#region RCW exception recovery is implemented in a few well-contained public entry points

		#region methods

		/// <summary>
		/// Every value-returning member follows this pattern. On the UI thread it calls _session
		/// directly. If that throws InvalidComObjectException and _recoverSession returns true, it
		/// calls this same method again against the new _session. If recovery returns false, the
		/// filter does not match and the original exception propagates unchanged. Off the UI thread
		/// the method calls itself through OnUI, so the retry logic always runs on the UI thread.
		/// </summary>
		public object get_Param(string name)
		{
			// If we are already on the UI thread, just access _session.get_Param.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.get_Param(name);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					// This retry is recursive. If the replacement session also throws
					// InvalidComObjectException, this frame tries to recover again, and the stack
					// check in _inCallLoop limits how deep these retries can go.
					return this.get_Param(name);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.get_Param(name));
		}

		/// <summary>
		/// Void members use the inverse test: they marshal and return early when off the UI thread,
		/// then run the same try/recover/retry on the UI thread. The return after OnUI keeps the
		/// foreign thread from touching _session itself.
		/// </summary>
		public void set_Param(string name, object value)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => set_Param(name, value));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.set_Param(name, value);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				// The retry repeats the write against the replacement session, so the value lands
				// on the object _session now holds.
				this.set_Param(name, value);
			}
		}

		/// <summary>
		/// HostName is passed through unchanged. After a recovery, the new session receives its own
		/// Connect call with the same host.
		/// </summary>
		public bool Connect(string HostName)
		{
			// If we are already on the UI thread, just access _session.Connect
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.Connect(HostName);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.Connect(HostName);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.Connect(HostName));
		}

		/// <summary>
		/// OnUI is given the method group directly, since there are no arguments to capture.
		/// </summary>
		public void Disconnect()
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(this.Disconnect);
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.Disconnect();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.Disconnect();
			}
		}

		/// <summary>
		/// Two layers are combined here. The outer check marshals the whole method through
		/// OnUI&lt;bool&gt;, so by the time func runs the caller is on the UI thread and func takes
		/// its first branch, calling _session.CCOWJoin directly. The try/filter around func.Invoke
		/// then gives the same recovery and retry as the other members.
		/// </summary>
		public bool CCOWJoin()
		{
			Func<bool> func = () =>
			{
				// If we are already on the UI thread, just access _session.CCOWJoin().
				if (UiSyncContext.IsUiAccess)
				{
					return this._session.CCOWJoin();
				}

				// We are on a foreign thread, capture the return when invoking CCOWJoin() on the UI thread via UiSyncContext.
				bool ret = false;
				UiSyncContext.OnUI((x) => { ret = this._session.CCOWJoin(); });
				return ret;
			};

			// OnUI<bool> takes this.CCOWJoin as a Func<bool>, which re-enters the method on the UI
			// thread and returns its result to this thread.
			if (!UiSyncContext.IsUiAccess)
				return UiSyncContext.OnUI<bool>(this.CCOWJoin);
			
			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				return func.Invoke();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				return this.CCOWJoin();
			}
		}

		public void CCOWLeave()
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(this.CCOWLeave);
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.CCOWLeave();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.CCOWLeave();
			}
		}

		/// <summary>
		/// Params is passed as an untyped object straight to the session. This wrapper neither
		/// inspects nor converts it, so callers must pass whatever shape the session itself
		/// accepts.
		/// </summary>
		public string CallRPCList(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCList
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCList(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCList(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCList(RPCName, Params));
		}

		public string CallRPCText(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCText.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCText(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCText(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCText(RPCName, Params));
		}

		public string CallRPCStr(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCStr.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCStr(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCStr(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCStr(RPCName, Params));
		}

		public int CallRPCInt(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCInt.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCInt(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCInt(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCInt(RPCName, Params));
		}

		public bool CallRPCBool(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCBool.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCBool(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCBool(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCBool(RPCName, Params));
		}

		public DateTime CallRPCDate(string RPCName, object Params)
		{
			// If we are already on the UI thread, just access _session.CallRPCDate.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCDate(RPCName, Params);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCDate(RPCName, Params);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCDate(RPCName, Params));
		}

		/// <summary>
		/// CallBack is handed to the session unchanged. On recovery the asynchronous call is
		/// started again on the new session, and the int returned comes from that second call.
		/// </summary>
		public int CallRPCAsync(string RPCName, object Params, ICSS_SessionEvents CallBack, bool PlainText)
		{
			// If we are already on the UI thread, just access _session.CallRPCAsync.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CallRPCAsync(RPCName, Params, CallBack, PlainText);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CallRPCAsync(RPCName, Params, CallBack, PlainText);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CallRPCAsync(RPCName, Params, CallBack, PlainText));
		}

		/// <summary>
		/// The explicit return after the try block keeps the UI-thread path from falling through to
		/// the OnUI call below. Without it, OnUI would re-enter this method and run the abort a
		/// second time.
		/// </summary>
		public void CallRPCAbort(int Handle)
		{
			// If we are already on the UI thread, just access _session.CallRPCAbort.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					this._session.CallRPCAbort(Handle);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					this.CallRPCAbort(Handle);
				}

				return;
			}

			// Else, we are on a foreign thread, invoke synchronously on the UI thread.
			UiSyncContext.OnUI(() => this.CallRPCAbort(Handle));
		}

		/// <summary>
		/// Registration goes to whatever object _session holds. A retry after recovery registers
		/// ObjRef with the replacement session.
		/// </summary>
		public void RegisterObject(object ObjRef)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => RegisterObject(ObjRef));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.RegisterObject(ObjRef);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.RegisterObject(ObjRef);
			}
		}

		public void UnregisterObject(object ObjRef)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => UnregisterObject(ObjRef));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.UnregisterObject(ObjRef);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.UnregisterObject(ObjRef);
			}
		}

		public string ReplaceParams(string Source)
		{
			// If we are already on the UI thread, just access _session.ReplaceParams.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.ReplaceParams(Source);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.ReplaceParams(Source);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.ReplaceParams(Source));
		}

		/// <summary>
		/// Last is forwarded unchanged, and the wrapper keeps no search position of its own. A
		/// retried search on a recovered session therefore receives the same Last the caller
		/// passed.
		/// </summary>
		public object FindObjectByCLSID(Guid CLSID, object Last)
		{
			// If we are already on the UI thread, just access _session.FindObjectByCLSID.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.FindObjectByCLSID(CLSID, Last);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.FindObjectByCLSID(CLSID, Last);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.FindObjectByCLSID(CLSID, Last));
		}

		public object FindObjectByProgID(string ProgID, object Last)
		{
			// If we are already on the UI thread, just access _session.FindObjectByProgID.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.FindObjectByProgID(ProgID, Last);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.FindObjectByProgID(ProgID, Last);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.FindObjectByProgID(ProgID, Last));
		}

		public object FindObjectByIID(Guid IID, object Last)
		{
			// If we are already on the UI thread, just access _session.FindObjectByIID.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.FindObjectByIID(IID, Last);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.FindObjectByIID(IID, Last);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.FindObjectByIID(IID, Last));
		}

		public object FindServiceByCLSID(Guid CLSID)
		{
			// If we are already on the UI thread, just access the ICSS_Session.FindServiceByCLSID
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.FindServiceByCLSID(CLSID);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.FindServiceByCLSID(CLSID);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.FindServiceByCLSID(CLSID));
		}

		public object FindServiceByProgID(string ProgID)
		{
			// If we are already on the UI thread, just access the ICSS_Session.FindServiceByProgID
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.FindServiceByProgID(ProgID);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.FindServiceByProgID(ProgID);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.FindServiceByProgID(ProgID));
		}

		/// <summary>
		/// The subscription is made on the current _session. After a recovery, the retry subscribes
		/// CallBack on the replacement object.
		/// </summary>
		public void EventSubscribe(string EventType, ICSS_SessionEvents CallBack)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => EventSubscribe(EventType, CallBack));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.EventSubscribe(EventType, CallBack);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.EventSubscribe(EventType, CallBack);
			}
		}

		public void EventUnsubscribe(string EventType, ICSS_SessionEvents CallBack)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => EventUnsubscribe(EventType, CallBack));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.EventUnsubscribe(EventType, CallBack);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.EventUnsubscribe(EventType, CallBack);
			}
		}

		public void EventFireLocal(string EventType, string EventStub)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => EventFireLocal(EventType, EventStub));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.EventFireLocal(EventType, EventStub);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.EventFireLocal(EventType, EventStub);
			}
		}

		public void EventFireRemote(string EventType, string EventStub, string Recipients)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => EventFireRemote(EventType, EventStub, Recipients));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.EventFireRemote(EventType, EventStub, Recipients);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.EventFireRemote(EventType, EventStub, Recipients);
			}
		}

		/// <summary>
		/// ContextChangeBegin and ContextChangeEnd are separate calls, each recovering on its own.
		/// They reach the same session object only if no recovery happens between them.
		/// </summary>
		public void ContextChangeBegin()
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(this.ContextChangeBegin);
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.ContextChangeBegin();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.ContextChangeBegin();
			}
		}

		public void ContextChangeEnd()
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(this.ContextChangeEnd);
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.ContextChangeEnd();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.ContextChangeEnd();
			}
		}

		public bool EventHasSubscribers(string EventType)
		{
			// If we are already on the UI thread, just access _session.EventHasSubscribers.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.EventHasSubscribers(EventType);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.EventHasSubscribers(EventType);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.EventHasSubscribers(EventType));
		}

		public int TraceBegin(string TraceClass, string TraceType)
		{
			// If we are already on the UI thread, just access _session.TraceBegin.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.TraceBegin(TraceClass, TraceType);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.TraceBegin(TraceClass, TraceType);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.TraceBegin(TraceClass, TraceType));
		}

		public void TraceAdd(int Handle, string Value, bool IsHeader)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => TraceAdd(Handle, Value, IsHeader));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.TraceAdd(Handle, Value, IsHeader);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.TraceAdd(Handle, Value, IsHeader);
			}
		}

		public void TraceEnd(int Handle)
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(() => TraceEnd(Handle));
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.TraceEnd(Handle);
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.TraceEnd(Handle);
			}
		}

		/// <summary>
		/// Survey is forwarded as is; the wrapper adds only marshalling and recovery.
		/// </summary>
		public bool CanDisconnect(bool Survey)
		{
			// If we are already on the UI thread, just access _session.CanDisconnect.
			if (UiSyncContext.IsUiAccess)
			{
				// Sometimes we end up with a closed or released CSS_Session.
				try
				{
					return this._session.CanDisconnect(Survey);
				}
				catch (InvalidComObjectException) when (this._recoverSession())
				{
					return this.CanDisconnect(Survey);
				}
			}

			// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
			return UiSyncContext.OnUI(() => this.CanDisconnect(Survey));
		}

		public void UnregisterServices()
		{
			if (!UiSyncContext.IsUiAccess)
			{
				UiSyncContext.OnUI(this.UnregisterServices);
				return;
			}

			// Sometimes we end up with a closed or released CSS_Session.
			try
			{
				this._session.UnregisterServices();
			}
			catch (InvalidComObjectException) when (this._recoverSession())
			{
				this.UnregisterServices();
			}
		}

		#endregion

		#region properties

		/// <summary>
		/// Properties follow the same pattern as methods. The getter calls itself (this.HostName)
		/// both for the retry and through OnUI, so only the UI-thread branch touches _session.
		/// </summary>
		public string HostName
		{
			get
			{
				// If we are already on the UI thread, just access _session.HostName.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.HostName;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.HostName;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.HostName);
			}
		}

		public int HostPort
		{
			get
			{
				// If we are already on the UI thread, just access _session.HostPort.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.HostPort;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.HostPort;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.HostPort);
			}
		}

		public EnumCCOWState CCOWState
		{
			get
			{
				// If we are already on the UI thread, just access _session.CCOWState.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.CCOWState;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.CCOWState;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.CCOWState);
			}
		}

		public bool DebugMode
		{
			get
			{
				// If we are already on the UI thread, just access _session.DebugMode.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.DebugMode;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.DebugMode;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.DebugMode);
			}
			// A setter has no value to return, so the UI-thread branch must return explicitly.
			// Otherwise it would continue into OnUI and assign the value a second time.
			set
			{
				// If we are already on the UI thread, just access _session.DebugMode.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						this._session.DebugMode = value;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						// Assigning through the property rather than through _session re-enters
						// this setter, so the retry gets its own recovery check.
						this.DebugMode = value;
					}

					return;
				}

				// Else, we are on a foreign thread, invoke synchronously on the UI thread.
				UiSyncContext.OnUI(() => this.DebugMode = value);
			}
		}

		public DateTime HostDateTime
		{
			get
			{
				// If we are already on the UI thread, just access _session.HostDateTime.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.HostDateTime;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.HostDateTime;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.HostDateTime);
			}
		}

		public string DomainName
		{
			get
			{
				// If we are already on the UI thread, just access _session.DomainName.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.DomainName;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.DomainName;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.DomainName);
			}
		}

		public string HostAddress
		{
			get
			{
				// If we are already on the UI thread, just access _session.HostAddress.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.HostAddress;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.HostAddress;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.HostAddress);
			}
		}

		public string SiteName
		{
			get
			{
				// If we are already on the UI thread, just access _session.SiteName.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.SiteName;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.SiteName;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.SiteName);
			}
		}

		public int SessionID
		{
			get
			{
				// If we are already on the UI thread, just access _session.SessionID.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.SessionID;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.SessionID;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.SessionID);
			}
		}

		public bool TraceMode
		{
			get
			{
				// If we are already on the UI thread, just access _session.TraceMode.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.TraceMode;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.TraceMode;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.TraceMode);
			}
			set
			{
				// If we are already on the UI thread, just access _session.TraceMode.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						this._session.TraceMode = value;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						this.TraceMode = value;
					}

					return;
				}

				// Else, we are on a foreign thread, invoke synchronously on the UI thread.
				UiSyncContext.OnUI(() => this.TraceMode = value);
			}
		}

		/// <summary>
		/// _recoverSession reads Version directly from the new _session, not through this property,
		/// so that read sits outside this retry path.
		/// </summary>
		public string Version
		{
			get
			{
				// If we are already on the UI thread, just access _session.Version.
				if (UiSyncContext.IsUiAccess)
				{
					// Sometimes we end up with a closed or released CSS_Session.
					try
					{
						return this._session.Version;
					}
					catch (InvalidComObjectException) when (this._recoverSession())
					{
						return this.Version;
					}
				}

				// Else, we are on a foreign thread, have FENLEVEL.VC.Common.Threading.UiSyncContext invoke synchronously on the UI thread.
				return UiSyncContext.OnUI(() => this.Version);
			}
		}

		#endregion

		#endregion
		#endregion

		#region IDisposable

		/// <summary>
		/// Dispose releases one reference on the runtime wrapper in _session through
		/// Marshal.ReleaseComObject. It does not marshal to the UI thread. Any exception from the
		/// release is caught and at most logged, so a failed release does not escape Dispose.
		/// </summary>
		public void Dispose()
		{
			//Disposing of a COM object is tricky. All of the references to the RuntimeCallableWrapper from managed code must be released.
			// The easy way to do this is to use the ReleaseComObject() method from System.Runtime.InteropServices.Marshal:

			// Since we are a UI-bound component, we should not communicate with the UI thread from the finalizer thead.
			// A session that is not a COM object (a managed host's) has no wrapper to release.
			if (!Marshal.IsComObject(this._session))
				return;
			System.Console.WriteLine("VcCommon ThreadBoundSession is releasing the ICSS_Session instance");
			try
			{
				// remaining is the reference count that ReleaseComObject reports for the wrapper after
				// this release. A value of 0 means the wrapper no longer holds the underlying
				// object.
				int remaining = Marshal.ReleaseComObject(this._session);
			
				// The logging below is skipped when running on the finalizer thread, and that
				// includes the Caller.MyCaller lookup used to name the calling method.
				if (!FinalizerThreadDetector.IsInFinalizerThread)
				{
					Caller caller = Caller.MyCaller();
					string str = $"ThreadBoundSession released ICSS_Session. Remaining ({remaining}) - Caller ({caller.Method.DeclaringType.FullName}.{caller.Method.Name})";
					Console.WriteLine(str);
					Debug.WriteLine(str);
				}
			}
			catch (Exception e)
			{
				// On the error path the exception is swallowed after logging. Nothing is logged at
				// all on the finalizer thread.
				if (!FinalizerThreadDetector.IsInFinalizerThread)
				{
					string str = $"Error releasing the ICSS_Session instance's COM RCW - {e.Unroll()}";
					Console.WriteLine(str);
					Debug.WriteLine(str);
				}
			}
		}

		#endregion

		#region methods

		/// <summary>
		/// _recoverSession is used only inside exception filters. Returning true lets the catch
		/// block run and retry the call; returning false lets the InvalidComObjectException
		/// continue up the stack. Any exception raised during recovery, whether from the loop
		/// check, creating the new session or reading its Version, is swallowed and reported as
		/// false.
		/// </summary>
		private bool _recoverSession()
		{
			try
			{
				// Prevent recovery from looping. It's error-prone and can DOS the app.
				if (_inCallLoop())
					return false;

				// Recovery runs on the UI thread, because every caller reaches this filter only
				// from its UI-thread branch.
				Debug.WriteLine("ThreadBoundSession recovering ICSS_Session due to separated RCW");
				// Get a new RCW for the object from the CoClass.
				this._session = new CSS_Server().Session;
				// Reading Version touches the new object, so a session that fails immediately
				// throws here. The catch then returns false instead of reporting success.
				Console.WriteLine("Recovered ICSS_Session object, version " + this._session.Version);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The method walks the stack from its caller outward and counts consecutive frames whose
		/// method is declared in ThreadBoundSession, stopping at the first frame from another type.
		/// For example, suppose frame 1 is _recoverSession and the next three frames are also
		/// ThreadBoundSession members. On the fourth match loopCount reaches MAX_REF_BEFORE_LOOP
		/// (4), the method returns true, and recovery is refused.
		/// </summary>
		private static bool _inCallLoop()
		{
			// Index 1 starts at the method that called _inCallLoop, skipping _inCallLoop's own
			// frame at index 0.
			int i = 1;
			int loopCount = 0;
			StackFrame frame = null;

			while ((frame = new StackFrame(i)) != null && frame.GetMethod().DeclaringType == typeof(ThreadBoundSession))
			{
				// The increment comes before the comparison, so the current frame is counted
				// first: four matching frames, not five, trigger the limit.
				if (++loopCount >= MAX_REF_BEFORE_LOOP)
					return true; // We are looping, so bail out

				i++;
			}

			return false;
		}

		/// <summary>
		/// This releases _session's wrapper the same way Dispose does, but without reporting the
		/// remaining count. Exceptions are written to the console and swallowed.
		/// </summary>
		private void _releaseCurrentSession()
		{
			try
			{
				Marshal.ReleaseComObject(this._session);
			}
			catch (Exception e)
			{
				Console.WriteLine("Exception releasing ICSS_Session object's RCW: " + e.Unroll());
			}
		}

		#endregion

		#region private fields

		/// <summary>
		/// This is the number of consecutive ThreadBoundSession stack frames at which _inCallLoop
		/// reports a loop, which makes _recoverSession refuse to recover.
		/// </summary>
		private const int MAX_REF_BEFORE_LOOP = 4;
		/// <summary>
		/// This is the one session object every member forwards to. It is assigned in the
		/// constructor and replaced only by _recoverSession. All members read it from the UI thread
		/// except the event accessors and Dispose.
		/// </summary>
		private ICSS_Session _session;

		#endregion
	}
	#endregion
}
