/*
 * Hosts the validation results list and clears its selection whenever the list gets focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace CDACommon.Views
{
    /// <summary>
    /// Interaction logic for ValidationResultsView.xaml
    /// </summary>
    public partial class ValidationResultsView
    {
        public ValidationResultsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// GotFocus bubbles up from the list items, so the selection is also cleared when focus
        /// moves onto an item.
        /// </summary>
        private void ListBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
                return;
            listBox.SelectedItem = null;
        }
    }
}
