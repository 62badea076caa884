/*
 * String key-value settings store: save, load, check existence and delete entries by id.
 */
namespace TeltaNex.Interfaces
{
    interface IUserSettings
    {
        void SaveSetting(string id, string value);

        string LoadSetting(string id);

        bool SettingExists(string id);

        void DeleteSetting(string id);
    }
}
