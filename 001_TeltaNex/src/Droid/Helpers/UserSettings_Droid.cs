/*
 * Implements IUserSettings on Android by keeping each setting as a string under its id, and
 * registers itself with Xamarin.Forms so that DependencyService can hand it to shared code. Every
 * method opens the same preferences file anew by name, so the methods keep no state of their own
 * and need no order of calls.
 */
using Android.Content;
using Android.OS;
using TeltaNex.Interfaces;
using System;
using System.Linq;
using System.Text;

[assembly: Xamarin.Forms.Dependency(typeof(TeltaNex.Droid.Helpers.UserSettings_Droid))]

namespace TeltaNex.Droid.Helpers
{
    /// <summary>
    /// Stores settings as strings in the private "TeltaNex" shared preferences file.
    /// </summary>
    class UserSettings_Droid : IUserSettings
    {
        //-------------------------------------
        public void DeleteSetting(string id)
        {
            // The key is removed, so SettingExists returns false afterwards.
            var prefs = Android.App.Application.Context.GetSharedPreferences("TeltaNex", FileCreationMode.Private);
            prefs.Edit().Remove(id).Commit();
        }
        //-------------------------------------
        public string LoadSetting(string id)
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("TeltaNex", FileCreationMode.Private);
            // A missing key yields null rather than an empty string, so callers can tell an unset
            // value from one saved as empty.
            var result = prefs.GetString(id, null);

            return result;
        }
        //-------------------------------------
        public void SaveSetting(string id, string value)
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("TeltaNex", FileCreationMode.Private);
            var prefEditor = prefs.Edit();
            prefEditor.PutString(id, value);
            // Commit writes to storage before returning, but its success result is not checked.
            prefEditor.Commit();
        }
        //-------------------------------------
        public bool SettingExists(string id)
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences("TeltaNex", FileCreationMode.Private);

            return prefs.Contains(id);
        }
        //-------------------------------------
    }
}
