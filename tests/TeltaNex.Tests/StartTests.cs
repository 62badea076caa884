/*
 * Checks the state right after a start with no purchase: the Android application and activity
 * types, the three tabs with Home selected, the Home buttons, and the locked Settings tab.
 */
using TeltaNex.Droid;
using Xunit;

namespace TeltaNex.Tests
{
    public class StartTests
    {
        [Fact]
        public void AppStartsWithItsThreeTabs()
        {
            using (var phone = new Phone())
            {
                // The shell builds MainApplication and MainActivity, and MainActivity.Instance is
                // that same activity.
                Assert.IsType<MainApplication>(phone.Shell.Application);
                Assert.IsType<MainActivity>(phone.Shell.Activity);
                Assert.Same(phone.Shell.Activity, MainActivity.Instance);

                // The star marks the selected tab, Home at index 0. Carriage returns are removed
                // so that the exact text compares equal.
                Assert.Equal("* 0 Home\n  1 Settings\n  2 Directions\n", phone.Do("tabs").Replace("\r", ""));
                var home = phone.Do("screen");
                Assert.Contains("Button #FlashlightButton \"Light on\"", home);
                Assert.Contains("Button #FlashBlinkButton \"Start blinking\"", home);
                Assert.Contains("Button #DimScreenButton \"Dim screen\"", home);
            }
        }

        [Fact]
        public void SettingsAreLockedWithoutPurchase()
        {
            using (var phone = Phone.OnSettings())
            {
                var screen = phone.Do("screen");
                Assert.Contains("Frame #InAppPurchaseFrame", screen);
                // Without the purchase, every premium frame is grey and every premium control is
                // disabled. Login and register are offered, and logout is not shown.
                foreach (var frame in new[] { "AutoActivateLightFrame", "BrakeLightFrame", "AutoTurnOnFrame", "ActivateNavigationFrame", "RememberPhoneFrame" })
                    Assert.Contains("Frame #" + frame + " [background Gray]", screen);
                foreach (var control in new[] { "Switch #SettingAutoActivateLightSwitch", "Switch #SettingBrakeLightSwitch", "Picker #SensibilityPicker", "Switch #SettingAutoTurnOnSwitch", "Switch #SettingActivateNavigationSwitch", "Switch #SettingRememberPhoneSwitch" })
                    Assert.Contains(control + " [disabled]", screen);
                Assert.Contains("Button #AccountingLogin \"Login\"", screen);
                Assert.Contains("Button #AccountingRegister \"Register\"", screen);
                Assert.DoesNotContain("AccountingLogout", screen);
            }
        }
    }
}
