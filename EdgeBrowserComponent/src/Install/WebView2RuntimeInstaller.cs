/*
 * Installs the Edge WebView2 Runtime: runs the runtime's installer (the Evergreen bootstrapper
 * MicrosoftEdgeWebview2Setup.exe, shipped beside this assembly) silently with Administrator
 * elevation and waits until it has finished.
 */
using System.Diagnostics;
using System.IO;
using FENLEVEL.VC.Common.Service.Logging;

namespace EdgeBrowserComponent.Install
{
    public static class WebView2RuntimeInstaller
    {
        private const string INSTALLER_NAME = "MicrosoftEdgeWebview2Setup.exe";

        public static void Install()
        {
            string installer = Path.Combine(Path.GetDirectoryName(typeof(WebView2RuntimeInstaller).Assembly.Location), INSTALLER_NAME);
            LogService.Info($"Installing the Edge WebView2 Runtime with '{installer}'");

            // "runas" asks for elevation; the installer needs Administrator privileges.
            using (var process = Process.Start(new ProcessStartInfo(installer, "/silent /install") { UseShellExecute = true, Verb = "runas" }))
                process.WaitForExit();
        }
    }
}
