/*
 * A static facade over the host session objects that delegates every property to one
 * IContextProvider. The provider is created lazily as a VueCentricContextProvider on first access
 * and lives until ReleaseUnmanagedResources disposes it. A test harness can swap in another
 * provider through SetContextProvider. The static constructor runs library initialization before
 * any member is used.
 */
using System;
using FENLEVEL.VC.Common.Service.Logging;
using FENLEVEL.VC.Common.Service.Message;

namespace FENLEVEL.VC.Common.VueCentric
{
    /// <summary>
    /// This class forms a unified interface for accessing CSS functionality and state, as a more
    /// pleasant-to-use facade over all CSS objects.
    /// </summary>
    public static class Context
    {
        /// <summary>
        /// The runtime calls this once, before the first access to any Context member.
        /// </summary>
        static Context()
        {
            Initialization.Initialize();
        }

        /// <summary>
        /// Null until first use and again after release. Instance fills it on demand.
        /// </summary>
        private static IContextProvider _instance;

        #region Properties

        /// <summary>
        /// Current time of the server, as a FileMan date
        /// </summary>
        public static double FMNow => Instance.FMNow;

        /// <summary>
        /// Current date of the server (midnight), as a FileMan date
        /// </summary>
        public static double FMToday => Instance.FMToday;

        /// <summary>
        /// Gets the current encounter.
        /// </summary>
        /// <value>The encounter.</value>
        public static CSS_Encounter.ICSS_Encounter Encounter => Instance.Encounter;

        /// <summary>
        /// Gets the current patient.
        /// </summary>
        /// <value>The patient.</value>
        public static CSS_Patient.ICSS_Patient Patient => Instance.Patient;

        /// <summary>
        /// Gets the CSS session object representing the current session.
        /// </summary>
        /// <value>The session.</value>
        public static CIA_CSS.ICSS_Session Session => Instance.Session;

        /// <summary>
        /// Gets the CSS_Site object referring to the local site.
        /// </summary>
        /// <value>The site.</value>
        public static CSS_Site.ICSS_Site Site => Instance.Site;

        /// <summary>
        /// Gets the CSS User object representing the current user.
        /// </summary>
        /// <value>The user.</value>
        public static CSS_User.ICSS_User User => Instance.User;

        /// <summary>
        /// Gets the VIM object for the local site.
        /// </summary>
        /// <value>The VIM.</value>
        public static CIA_VIM.IVIM Vim => Instance.Vim;

        /// <summary>
        /// Test that both the patient and unlocked visit are selected
        /// </summary>
        public static bool UnlockedVisitSelected
        {
            // Only the encounter is checked: it needs a non-empty VisitID and Locked false. A null
            // encounter or any exception gives false.
            get
            {
                try
                {
                    var hasVisit = false;
                    if (Encounter != null)
                        hasVisit = !string.IsNullOrEmpty(Encounter.VisitID) && !Encounter.Locked;
                    return hasVisit;
                }
                catch (Exception ex)
                {
                    MessageService.DebugErrorMessage(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// The getter creates the default provider whenever the field is null. The setter disposes
        /// the old provider first, logs any disposal error, and stores the new value anyway.
        /// </summary>
        private static IContextProvider Instance
        {
            get
            {
                if(_instance == null)
                    _instance = _getDefaultContext();

                return _instance;
            }
            set
            {
                try
                {
                    _instance?.Dispose();
                }
                catch (Exception ex)
                {
                    LogService.Error("Exception disposing Context instance", ex);
                }

                _instance = value;
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Determines whether the current session has selected a visit (encounter).
        /// </summary>
        /// <returns><c>true</c> if [has visit]; otherwise, <c>false</c>.</returns>
        public static bool HaveVisit()
        {
            // Both checks read Encounter, which goes through the provider each time. Prepare is
            // asked for the VisitID option.
            return Encounter != null && Encounter.Prepare(CSS_Encounter.TxOptionFlags.VisitID);
        }

        /// <summary>
        /// Releases all VcCommon references to external components.  Guaranteed to not throw exceptions.
        /// </summary>
        public static void ReleaseUnmanagedResources()
        {
            // Nothing is rebuilt here. The next property read creates a new default provider. The
            // setter logs a disposal error and drops the provider anyway.
            Instance = null;
        }

        /// <summary>
        /// Swaps the default context provider with a new provider.  For exclusive use in test harnesses!  DO NOT USE IN PRODUCTION CODE!
        /// </summary>
        /// <param name="provider">The replacement provider</param>
        public static void SetContextProvider(IContextProvider provider)
        {
            // A disposal error is only reported, and the new provider is installed anyway.
            if (_instance is IDisposable disposable)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception ex)
                {
                    MessageService.DebugErrorMessage(ex, "Error disposing context provider");
                }
            }

            _instance = provider;
        }

        /// <summary>
        /// Sets the VueCentric status message.
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        public static void SetStatus(string statusMessage)
        {
            // Raises the local STATUS event on the session, which may create the provider if none
            // is held.
            Session.EventFireLocal("STATUS", statusMessage);
        }

        internal static void Dispose()
        {
            ReleaseUnmanagedResources();
        }

        private static IContextProvider _getDefaultContext()
        {
            return new VueCentricContextProvider();
        }

        #endregion
    }
}
