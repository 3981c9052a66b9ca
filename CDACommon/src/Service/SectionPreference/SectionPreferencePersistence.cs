/*
 * Loads and saves the current user's section preferences through an ISectionPreferencePersister;
 * by default a JSON file per user under local application data.
 */
using Newtonsoft.Json;
using System;
using System.IO;

namespace CDACommon.Service.SectionPreference {
    public static class SectionPreferencePersistence {
        /// <summary>
        /// Settable so that tests can point it at a file of their own. The default is one file per
        /// Windows user name, under CDACommon in local application data.
        /// </summary>
        public static ISectionPreferencePersister Persister { get; set; } = new JsonFileSectionPreferencePersister(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CDACommon", Environment.UserName + ".sections.json"));

        public static UserSectionPreferences GetPreferences() {
            // Replaces a null from the persister with empty preferences, so callers never get
            // null; a JSON file that holds just null is one such case.
            return Persister.GetPreferences() ?? new UserSectionPreferences();
        }

        public static void SavePreferences(UserSectionPreferences prefs) {
            Persister.SavePreferences(prefs);
        }
    }

    public class JsonFileSectionPreferencePersister : ISectionPreferencePersister {
        private readonly string _path;

        public JsonFileSectionPreferencePersister(string path) {
            _path = path;
        }

        /// <summary>
        /// No file yet gives empty preferences.
        /// </summary>
        public UserSectionPreferences GetPreferences() {
            if (!File.Exists(_path)) {
                return new UserSectionPreferences();
            }

            // A file whose JSON is null gives null here, which GetPreferences above turns into
            // empty preferences.
            return JsonConvert.DeserializeObject<UserSectionPreferences>(File.ReadAllText(_path));
        }

        public void SavePreferences(UserSectionPreferences preferences) {
            // The CDACommon folder may not exist before the first save. WriteAllText then replaces
            // the whole file.
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, JsonConvert.SerializeObject(preferences, Formatting.Indented));
        }
    }
}
