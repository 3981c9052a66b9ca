/*
 * Attached properties for a WebBrowser. Body shows an HTML string through NavigateToString, with
 * null or blank text replaced by an empty page. SourceDocument shows a RenderResult's file: it
 * shows a blank page when the file does not exist, refreshes when the browser already shows that
 * address, and otherwise navigates to the file.
 */
using CDACommon.Render;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace CDACommon.Views.Helpers
{
    //Used to override the WebBrowser.NavigateToString function to bind the body 
    //of the html file instead of NaviagteToring a file path so that web browser 
    //does not lose the scroll position
    public static class WebBrowserHelper
    {
        /// <summary>
        /// Shown whenever SourceDocument has no existing file behind it.
        /// </summary>
        private static string BlankPage = @"<!DOCTYPE html><html><body></body></html>";

        public static readonly DependencyProperty BodyProperty =
            DependencyProperty.RegisterAttached("Body", typeof(string), typeof(WebBrowserHelper),
            new PropertyMetadata(OnBodyChanged));

        public static string GetBody(DependencyObject dependencyObject)
        {
            return (string)dependencyObject.GetValue(BodyProperty);
        }

        public static void SetBody(DependencyObject dependencyObject, string body)
        {
            dependencyObject.SetValue(BodyProperty, body);
        }

        /// <summary>
        /// Runs only when Body changes to a value not equal to the old one, so setting the same
        /// string again does not reload the browser.
        /// </summary>
        private static void OnBodyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = (WebBrowser)d;

            var htmlBody = e.NewValue?.ToString() ?? "";
            if (string.IsNullOrWhiteSpace(htmlBody))
            {
                htmlBody = BlankPage;
            }
            webBrowser.NavigateToString(htmlBody);
        }

        public static readonly DependencyProperty SourceDocumentProperty =
            DependencyProperty.RegisterAttached("SourceDocument", typeof(RenderResult), typeof(WebBrowserHelper),
            new PropertyMetadata(OnSourceDocumentChanged));

        public static RenderResult GetSourceDocument(DependencyObject dependencyObject)
        {
            return (RenderResult)dependencyObject.GetValue(SourceDocumentProperty);
        }

        public static void SetSourceDocument(DependencyObject dependencyObject, RenderResult SourceDocument)
        {
            dependencyObject.SetValue(SourceDocumentProperty, SourceDocument);
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "null Uri caught by try block and BlankPage is displayed")]
        private static void OnSourceDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var webBrowser = (WebBrowser)d;
            var htmlPage = e.NewValue as RenderResult;

            // File.Exists returns false for a null path, so a null RenderResult or FilePath also
            // leads to the blank page.
            Uri destinationLink = File.Exists(htmlPage?.FilePath) ? new Uri(htmlPage.FilePath) : null;

            if (destinationLink == null)
            {
                webBrowser.NavigateToString(BlankPage);
                return;
            }

            // Refreshing instead of navigating reloads the same file in place. The callback needs
            // a RenderResult that differs from the current one, so a new result for the same path
            // takes this branch.
            if (Equals(destinationLink.AbsoluteUri, webBrowser.Source?.AbsoluteUri))
            {
                webBrowser.Refresh();
                return;
            }

            // A different existing file is loaded by navigating to its file address.
            webBrowser.Navigate(destinationLink);
        }
    }
}
