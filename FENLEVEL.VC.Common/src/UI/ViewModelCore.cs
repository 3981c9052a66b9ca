/*
 * Base for bindable objects: raises PropertyChanged for a property name, by default the name of
 * the calling property.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FENLEVEL.VC.Common.UI
{
    public class ViewModelCore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
