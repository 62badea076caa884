using System;

namespace TeltaNex
{
    /// <summary>
    /// Fixed values of the app; the screen values are filled in by the Android head at start.
    /// </summary>
    public class StaticValues
    {
        /// <summary>Names of the saved user settings, by EUserSettings index.</summary>
        public static readonly string[] UserSettings = Enum.GetNames(typeof(EUserSettings));

        /// <summary>Payload sent with the unlock purchase.</summary>
        public static readonly string UserSettingsIdentifier = "TeltaNexUnlockApp";

        /// <summary>Seconds the phone must lie still before the forgotten-phone alarm.</summary>
        public int ALARM_DELAY = 3;

        /// <summary>Seconds between two alarm sounds.</summary>
        public int AUDIO_SIGNAL_REPEAT_TIME = 1;

        /// <summary>Seconds the brake light keeps blinking once the deceleration ended.</summary>
        public double BRAKE_LIGHT_AFTER_DURATION = 1;

        /// <summary>Field strength in microtesla above which the magnet mount is detected.</summary>
        public float AUTOMATIC_ON_MAGNETIC_VALUE = 100f;

        /// <summary>Deceleration in m/s² that lights the brake light, one per sensibility picker item.</summary>
        public float[] BRAKE_LIGHT_THRESHOLD = { 1f, 2f, 3f, 4f, 5f };

        /// <summary>Window brightness of the dimmed screen, 0 to 1.</summary>
        public float DimmedBrightness = 0.1f;

        public int ScreenWidth;
        public int ScreenHeight;
        public float XDPI;
        public float YDPI;
        public float Density;
    }
}
