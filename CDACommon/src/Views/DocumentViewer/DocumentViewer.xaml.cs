/*
 * Shows a document in a web browser beside a list of its sections, which the user can reorder by
 * dragging. A drag-drop manager is attached to the list in the constructor. Each drop moves the
 * item and renumbers every item's OrderIndex, so the stored order always matches the list. Each
 * time the browser finishes navigating to an empty document, it shows a built-in loading page
 * instead.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using CDACommon.Service.SectionPreference;
using WPF.JoshSmith.ServiceProviders.UI;

namespace CDACommon.Views.DocumentViewer
{
    /// <summary>
    /// Interaction logic for DocumentViewer.xaml
    /// </summary>
    public partial class DocumentViewer : UserControl
    {
        /// <summary>
        /// Static page that centres its two headings both ways with table-cell layout. It is
        /// navigated to whenever the browser's document comes back empty.
        /// </summary>
        private const string LoadingMessage = @"<!DOCTYPE html>
<html>
  <head>
    <style>
      html {
        position: absolute;
        left: 0;
        top: 0;
        right: 0;
        bottom: 0;
        min-width: 100vh;
        min-height: 100vh;
        overflow: hidden;
      }
      body {
        display: table;
        background-color: #eeeff1;
        width: 100%;
        height: 100%;
        overflow: hidden;
      }
      .centered {
        display: table-cell;
        vertical-align: middle;
        text-align: center;
      }
      .centered h1, .centered h3 {
        display: inline-block;
        color: #35699e;
      }
    </style>
  </head>
  <body>
    <div class='centered'>
      <h1>Loading</h1>
      <p/>
      <h3>Please Wait...</h3>
    </div>
  </body>
</html>";

        public DocumentViewer()
        {
            InitializeComponent();
            // The manager is typed to SectionDefinition, so lstSections' items must be
            // SectionDefinition objects for drops to reach the handler below.
            var sectionDragDropManager = new ListViewDragDropManager<SectionDefinition>(lstSections);
            sectionDragDropManager.ProcessDrop += SectionDragDropMgr_ProcessDrop;
        }

        void SectionDragDropMgr_ProcessDrop(object sender, ProcessDropEventArgs<SectionDefinition> e)
        {
            // The move is applied to the bound collection first, and then OrderIndex is rewritten
            // for every item, not only the moved one. This matters because a move shifts
            // everything in between: dragging index 3 to 0 pushes the items at 0, 1 and 2 down to
            // 1, 2 and 3.
            e.ItemsSource.Move(e.OldIndex, e.NewIndex);
            for (var i = 0; i < e.ItemsSource.Count; i++)
            {
                e.ItemsSource[i].OrderIndex = i;
            }
        }
        
        /// <summary>
        /// Display "loading" message in document viewer while that's happening
        /// (i.e. while the contents of the document are being rendered).
        /// </summary>
        private void Webctl_Navigated(object sender, NavigationEventArgs e)
        {
            var doc = Webctl.Document;
            // The document's body HTML, read through its scripting interface; a null Document or
            // body gives a null string, so a missing document and a blank one both lead to the
            // loading page. NavigateToString raises Navigated again, this time for the loading
            // page itself.
            string newDocString = ((dynamic)doc)?.body?.innerHTML;
            if (string.IsNullOrWhiteSpace(newDocString))
            {
                Webctl.NavigateToString(LoadingMessage);
            }
        }
    }
}
