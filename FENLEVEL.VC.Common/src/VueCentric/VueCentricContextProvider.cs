/*
 * The default context provider: the host's session, wrapped in a ThreadBoundSession, and the
 * patient, encounter, user, site and VIM services found on it by ProgID. Each is obtained on first
 * use and kept until Dispose releases them all. FMNow and FMToday are the session's host time as
 * FileMan dates.
 */
using System;
using System.Runtime.InteropServices;
using CIA_CSS;
using CIA_VIM;
using CSS_Encounter;
using CSS_Patient;
using CSS_Site;
using CSS_User;

namespace FENLEVEL.VC.Common.VueCentric
{
    internal class VueCentricContextProvider : IContextProvider
    {
        private ThreadBoundSession _session;
        private ICSS_Patient _patient;
        private ICSS_Encounter _encounter;
        private ICSS_User _user;
        private ICSS_Site _site;
        private IVIM _vim;

        public ICSS_Session Session => _session ?? (_session = new ThreadBoundSession());

        public ICSS_Patient Patient => _patient ?? (_patient = _service<ICSS_Patient>("CSS_Patient.Patient"));

        public ICSS_Encounter Encounter => _encounter ?? (_encounter = _service<ICSS_Encounter>("CSS_Encounter.Encounter"));

        public ICSS_User User => _user ?? (_user = _service<ICSS_User>("CSS_User.User"));

        public ICSS_Site Site => _site ?? (_site = _service<ICSS_Site>("CSS_Site.Site"));

        public IVIM Vim => _vim ?? (_vim = _service<IVIM>("CIA_VIM.VIM"));

        public double FMToday => DateFunctions.DateToFMDate(Session.HostDateTime.Date);

        public double FMNow => DateFunctions.DateToFMDate(Session.HostDateTime);

        public void Dispose()
        {
            _release(_patient);
            _release(_encounter);
            _release(_user);
            _release(_site);
            _release(_vim);
            _patient = null;
            _encounter = null;
            _user = null;
            _site = null;
            _vim = null;

            _session?.Dispose();
            _session = null;
        }

        private T _service<T>(string progId) where T : class
        {
            return Session.FindServiceByProgID(progId) as T;
        }

        /// <summary>
        /// Releases the runtime wrapper of a host object; objects that are not COM objects are
        /// simply dropped.
        /// </summary>
        private static void _release(object service)
        {
            try
            {
                if (service != null && Marshal.IsComObject(service))
                    Marshal.ReleaseComObject(service);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception releasing a host context object: " + ex.Message);
            }
        }
    }
}
