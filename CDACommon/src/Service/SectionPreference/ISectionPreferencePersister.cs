/*
 * Contract for loading and saving a user's section preferences as a whole.
 */
namespace CDACommon.Service.SectionPreference {
    public interface ISectionPreferencePersister {
        UserSectionPreferences GetPreferences();
        void SavePreferences(UserSectionPreferences preferences);
    }
}
