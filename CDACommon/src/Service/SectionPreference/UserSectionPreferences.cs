/*
 * A user's section display preferences: one SectionPreference per section ID ever seen.
 */
using System.Collections.Generic;

namespace CDACommon.Service.SectionPreference {
    public class UserSectionPreferences {
        public List<SectionPreference> Sections { get; set; } = new List<SectionPreference>();
    }
}
