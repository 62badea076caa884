/*
 * Platform sensor contract: an on/off switch keyed by GlobalSensorType, register and unregister
 * pairs for light, accelerometer and orientation only, plus sound playback by numeric id and a
 * vibration strength setter.
 */
namespace TeltaNex.Interfaces
{
    public interface ITeltaNexSensorManager
    {
        void SetSensorState(GlobalSensorType sensorType, GlobalSensorState sensorState);

        void RegisterLightSensor();
        void UnregisterLightSensor();
        void RegisterAccelerometerSensor();
        void UnregisterAccelerometerSensor();
        void RegisterOrientationSensor();
        void UnregisterOrientationSensor();
        void PlayFakeIOSSound(uint id);
        void SetVibrateStrength(float val);
    }
}
