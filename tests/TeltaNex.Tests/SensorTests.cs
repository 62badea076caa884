/*
 * Drives the sensor-based features through shell commands on an unlocked Phone. A fact switches a
 * setting on, feeds readings with sensor, advances time with wait, and reads back the device state
 * and the screen text. The Device helper gives the lines listing the registered sensors, the torch
 * state and the sounds played. Each feature is checked both for acting on its readings and for
 * stopping when its switch or condition goes away.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace TeltaNex.Tests
{
    public class SensorTests
    {
        static string Device(Phone phone)
        {
            // Strips carriage returns so that checks for lines ending in \n hold whatever newline
            // the shell writes.
            return phone.Do("device").Replace("\r", "");
        }

        [Fact]
        public void AutoLightFollowsTheLightSensor()
        {
            using (var phone = Phone.Unlocked())
            {
                // Turning the switch on registers the light sensor and nothing else.
                phone.Do("toggle SettingAutoActivateLightSwitch on");
                Assert.Contains("sensors: Light\n", Device(phone));

                // A reading of 5 turns the torch on and a reading of 50 turns it off, so the
                // switching point lies between the two.
                phone.Do("sensor light 5");
                Assert.StartsWith("torch: on\n", Device(phone));
                phone.Do("sensor light 50");
                Assert.StartsWith("torch: off\n", Device(phone));

                // The torch is lit by a dark reading before the switch goes off. The empty sensor
                // list and the torch being off then show that switching off both unregisters the
                // sensor and puts the torch out.
                phone.Do("sensor light 5");
                phone.Do("toggle SettingAutoActivateLightSwitch off");
                var device = Device(phone);
                Assert.Contains("sensors: \n", device);
                Assert.StartsWith("torch: off\n", device);
            }
        }

        [Fact]
        public void BrakeLightBlinksAboveTheChosenThresholdAndReturnsToTheManualChoice()
        {
            using (var phone = Phone.Unlocked())
            {
                // Switching the brake light on and picking sensitivity index 2 registers the
                // linear acceleration sensor.
                phone.Do("toggle SettingBrakeLightSwitch on");
                phone.Do("pick SensibilityPicker 2");
                Assert.Contains("sensors: LinearAcceleration\n", Device(phone));

                // Index 2 brakes at 3 m/s²: 1.5 is not enough
                phone.Do("sensor linear 0 1.5 0");
                Assert.StartsWith("torch: off\n", Device(phone));

                // A smaller index brakes at a smaller deceleration
                phone.Do("pick SensibilityPicker 0");
                phone.Do("tab Home");
                // The flashlight is switched on by hand so that, once blinking ends, the torch is
                // expected back in that manual state.
                phone.Do("tap FlashlightButton");
                phone.Do("sensor linear 0 1.5 0");
                Assert.Contains("(blinking)", Device(phone));

                // Zero readings, separated by waits of 1100 ms and 600 ms, end the blinking, and
                // the torch is then on again as chosen by hand.
                phone.Do("sensor linear 0 0 0");
                phone.Do("wait 1100");
                phone.Do("sensor linear 0 0 0");
                phone.Do("wait 600");
                Assert.StartsWith("torch: on\n", Device(phone));
            }
        }

        [Fact]
        public void WeakMagneticFieldDisablesTheLogicAndAStrongOneEnablesIt()
        {
            using (var phone = Phone.Unlocked())
            {
                // With both switches on, the light and magnetic field sensors are registered.
                phone.Do("toggle SettingAutoActivateLightSwitch on");
                phone.Do("toggle SettingAutoTurnOnSwitch on");
                Assert.Contains("sensors: Light MagneticField\n", Device(phone));

                // The weak reading unregisters the light sensor and leaves only the magnetic one.
                // The Home tab then shows the paused notice with both light buttons disabled.
                phone.Do("sensor magnetic 20 10 5");
                Assert.Contains("sensors: MagneticField\n", Device(phone));
                phone.Do("tab Home");
                var home = phone.Do("screen");
                Assert.Contains("Label \"No magnet mount detected: the light logic is paused.\"", home);
                Assert.Contains("Button #FlashlightButton \"Light on\" [disabled]", home);
                Assert.Contains("Button #FlashBlinkButton \"Start blinking\" [disabled]", home);

                // A strong reading, 150 on one axis, registers the light sensor again after the
                // magnetic one and clears the notice and every disabled mark.
                phone.Do("sensor magnetic 150 0 0");
                Assert.Contains("sensors: MagneticField Light\n", Device(phone));
                home = phone.Do("screen");
                Assert.DoesNotContain("No magnet mount", home);
                Assert.DoesNotContain("[disabled]", home);
            }
        }

        [Fact]
        public void PhoneLyingStillFillsTheBarThenRingsUntilMoved()
        {
            string deviceData;
            // The first run only unlocks the app and keeps its DeviceData folder. The second Phone
            // reuses that folder.
            using (var phone = Phone.Unlocked())
                deviceData = phone.DeviceData;

            // Started again unlocked, the saved sensitivities are loaded
            using (var phone = new Phone(deviceData))
            {
                phone.Do("tab Settings");
                phone.Do("wait 1200");
                phone.Do("toggle SettingRememberPhoneSwitch on");
                Assert.Contains("sensors: RotationVector\n", Device(phone));
                // The calibration button is enabled once the switch is on.
                Assert.DoesNotContain("CalibrateSensitivityButton \"Calibrate sensitivity\" [disabled]", phone.Do("screen"));

                // Lying still, turned by about 11.5 degrees: each reading is compared with the one before
                phone.Do("tab Home");
                // Two equal readings, a wait of 1600 ms and a third reading must leave the alarm
                // bar part-filled, with a first decimal from 1 to 9.
                phone.Do("sensor rotation 0 0 0.1");
                phone.Do("sensor rotation 0 0 0.1");
                phone.Do("wait 1600");
                phone.Do("sensor rotation 0 0 0.1");
                Assert.Matches(@"ProgressBar #PhoneAlarmBar \[progress 0\.[1-9]", phone.Do("screen"));
                // Eight more seconds of the same reading, one each second, must play the alarm
                // sound at least twice in a row.
                for (int i = 0; i < 8; i++)
                {
                    phone.Do("wait 1000");
                    phone.Do("sensor rotation 0 0 0.1");
                }
                var sounds = Device(phone).Split('\n').Single(l => l.StartsWith("sounds:"));
                Assert.Contains("AlarmSound.mp3 AlarmSound.mp3", sounds);

                // A reading that differs (0.5 about x) empties the bar at once. The later reading,
                // a second on, plays no new sound, so the sounds line stays as it was.
                phone.Do("sensor rotation 0.5 0 0");
                Assert.Contains("ProgressBar #PhoneAlarmBar [progress 0.00]", phone.Do("screen"));
                phone.Do("wait 1000");
                phone.Do("sensor rotation 0.5 0 0");
                Assert.Equal(sounds, Device(phone).Split('\n').Single(l => l.StartsWith("sounds:")));
            }
        }

        [Fact]
        public void CalibrationKeepsTheLargestRotationForFiveSeconds()
        {
            using (var phone = Phone.Unlocked())
            {
                phone.Do("toggle SettingRememberPhoneSwitch on");
                // While calibrating, both the remember switch and the calibrate button are
                // disabled.
                phone.Do("tap CalibrateSensitivityButton");
                var screen = phone.Do("screen");
                Assert.Contains("Switch #SettingRememberPhoneSwitch [disabled] [on]", screen);
                Assert.Contains("Button #CalibrateSensitivityButton \"Calibrate sensitivity\" [disabled]", screen);

                // 0.1 turns the phone by about 11.5 degrees about z, 0.12 by about 13.8
                phone.Do("sensor rotation 0 0 0.1");
                phone.Do("sensor rotation 0 0 0.12");
                phone.Do("sensor rotation 0 0 0.11");
                // After the 5000 ms wait, the next reading ends calibration and both controls are
                // enabled again.
                phone.Do("wait 5000");
                phone.Do("sensor rotation 0 0 0.1");

                screen = phone.Do("screen");
                Assert.Contains("Switch #SettingRememberPhoneSwitch [on]", screen);
                Assert.Contains("Button #CalibrateSensitivityButton \"Calibrate sensitivity\"\n", screen.Replace("\r", ""));
                // The saved sensitivity is stored in Settings as a string and parsed as a float.
                // It must lie between 2.2 and 2.4.
                var saved = float.Parse(Helpers.Settings.Current.GetPhoneForgetXSensitivity);
                Assert.InRange(saved, 2.2f, 2.4f);
            }
        }
    }
}
