/*
 * A user's section display preferences: one SectionPreference per section ID ever seen.
 */
using System.Collections.Generic;

namespace CDACommon.Service.SectionPreference {
    public class UserSectionPreferences {
        private List<SectionPreference> _sections = new List<SectionPreference>();

        public List<SectionPreference> Sections {
            get {
                return _sections;
            }
            set {
                _sections = value ?? new List<SectionPreference>();
            }
        }
    }
}
