/*
 * Holds an HTML string for binding.
 */
using System.ComponentModel;

namespace CDACommon.ViewModel
{
    public class BrowserViewModel : INotifyPropertyChanged
    {
        private string _myHtml;
        public string MyHtml
        {
            get { return _myHtml; }
            set
            {
                // PropertyChanged for MyHtml is raised only when the new string differs from the
                // old one. Assigning the same text twice notifies only once.
                if (_myHtml != value)
                {
                    _myHtml = value;
                    RaisePropertyChanged("MyHtml");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
