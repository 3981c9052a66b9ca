/*
 * Thrown by the Edge engine when the Edge WebView2 Runtime is not installed, so the view model can
 * offer to install it or fall back to the Internet Explorer engine.
 */
using System;

namespace EdgeBrowserComponent.Install
{
    public class EdgeNotFoundException : Exception
    {
        public EdgeNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
