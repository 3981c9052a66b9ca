/*
 * Contract for loading and saving the application settings object.
 */
namespace BEHEPCSMon.Config
{
    public interface IAppSettingsService
    {
        AppSettings Load();
        void Save(AppSettings settings);
    }
}
