/*
 * Base of the forms the EHR host embeds as COM controls: a Windows Forms UserControl, visible to
 * COM, with the help file the host shows for it.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FENLEVEL.VC.ActiveForms
{
    [ComVisible(true)]
    public class TvcBaseForm : UserControl
    {
        public TvcBaseForm()
        {
        }

        /// <summary>
        /// Name of the help file for this form.
        /// </summary>
        public string HelpFile { get; set; }
    }
}
