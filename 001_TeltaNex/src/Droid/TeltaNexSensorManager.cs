/*
 * Maps each sensor type to its activate/deactivate pair on MainActivity.Instance, then records the
 * new state in the matching static SettingsViewModel field, so the stored state follows every
 * switch made through SetSensorState. The Register/Unregister methods are one-line shortcuts into
 * it for light, accelerometer and orientation. The magnetometer switches only through
 * SetSensorState. The class also plays the alarm sound and runs the activity's vibrator.
 */
using AudioManager.Audio;
using TeltaNex.Droid;
using TeltaNex.Interfaces;
using TeltaNex.ViewModel;
using Xamarin.Forms;

[assembly: Dependency(typeof(TeltaNexSensorManager))]
namespace TeltaNex.Droid
{
    /// <summary>
    /// Switches the activity's sensor listeners and keeps the state of each in SettingsViewModel.
    /// </summary>
    public class TeltaNexSensorManager : ITeltaNexSensorManager
    {
        public void SetSensorState(GlobalSensorType sensorType, GlobalSensorState sensorState)
        {
            // Any state other than On deactivates the listener, yet the field below stores the
            // state exactly as passed.
            bool on = sensorState == GlobalSensorState.On;

            // A sensor type with no case here falls through, with nothing switched and nothing
            // stored.
            switch (sensorType)
            {
                case GlobalSensorType.Light:
                    if (on)
                        MainActivity.Instance.ActivateLightSensor();
                    else
                        MainActivity.Instance.DeactivateLightSensor();
                    SettingsViewModel.CurrentLightSensorState = sensorState;
                    break;
                case GlobalSensorType.Accelerometer:
                    if (on)
                        MainActivity.Instance.ActivateAccelerationSensor();
                    else
                        MainActivity.Instance.DeactivateAccelerationSensor();
                    SettingsViewModel.CurrentAccelerometerSensorState = sensorState;
                    break;
                case GlobalSensorType.Orientation:
                    if (on)
                        MainActivity.Instance.ActivateRotationVectorSensor();
                    else
                        MainActivity.Instance.DeactivateRotationVectorSensor();
                    SettingsViewModel.CurrentRotationVectorSensorState = sensorState;
                    break;
                case GlobalSensorType.Magnetometer:
                    if (on)
                        MainActivity.Instance.ActivateMagneticSensor();
                    else
                        MainActivity.Instance.DeactivateMagneticSesnor();
                    SettingsViewModel.CurrentMagnetometerSensorState = sensorState;
                    break;
            }
        }

        public void RegisterLightSensor()
        {
            SetSensorState(GlobalSensorType.Light, GlobalSensorState.On);
        }

        public void UnregisterLightSensor()
        {
            SetSensorState(GlobalSensorType.Light, GlobalSensorState.Off);
        }

        public void RegisterAccelerometerSensor()
        {
            SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.On);
        }

        public void UnregisterAccelerometerSensor()
        {
            SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.Off);
        }

        public void RegisterOrientationSensor()
        {
            SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.On);
        }

        public void UnregisterOrientationSensor()
        {
            SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.Off);
        }

        /// <summary>
        /// Android has no iOS system sounds; the app's own alarm sound stands in for them.
        /// </summary>
        public async void PlayFakeIOSSound(uint id)
        {
            // The method returns to its caller at this await, so the caller goes on while the
            // sound plays.
            await Manager.PlaySound("AlarmSound.mp3");
        }

        /// <summary>
        /// Vibrates for val seconds.
        /// </summary>
        public void SetVibrateStrength(float val)
        {
            // Seconds become milliseconds and any fraction of a millisecond is cut off: 0.25 gives
            // 250, 0.0004 gives 0.
            MainActivity.Instance.vibrator.Vibrate((long)(val * 1000));
        }
    }
}
