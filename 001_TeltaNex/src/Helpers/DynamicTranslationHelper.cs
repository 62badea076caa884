/*
 * Looks up a localized string by key in the platform's AppResources, using the culture fetched
 * once from ILocalize and cached in ci. Any platform other than iOS or Android uses the UWP
 * resource name. A null key returns "", and a key with no entry is returned as it stands.
 */
using TeltaNex.Interfaces;
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Text;
using Xamarin.Forms;

namespace TeltaNex.Helpers
{
    public static class DynamicTranslationHelper
    {
        static CultureInfo ci = null;
        public static String GetTranslationString(String key)
        {
            if (ci == null)
                ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            if (key == null)
                return "";
            String ResourceId = "";
            if (Device.RuntimePlatform == "iOS")
                ResourceId = "TeltaNex.iOS.Resx.AppResources";
            else if (Device.RuntimePlatform == "Android")
                ResourceId = "TeltaNex.Droid.Resx.AppResources";
            else
                ResourceId = "TeltaNex.UWP.Resx.AppResources";

            ResourceManager temp = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            string localizedString = temp.GetString(key, ci);
            if (localizedString == null)
                localizedString = key;
            return localizedString;
        }
    }
}
