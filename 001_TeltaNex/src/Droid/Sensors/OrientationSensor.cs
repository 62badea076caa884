/*
 * Turns each rotation vector reading into three angles in degrees, from 0 up to but not including
 * 360, and keeps them in App.DynamicValues along with the previous reading. While a sensitivity
 * calibration runs, it records the start angles and the largest change seen on each axis. After
 * five seconds it ends the calibration, re-enables the calibration controls on the settings page
 * and saves the maxima as settings. Outside calibration, it asks the settings view model to check
 * its forget timer when the remember-phone setting is on.
 */
using Android.App;
using Android.Hardware;
using Android.Runtime;
using TeltaNex.Helpers;
using TeltaNex.ViewModel;
using Xamarin.Forms;
using System;
using System.Linq;

namespace TeltaNex.Droid.Sensors
{
    public class OrientationSensor : Java.Lang.Object, ISensorEventListener
    {
        private MainActivity activity;
        private float[] orientation = new float[3];
        private float[] rMat = new float[9];

        public OrientationSensor(Activity activity)
        {
            this.activity = (MainActivity)activity;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
                // CALCULATION - START
                SensorManager.GetRotationMatrixFromVector(rMat, e.Values.ToArray());
                // GetOrientation fills orientation with azimuth, pitch and roll in radians, which
                // become the X, Y and Z angles below in that order.
                SensorManager.GetOrientation(rMat, orientation);

                // The previous reading is kept for the still-lying check
                App.DynamicValues.LastRotationAngleX = App.DynamicValues.RotationAngleX;
                App.DynamicValues.LastRotationAngleY = App.DynamicValues.RotationAngleY;
                App.DynamicValues.LastRotationAngleZ = App.DynamicValues.RotationAngleZ;

                // Adding 360 before taking the remainder maps negative angles into range: -π/2
                // gives -90 + 360 = 270, while π/2 gives 450 % 360 = 90.
                App.DynamicValues.RotationAngleX = (float)((orientation[0] * 180f / Math.PI) + 360) % 360;
                App.DynamicValues.RotationAngleY = (float)((orientation[1] * 180f / Math.PI) + 360) % 360;
                App.DynamicValues.RotationAngleZ = (float)((orientation[2] * 180f / Math.PI) + 360) % 360;

                if (SettingsViewModel.IsCalibratingSensibility)
                {
                    // All three start angles at 0 mean that no start has been captured yet for
                    // this calibration.
                    if(App.DynamicValues.StartXCalibrateRot == 0 && 
                        App.DynamicValues.StartYCalibrateRot == 0 && 
                        App.DynamicValues.StartZCalibrateRot == 0)
                    {
                        App.DynamicValues.StartXCalibrateRot = App.DynamicValues.RotationAngleX;
                        App.DynamicValues.StartYCalibrateRot = App.DynamicValues.RotationAngleY;
                        App.DynamicValues.StartZCalibrateRot = App.DynamicValues.RotationAngleZ;
                    }

                    TimeSpan calibSpan = DateTime.Now - SettingsViewModel.CalibrateStartDateTime;

                    // The window is five seconds from CalibrateStartDateTime, and the first
                    // reading at or past it ends the calibration.
                    if (calibSpan.TotalSeconds >= 5)
                    {
                        SettingsViewModel.IsCalibratingSensibility = false;
                        var switcht = App.MainTabPage.SettingsPage.Content.FindByName<Xamarin.Forms.Switch>("SettingRememberPhoneSwitch");
                        switcht.IsEnabled = true;
                        var button = App.MainTabPage.SettingsPage.Content.FindByName<Xamarin.Forms.Button>("CalibrateSensitivityButton");
                        button.IsEnabled = true;

                        // RESET
                        App.DynamicValues.StartXCalibrateRot = 0;
                        // Zeroing the start angles lets the next calibration capture fresh ones
                        // through the check above.
                        App.DynamicValues.StartYCalibrateRot = 0;
                        App.DynamicValues.StartZCalibrateRot = 0;

                        // The maxima are saved as strings in the phone-forget sensitivity
                        // settings, while the Max values themselves are left as they are here.
                        Settings.Current.GetPhoneForgetXSensitivity = App.DynamicValues.MaxXCalibrateRot.ToString();
                        Settings.Current.GetPhoneForgetYSensitivity = App.DynamicValues.MaxYCalibrateRot.ToString();
                        Settings.Current.GetPhoneForgetZSensitivity = App.DynamicValues.MaxZCalibrateRot.ToString();
                    }
                    else
                    {
                        // The current angle is compared against the start angle, both in degrees;
                        // both sides are made absolute before taking the difference.
                        var xDiff = Math.Abs(Math.Abs(App.DynamicValues.RotationAngleX) - Math.Abs(App.DynamicValues.StartXCalibrateRot));

                        // This keeps the largest change so far: a start of 30 followed by readings
                        // of 45 and then 40 leaves the maximum at 15.
                        if (App.DynamicValues.MaxXCalibrateRot < xDiff)
                        {
                            App.DynamicValues.MaxXCalibrateRot = xDiff;
                        }

                        var yDiff = Math.Abs(Math.Abs(App.DynamicValues.RotationAngleY) - Math.Abs(App.DynamicValues.StartYCalibrateRot));

                        if (App.DynamicValues.MaxYCalibrateRot < yDiff)
                        {
                            App.DynamicValues.MaxYCalibrateRot = yDiff;
                        }

                        var zDiff = Math.Abs(Math.Abs(App.DynamicValues.RotationAngleZ) - Math.Abs(App.DynamicValues.StartZCalibrateRot));

                        if (App.DynamicValues.MaxZCalibrateRot < zDiff)
                        {
                            App.DynamicValues.MaxZCalibrateRot = zDiff;
                        }
                    }
                }

                else
                {
                    // Only the text "true", ignoring case, starts the forget-timer check.
                    if (Settings.Current.SettingRememberPhoneState.ToLower() == "true")
                    {
                        App.MainTabPage.SettingsPage.ViewModel.CheckForgetTimer();
                    }
                }
        }
    }
}
