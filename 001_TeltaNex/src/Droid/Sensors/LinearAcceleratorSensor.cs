/*
 * Rotates each linear acceleration reading by the current device angles from the orientation
 * sensor and stores it as the shared accelerometer values. It then asks the settings view model to
 * check for accelerating or braking. Each rotation helper turns a three-element vector about one
 * axis in place and returns the same array, and RotateVectorAroundAxis applies them in the order
 * X, Y, Z.
 */
using Android.App;
using Android.Hardware;
using Android.Runtime;
using System;

namespace TeltaNex.Droid.Sensors
{
    public class LinearAcceleratorSensor : Java.Lang.Object, ISensorEventListener
    {
        private MainActivity activity;
        private float[] R = new float[16];
        private float[] I = new float[16];
        private float[] earthAcc = new float[16];
        private float[] inv = new float[16];

        public LinearAcceleratorSensor(Activity activity)
        {
            this.activity = (MainActivity)activity;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            App.DynamicValues.AccelerometerValues[0] = e.Values[0];
            App.DynamicValues.AccelerometerValues[1] = e.Values[1];
            App.DynamicValues.AccelerometerValues[2] = e.Values[2];

            // RotationAngleX and RotationAngleY are in degrees and are converted to radians and
            // negated, so 90 degrees becomes -π/2. The array is rotated in place.
            App.DynamicValues.AccelerometerValues = RotateVectorAroundAxis(App.DynamicValues.AccelerometerValues,
                -(float)Math.PI * App.DynamicValues.RotationAngleX / 180, 
                -(float)Math.PI * App.DynamicValues.RotationAngleY / 180, 0);

            App.MainTabPage.SettingsPage.ViewModel.AccelerateBrakeDetection();
        }

        public float[] RotateVectorAroundY(float[] v, float angle)
        {
            float sinAngle = (float)Math.Sin(angle);
            float cosAngle = (float)Math.Cos(angle);
            float x = v[0], z = v[2];
            v[0] = cosAngle * x + sinAngle * z;
            v[2] = cosAngle * z - sinAngle * x;
            return v;
        }

        public float[] RotateVectorAroundX(float[] v, float angle)
        {
            float sinAngle = (float)Math.Sin(angle);
            float cosAngle = (float)Math.Cos(angle);
            float y = v[1], z = v[2];
            // With an angle of π/2, the vector (0, 1, 0) becomes (0, 0, 1).
            v[1] = cosAngle * y - sinAngle * z;
            v[2] = sinAngle * y + cosAngle * z;
            return v;
        }

        public float[] RotateVectorAroundZ(float[] v, float angle)
        {
            float sinAngle = (float)Math.Sin(angle);
            float cosAngle = (float)Math.Cos(angle);
            float x = v[0], y = v[1];
            v[0] = cosAngle * x - sinAngle * y;
            v[1] = sinAngle * x + cosAngle * y;
            return v;
        }

        public float[] RotateVectorAroundAxis(float[] v, float xAngle, float yAngle, float zAngle)
        {
            // A zero angle skips that axis, leaving those components exactly as they were.
            if (xAngle != 0)
            {
                v = RotateVectorAroundX(v, xAngle);
            }
            if (yAngle != 0)
            {
                v = RotateVectorAroundY(v, yAngle);
            }
            if (zAngle != 0)
            {
                v = RotateVectorAroundZ(v, zAngle);
            }
            return v;
        }
    }
}
