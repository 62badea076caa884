/*
 * Stores each magnetic field reading in App.DynamicValues and combines it with the shared
 * accelerometer values to derive azimuth, pitch and roll in radians. If the auto turn-on setting
 * reads "false", it shuts the sensor off through MainActivity. Otherwise it hands over to the
 * settings view model for its on/off check.
 */
using Android.App;
using Android.Hardware;
using Android.Runtime;
using TeltaNex.Helpers;
using TeltaNex.ViewModel;
using System.Linq;
using System;
using Xamarin.Forms;

namespace TeltaNex.Droid.Sensors
{
    public class MagnetometerSensor : Java.Lang.Object, ISensorEventListener
    {
        private MainActivity activity;
        private float[] R = new float[9];
        private float[] I = new float[9];
        private float[] orientation = new float[3];

        public MagnetometerSensor(Activity activity)
        {
            this.activity = (MainActivity)activity;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            App.DynamicValues.MagneticFieldX = e.Values[0];
            App.DynamicValues.MagneticFieldY = e.Values[1];
            App.DynamicValues.MagneticFieldZ = e.Values[2];
            App.DynamicValues.MagneticValues = e.Values.ToArray();

            if (App.DynamicValues.MagneticValues != null && App.DynamicValues.AccelerometerValues != null)
            {
                // GetRotationMatrix returns false when it cannot build a matrix from the two
                // vectors, and the last orientation values then stay in place.
                var rotSuccess = SensorManager.GetRotationMatrix(R, I, App.DynamicValues.AccelerometerValues, App.DynamicValues.MagneticValues);

                if(rotSuccess)
                {
                    SensorManager.GetOrientation(R, orientation);

                    App.DynamicValues.CurrAzimut = orientation[0];
                    App.DynamicValues.CurrPitch = orientation[1];
                    App.DynamicValues.CurrRoll = orientation[2];
                }
            }

            string magneticState = Settings.Current.SettingAutoTurnOnState.ToLower();
            if (magneticState == "false")
            {
               // These -1 values overwrite the raw reading stored just above, so the rest of the
               // app sees -1 once the setting is "false".
               App.DynamicValues.MagneticFieldX = -1;
               App.DynamicValues.MagneticFieldY = -1;
               App.DynamicValues.MagneticFieldZ = -1;
                MainActivity.Instance.DeactivateMagneticSesnor();
            }
            else
            {
                App.MainTabPage.SettingsPage.ViewModel.OnOffStateCheck();
            }
        }
    }
}
