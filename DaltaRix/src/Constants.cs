/*
 * Names shared by the COM class and its windows: the report types DisplayMedHistory chooses
 * between, how DetailHTML hands its HTML to the browser, and the manifest names of the two
 * embedded stylesheets.
 */
namespace DaltaRix
{
    public static class Constants
    {
        /// <summary>
        /// Complete shows the full-history HTML; Summary shows the list window
        /// (SSMedHistoryDisplay).
        /// </summary>
        public enum ReportType
        {
            Complete,
            Summary
        }

        /// <summary>
        /// String sets the browser's DocumentText; File writes a temporary file and navigates to it.
        /// </summary>
        public enum GenerateHTMLType
        {
            String,
            File
        }

        public static class Files
        {
            public const string XSLSUBSCRIBER = "DaltaRix.Resources.SubscriberDifferences.xslt";
            public const string XSLFULLHISTORY = "DaltaRix.Resources.FullMedHistory.xslt";
        }
    }
}
