/*
 * Receives host session events for one owner type. Subscribe registers a handler for an event
 * name; the first handler of a name subscribes this object with the session, whose EventCallback
 * then hands each event to the handlers of its name. OnPatientChanged and OnEncounterChanged are
 * raised by the host's patient and encounter context events. A failing handler is logged and does
 * not keep the others from running. Dispose unsubscribes every name from the session.
 */
using System;
using System.Collections.Generic;
using CIA_CSS;
using FENLEVEL.VC.Common.Service.Logging;

namespace FENLEVEL.VC.Common.VueCentric.Events
{
    public class VcEvents : ICSS_SessionEvents, IDisposable
    {
        /// <summary>
        /// The host raises these when the current patient or encounter changes.
        /// </summary>
        public const string PATIENT_CHANGED_EVENT = "CONTEXT.PATIENT";
        public const string ENCOUNTER_CHANGED_EVENT = "CONTEXT.ENCOUNTER";

        private readonly Type _owner;
        private readonly Dictionary<string, List<Action<string, string>>> _handlers =
            new Dictionary<string, List<Action<string, string>>>(StringComparer.OrdinalIgnoreCase);
        private Action _patientChanged;
        private Action _encounterChanged;

        public VcEvents(Type owner)
        {
            _owner = owner;
        }

        public event Action OnPatientChanged
        {
            add
            {
                _patientChanged += value;
                Subscribe(PATIENT_CHANGED_EVENT, _raisePatientChanged);
            }
            remove { _patientChanged -= value; }
        }

        public event Action OnEncounterChanged
        {
            add
            {
                _encounterChanged += value;
                Subscribe(ENCOUNTER_CHANGED_EVENT, _raiseEncounterChanged);
            }
            remove { _encounterChanged -= value; }
        }

        /// <summary>
        /// The same handler is registered once per event name. A session that cannot be reached
        /// is logged; the handler stays registered for events that still arrive.
        /// </summary>
        public void Subscribe(string eventName, Action<string, string> handler)
        {
            bool first;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventName, out var list))
                    _handlers[eventName] = list = new List<Action<string, string>>();
                if (list.Contains(handler)) return;
                first = list.Count == 0;
                list.Add(handler);
            }

            if (!first) return;
            try
            {
                Context.Session.EventSubscribe(eventName, this);
            }
            catch (Exception ex)
            {
                LogService.Error($"{_owner.Name} could not subscribe to host event '{eventName}'", ex);
            }
        }

        public void EventCallback(string eventType, string eventStub)
        {
            Action<string, string>[] handlers;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(eventType, out var list)) return;
                handlers = list.ToArray();
            }

            foreach (var handler in handlers)
            {
                try
                {
                    handler(eventType, eventStub);
                }
                catch (Exception ex)
                {
                    LogService.Error($"{_owner.Name} failed handling host event '{eventType}'", ex);
                }
            }
        }

        public void RPCCallback(int handle, string data)
        {
        }

        public void RPCCallbackError(int handle, int errorCode, string errorText)
        {
        }

        public void Dispose()
        {
            string[] names;
            lock (_handlers)
            {
                names = new string[_handlers.Count];
                _handlers.Keys.CopyTo(names, 0);
                _handlers.Clear();
            }
            _patientChanged = null;
            _encounterChanged = null;

            foreach (var name in names)
            {
                try
                {
                    Context.Session.EventUnsubscribe(name, this);
                }
                catch (Exception ex)
                {
                    LogService.Error($"{_owner.Name} could not unsubscribe from host event '{name}'", ex);
                }
            }
        }

        private void _raisePatientChanged(string eventName, string eventStub) => _patientChanged?.Invoke();

        private void _raiseEncounterChanged(string eventName, string eventStub) => _encounterChanged?.Invoke();
    }
}
