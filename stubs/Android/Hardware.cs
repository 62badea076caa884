// Stand-in for Android's sensor framework and the Camera2 torch.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1,
        MagneticField = 2,
        Light = 5,
        Gravity = 9,
        LinearAcceleration = 10,
        RotationVector = 11
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3
    }

    public enum SensorStatus
    {
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3
    }

    public class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type)
        {
            Type = type;
        }

        public SensorType Type { get; }
    }

    public class SensorEvent : Java.Lang.Object
    {
        public SensorEvent(Sensor sensor, float[] values)
        {
            Sensor = sensor;
            Values = values;
        }

        public Sensor Sensor { get; }
        public IList<float> Values { get; }
    }

    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public class SensorManager : Java.Lang.Object
    {
        readonly Dictionary<SensorType, Sensor> sensors = new Dictionary<SensorType, Sensor>();
        readonly List<KeyValuePair<ISensorEventListener, Sensor>> registrations = new List<KeyValuePair<ISensorEventListener, Sensor>>();

        public IEnumerable<SensorType> RegisteredTypes => registrations.Select(r => r.Value.Type);

        public Sensor GetDefaultSensor(SensorType type)
        {
            // Any type gives a sensor here, made once and then cached. Android's GetDefaultSensor
            // gives null when the device has no sensor of that type.
            if (!sensors.TryGetValue(type, out var sensor))
                sensors[type] = sensor = new Sensor(type);
            return sensor;
        }

        /// <summary>
        /// The rate is ignored, and registering never fails for a non-null sensor. Readings reach
        /// listeners only through Dispatch, not on a schedule as on Android.
        /// </summary>
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rate)
        {
            if (listener == null || sensor == null)
                return false;
            registrations.Add(new KeyValuePair<ISensorEventListener, Sensor>(listener, sensor));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener, Sensor sensor)
        {
            registrations.RemoveAll(r => r.Key == listener && r.Value == sensor);
        }

        /// <summary>The device sends one reading to every listener registered for that sensor.</summary>
        public void Dispatch(SensorType type, float[] values)
        {
            foreach (var registration in registrations.Where(r => r.Value.Type == type).ToList())
                registration.Key.OnSensorChanged(new SensorEvent(registration.Value, (float[])values.Clone()));
        }

        /// <summary>Rotation matrix (3x3 or 4x4) from a rotation vector, as Android documents it.</summary>
        public static void GetRotationMatrixFromVector(float[] R, float[] rotationVector)
        {
            float q1 = rotationVector[0], q2 = rotationVector[1], q3 = rotationVector[2], q0;
            if (rotationVector.Length >= 4)
            {
                q0 = rotationVector[3];
            }
            else
            {
                q0 = 1 - q1 * q1 - q2 * q2 - q3 * q3;
                q0 = q0 > 0 ? (float)Math.Sqrt(q0) : 0;
            }

            float[] m =
            {
                1 - 2 * q2 * q2 - 2 * q3 * q3, 2 * q1 * q2 - 2 * q3 * q0, 2 * q1 * q3 + 2 * q2 * q0,
                2 * q1 * q2 + 2 * q3 * q0, 1 - 2 * q1 * q1 - 2 * q3 * q3, 2 * q2 * q3 - 2 * q1 * q0,
                2 * q1 * q3 - 2 * q2 * q0, 2 * q2 * q3 + 2 * q1 * q0, 1 - 2 * q1 * q1 - 2 * q2 * q2
            };
            Store(R, m);
        }

        /// <summary>Azimuth, pitch and roll in radians from a rotation matrix.</summary>
        public static float[] GetOrientation(float[] R, float[] values)
        {
            int row = R.Length == 16 ? 4 : 3;
            values[0] = (float)Math.Atan2(R[1], R[row + 1]);
            values[1] = (float)Math.Asin(-R[2 * row + 1]);
            values[2] = (float)Math.Atan2(-R[2 * row], R[2 * row + 2]);
            return values;
        }

        /// <summary>
        /// Rotation matrix R and inclination matrix I from gravity and the geomagnetic field; false
        /// in free fall or next to a strong magnet, where no orientation can be found.
        /// </summary>
        public static bool GetRotationMatrix(float[] R, float[] I, float[] gravity, float[] geomagnetic)
        {
            float ax = gravity[0], ay = gravity[1], az = gravity[2];
            float normA2 = ax * ax + ay * ay + az * az;
            const float g = 9.81f;
            if (normA2 < 0.01f * g * g)
                return false;

            float ex = geomagnetic[0], ey = geomagnetic[1], ez = geomagnetic[2];
            float hx = ey * az - ez * ay, hy = ez * ax - ex * az, hz = ex * ay - ey * ax;
            float normH = (float)Math.Sqrt(hx * hx + hy * hy + hz * hz);
            if (normH < 0.1f)
                return false;

            hx /= normH; hy /= normH; hz /= normH;
            float normA = (float)Math.Sqrt(normA2);
            ax /= normA; ay /= normA; az /= normA;
            float mx = ay * hz - az * hy, my = az * hx - ax * hz, mz = ax * hy - ay * hx;

            if (R != null)
                Store(R, new[] { hx, hy, hz, mx, my, mz, ax, ay, az });

            if (I != null)
            {
                float normE = (float)Math.Sqrt(ex * ex + ey * ey + ez * ez);
                float c = (ex * mx + ey * my + ez * mz) / normE;
                float s = (ex * ax + ey * ay + ez * az) / normE;
                Store(I, new[] { 1, 0, 0, 0, c, s, 0, -s, c });
            }
            return true;
        }

        static void Store(float[] target, float[] m3)
        {
            if (target.Length == 9)
            {
                Array.Copy(m3, target, 9);
                return;
            }
            Array.Clear(target, 0, target.Length);
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    target[r * 4 + c] = m3[r * 3 + c];
            target[15] = 1;
        }
    }
}

namespace Android.Hardware.Camera2
{
    public class CameraManager : Java.Lang.Object
    {
        public bool TorchOn { get; private set; }

        /// <summary>How often the torch changed state, so the device can tell a blinking torch.</summary>
        public int TorchChanges { get; private set; }

        public string[] GetCameraIdList()
        {
            // This always reports one camera, with the id "0", whatever the device has. Android
            // lists the ids of the device's cameras.
            return new[] { "0" };
        }

        public void SetTorchMode(string cameraId, bool enabled)
        {
            // The camera id is ignored, so any id, null included, switches the one torch. Android
            // throws an IllegalArgumentException for a null id.
            if (TorchOn != enabled)
                TorchChanges++;
            TorchOn = enabled;
        }
    }
}
