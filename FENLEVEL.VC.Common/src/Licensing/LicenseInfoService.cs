/*
 * Shows the third-party licences declared by the assemblies loaded in the process: one entry per
 * assembly that declares any, in a dialog owned by the given window.
 */
using System.Linq;
using System.Windows;
using FENLEVEL.VC.Common.Licensing.Views;

namespace FENLEVEL.VC.Common.Licensing
{
    public static class LicenseInfoService
    {
        public static void ShowLicenseInfo(Window owner)
        {
            var infos = System.AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => !x.IsDynamic)
                .Select(x => new ApplicationLicenseInfo(x, x.GetCustomAttributes(typeof(ThirdPartyLicense), false).Cast<ThirdPartyLicense>()))
                .Where(x => x.Licenses.Count > 0)
                .OrderBy(x => x.LicenseeName)
                .ToList();

            var window = new LicenseInfoWindow { DataContext = infos, Owner = owner };
            window.ShowDialog();
        }
    }
}
