/*
 * Covers the unlock purchase: a purchase the store does not complete, a recorded purchase restored
 * by the purchase button, and the settings that an unlocked start reads back. Restart facts keep
 * DeviceData from the first Phone and pass it to a second one. The second start therefore sees
 * what the first one saved, while the static state is reset.
 */
using Plugin.InAppBilling;
using TeltaNex.Helpers;
using Xunit;

namespace TeltaNex.Tests
{
    public class UnlockTests
    {
        /// <summary>
        /// The frames that the unlock turns from grey to white.
        /// </summary>
        static readonly string[] PremiumFrames = { "AutoActivateLightFrame", "BrakeLightFrame", "AutoTurnOnFrame", "ActivateNavigationFrame", "RememberPhoneFrame" };

        [Fact]
        public void PurchaseDoesNotCompleteInTheStore()
        {
            using (var phone = Phone.OnSettings())
            {
                // With no recorded purchase, the tap shows a failure alert whose only answer is
                // Abort. After answering, the purchase frame and the locked switches remain.
                Assert.Contains("alert: Purchase failed | The purchase was not completed. | [Abort]", phone.Do("tap InAppPurchaseButton"));
                phone.Do("answer Abort");
                var screen = phone.Do("screen");
                Assert.Contains("Frame #InAppPurchaseFrame", screen);
                Assert.Contains("Switch #SettingBrakeLightSwitch [disabled]", screen);
            }
        }

        [Fact]
        public void RecordedPurchaseIsRestoredAndUnlocksThePremiumSettings()
        {
            using (var phone = Phone.OnSettings())
            {
                // Recording the product before the tap lets the tap find it and report it as
                // restored.
                InAppBillingImplementation.RecordPurchase(Phone.UnlockProduct);
                Assert.Contains("alert: Purchase restored |", phone.Do("tap InAppPurchaseButton"));
                phone.Do("answer Ok");

                var screen = phone.Do("screen");
                Assert.DoesNotContain("InAppPurchaseFrame", screen);
                foreach (var frame in PremiumFrames)
                    Assert.Contains("Frame #" + frame + " [background White]", screen);
                // The calibrate button is cut from the text first because it is still disabled
                // here; every other control must be enabled.
                Assert.DoesNotContain("[disabled]", screen.Replace("CalibrateSensitivityButton \"Calibrate sensitivity\" [disabled]", ""));
                // The unlock is also stored as the string true under UnlockApp in the TeltaNex
                // shared preferences.
                Assert.Equal("true", Android.App.Application.Context.GetSharedPreferences("TeltaNex", Android.Content.FileCreationMode.Private).GetString("UnlockApp", null));
            }
        }

        [Fact]
        public void UnlockedStartLoadsTheSavedSettings()
        {
            string deviceData;
            using (var phone = Phone.Unlocked())
            {
                deviceData = phone.DeviceData;
                // Values written through Settings.Current in the first run are saved under
                // DeviceData and read back by the second start.
                Settings.Current.SettingAutoTurnOnState = "True";
                Settings.Current.SettingSensibilityIndex = "3";
                Settings.Current.GetPhoneForgetXSensitivity = "0.5";
            }

            using (var phone = new Phone(deviceData))
            {
                phone.Do("tab Settings");
                // The wait output is kept together with the screen, so an alert raised during
                // loading would also fail the check.
                var screen = phone.Do("wait 1200") + phone.Do("screen");
                Assert.DoesNotContain("alert:", screen);
                Assert.Contains("Switch #SettingAutoTurnOnSwitch [on]", screen);
                Assert.Contains("Picker #SensibilityPicker [picked 3 \"Less sensitive\"]", screen);
                // Index 3 reaches App.DynamicValues.AccelerateId and 0.5 reaches MaxXCalibrateRot.
                // The saved auto-turn-on state registers the magnetic field sensor.
                Assert.Equal(3, App.DynamicValues.AccelerateId);
                Assert.Equal(0.5f, App.DynamicValues.MaxXCalibrateRot);
                Assert.Contains("sensors: MagneticField", phone.Do("device"));
            }
        }

        [Fact]
        public void ToggledSettingIsSavedActedOnAndKeptOverARestart()
        {
            string deviceData;
            using (var phone = Phone.Unlocked())
            {
                deviceData = phone.DeviceData;
                // Toggling saves True at once and registers the sensor. After the restart, the
                // switch reads back as on and the sensor is registered again without any tap.
                phone.Do("toggle SettingBrakeLightSwitch on");
                Assert.Equal("True", Settings.Current.SettingBrakelightState);
                Assert.Contains("sensors: LinearAcceleration", phone.Do("device"));
            }

            using (var phone = new Phone(deviceData))
            {
                phone.Do("tab Settings");
                phone.Do("wait 1200");
                Assert.Contains("Switch #SettingBrakeLightSwitch [on]", phone.Do("screen"));
                Assert.Contains("sensors: LinearAcceleration", phone.Do("device"));
            }
        }
    }
}
