/*
 * Groups the third-party licences bundled with one assembly into a selectable item for a UI list,
 * showing the assembly under a display name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using FENLEVEL.VC.Common.Extensions;
using FENLEVEL.VC.Common.UI;

namespace FENLEVEL.VC.Common.Licensing
{
    public class ApplicationLicenseInfo : ViewModelCore
    {
        private string _licenseeName;
        private bool _isSelected;

        public Assembly Licensee { get; set; }

        public string LicenseeName
        {
            get
            {
                // Uses the component name from the assembly's EhrComponent attribute when there is
                // one, and otherwise the assembly's short name. The name is cached after the first
                // read, so setting Licensee later does not change it.
                if (_licenseeName == null)
                    _licenseeName = Licensee.GetAttribute<Util.EhrComponentAttribute>(false)?.ComponentName ?? Licensee.GetName().Name;
                return _licenseeName;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public ObservableCollection<ThirdPartyLicense> Licenses { get; } = new ObservableCollection<ThirdPartyLicense>();

        public ApplicationLicenseInfo(Assembly licensee, IEnumerable<ThirdPartyLicense> licenses)
        {
            Licensee = licensee;

            // The licences are copied into the observable collection once; the sequence passed in
            // is not watched after construction.
            foreach (var license in licenses) Licenses.Add(license);
        }
    }
}
