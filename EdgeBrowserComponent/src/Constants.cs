/*
 * Shared definitions for the browser component: the enum that picks one of the two engines,
 * toolbar defaults with description texts whose stated defaults match the constants, and two
 * window-message identifiers.
 */
using System.Windows;

namespace EdgeBrowserComponent {
    /// <summary>
    /// Each engine reports one of these values through EngineType.
    /// </summary>
    public enum BrowserType {
        InternetExplorer,
        EdgeChromium
    }

    public static class Constants {
        public const double DEFAULT_ICON_SIZE = 30;
        public const bool DEFAULT_HIDE_BUTTON_TEXT = true;
        public const bool DEFAULT_HIDE_TOOLBAR = false;
        public const string HIDE_BUTTON_DESCRIPTION =
            "If True, browser button text is hidden.\nDefault: True";
        public const string BUTTON_SIZE_DESCRIPTION = "The size of the browser buttons on the toolbar.\nDefault: 30";
        public const string HIDE_TOOLBAR_DESCRIPTION = "If True, the browser toolbar is not shown.\nDefault: False";

        public const int WM_CHILDACTIVATE = 0x0022;
        public const int WM_DESTROY = 0x0002;
    }
}
