/*
 * Tracks whether the host's design mode is open by subscribing to the VIM.DESIGNMODE event and
 * raising DesignModeOpened or DesignModeClosed when it changes. Initialize must run once before
 * any change is seen, and later calls do nothing. Handler errors are caught and shown, so a
 * failing subscriber does not stop the tracker.
 */
using System;

namespace FENLEVEL.VC.Common.VueCentric
{
    using FENLEVEL.VC.Common.Extensions;
    using Service.Message;

    /// <summary>
    /// Ties into the CSS throwdown framework allowing consumers to listen for Design Mode events
    /// </summary>
    public static class DesignModeTracker
    {
        /// <summary>
        /// The events object is tied to this type and carries the single subscription made in
        /// Initialize.
        /// </summary>
        private static readonly Events.VcEvents _events = new Events.VcEvents(typeof(DesignModeTracker));

        public static bool DesignModeActive { get; private set; }

        private static bool _initialized;

        internal static void Initialize()
        {
            // Repeated calls return early, so the handler is subscribed only once.
            if(_initialized)
                return;

            _initialized = true;

            _events.Subscribe("VIM.DESIGNMODE", _designModeChanged);
        }

        private static void _designModeChanged(string eventname, string eventStub)
        {
            try
            {
                // Only the exact text "False" means closed. Close is raised only if design mode
                // was active, while any other stub raises Opened every time, even when already
                // open.
                if (eventStub == "False")
                {
                    if (DesignModeActive)
                    {
                        DesignModeActive = false;

                        DesignModeClosed?.Invoke(null, EventArgs.Empty);
                    }
                }
                else
                {
                    DesignModeActive = true;
                    DesignModeOpened?.Invoke(null, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                // The event payload is attached to the exception before it is shown.
                ex.AddData("eventStub", eventStub);
                MessageService.ErrorMessage("Error notifying components of Design Mode change", ex);
            }
        }

        /// <summary>
        /// Occurs when design mode closes.
        /// </summary>
        public static event EventHandler DesignModeClosed;

        /// <summary>
        /// Occurs when design mode opens.
        /// </summary>
        public static event EventHandler DesignModeOpened;
    }
}
