/*
 * Listens for gravity readings and copies the x, y and z components of each event into the shared
 * App.DynamicValues.GravityValues array. Accuracy changes are ignored.
 */
using Android.App;
using Android.Hardware;
using Android.Runtime;
using TeltaNex.Interfaces;
using System;
using Xamarin.Forms;

namespace TeltaNex.Droid.Sensors
{
    public class GravitySensor : Java.Lang.Object, ISensorEventListener
    {
        private MainActivity activity;
        private float[] R = new float[9];
        private float[] I = new float[9];
        private float[] orientation = new float[3];

        public GravitySensor(Activity activity)
        {
            this.activity = (MainActivity)activity;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            // GravityValues must already hold at least three elements, because the components are
            // copied one by one rather than replacing the array.
            App.DynamicValues.GravityValues[0] = e.Values[0];
            App.DynamicValues.GravityValues[1] = e.Values[1];
            App.DynamicValues.GravityValues[2] = e.Values[2];
        }
    }
}
