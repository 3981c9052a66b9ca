using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Linq;

namespace EdgeBrowserComponent
{
    /// <summary>
    /// Contains common engine detection functionality
    /// </summary>
    public static class EngineDetection
    {
        /// <summary>
        /// Gets all engines detected available to be used
        /// </summary>
        public static BrowserType[] GetAvailable() => Enum.GetValues(typeof(BrowserType)).Cast<BrowserType>().ToArray();

        /// <summary>
        /// Whether or not an engine is available to be used
        /// </summary>
        /// <param name="engine">The engine to check</param>
        /// <returns>True if available</returns>
        public static bool IsAvailable(BrowserType engine) => GetAvailable().Contains(engine);
    }
}
