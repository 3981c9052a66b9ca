/*
 * Gives read-only access to the host's current encounter, patient, session, site and user COM
 * objects, plus Vim, FMToday and FMNow; its owner disposes it.
 */
using System;
using CIA_CSS;
using CIA_VIM;
using CSS_Encounter;
using CSS_Patient;
using CSS_Site;
using CSS_User;

namespace FENLEVEL.VC.Common.VueCentric
{
    public interface IContextProvider : IDisposable
    {

        ICSS_Encounter Encounter { get; }

        ICSS_Patient Patient { get; }

        ICSS_Session Session { get; }

        ICSS_Site Site { get; }

        ICSS_User User { get; }

        IVIM Vim { get; }

        double FMToday { get; }

        double FMNow { get; }
    }
}
