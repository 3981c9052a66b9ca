/*
 * One body section of a document as the viewer lists it. SectionID is the section's code (falling
 * back to its first templateId root), so the same kind of section has the same ID in every
 * document; OrderIndex and IsVisible are the user's choices and raise PropertyChanged.
 */
using CDACommon.Extensions;
using System.ComponentModel;
using System.Xml;

namespace CDACommon.Service.SectionPreference {
    public class SectionDefinition : INotifyPropertyChanged {
        private int _orderIndex;
        private bool _isVisible = true;

        public string SectionID { get; }
        public string SectionTitle { get; }

        public int OrderIndex {
            get {
                return _orderIndex;
            }
            set {
                _orderIndex = value;
                NotifyPropertyChanged("OrderIndex");
            }
        }

        public bool IsVisible {
            get {
                return _isVisible;
            }
            set {
                _isVisible = value;
                NotifyPropertyChanged("IsVisible");
            }
        }

        public SectionDefinition(XmlNode section, int index) {
            SectionID = GetSectionID(section);
            SectionTitle = section.Child("title")?.InnerText.Trim() ?? "";
            _orderIndex = index;
        }

        /// <summary>
        /// Works on namespace-stripped and namespaced sections alike, so renderers and the view
        /// model agree on IDs.
        /// </summary>
        public static string GetSectionID(XmlNode section) {
            return section.Child("code").Attr("code") ?? section.Child("templateId").Attr("root");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
