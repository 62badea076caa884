namespace TeltaNex
{
    /// <summary>
    /// The latest sensor readings and the values derived from them.
    /// </summary>
    public class DynamicValues
    {
        public float Luxx;

        // Rotation vector as angles in degrees, and the reading before
        public float RotationAngleX;
        public float RotationAngleY;
        public float RotationAngleZ;
        public float LastRotationAngleX;
        public float LastRotationAngleY;
        public float LastRotationAngleZ;

        // Calibration of the forgotten-phone alarm
        public float MaxXCalibrateRot;
        public float MaxYCalibrateRot;
        public float MaxZCalibrateRot;
        public float StartXCalibrateRot;
        public float StartYCalibrateRot;
        public float StartZCalibrateRot;

        // Linear acceleration; the axes are the entries of AccelerometerValues
        public float[] AccelerometerValues = new float[3];
        public float AccelerometerX { get { return AccelerometerValues[0]; } set { AccelerometerValues[0] = value; } }
        public float AccelerometerY { get { return AccelerometerValues[1]; } set { AccelerometerValues[1] = value; } }
        public float AccelerometerZ { get { return AccelerometerValues[2]; } set { AccelerometerValues[2] = value; } }

        // Magnetic field in microtesla, -1 while not measured
        public float MagneticFieldX = -1;
        public float MagneticFieldY = -1;
        public float MagneticFieldZ = -1;
        public float[] MagneticValues;

        public float[] GravityValues = new float[3];

        // Orientation in radians
        public float CurrAzimut;
        public float CurrPitch;
        public float CurrRoll;

        /// <summary>Index of the brake light sensibility, into BRAKE_LIGHT_THRESHOLD.</summary>
        public int AccelerateId;
    }
}
