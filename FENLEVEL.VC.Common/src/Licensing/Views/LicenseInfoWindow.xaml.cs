/*
 * Code-behind for the licence list window; it only loads its markup.
 */
using System.Windows;

namespace FENLEVEL.VC.Common.Licensing.Views
{
    public partial class LicenseInfoWindow : Window
    {
        public LicenseInfoWindow()
        {
            InitializeComponent();
        }
    }
}
