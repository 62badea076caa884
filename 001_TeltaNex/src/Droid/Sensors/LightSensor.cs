/*
 * Switches the flashlight on in the dark and off again in the light, driven by each light sensor
 * reading, as long as the automatic light setting is on. Every lux reading is stored in
 * App.DynamicValues.Luxx, and the flashlight is changed through the global IFlashlightManager from
 * the dependency service.
 */
using Android.App;
using Android.Hardware;
using Android.Runtime;
using TeltaNex.Helpers;
using TeltaNex.Interfaces;
using TeltaNex.ViewModel;
using Xamarin.Forms;

namespace TeltaNex.Droid.Sensors
{
    public class LightSensor : Java.Lang.Object, ISensorEventListener
    {
        private MainActivity activity;
        /// <summary>
        /// This lux threshold is shared by all instances: a reading below it turns the torch on,
        /// and a reading at or above it turns the torch off.
        /// </summary>
        public static float LuxActivationStrength = 10;

        public LightSensor(Activity activity)
        {
            this.activity = (MainActivity)activity;
        }

        public void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
        {

        }

        public void OnSensorChanged(SensorEvent e)
        {
            App.DynamicValues.Luxx = e.Values[0];

            string currentState = Settings.Current.SettingAutoActivateLightState.ToLower();
            if(currentState == "true")
            {
                if (!SettingsViewModel.ManualLightActivation && HomeViewModel.CurrentFlashlightState == FlashlightState.Off)
                {
                    // With the threshold at 10, a reading of 4 while the flashlight is off turns
                    // the torch on. A later reading of 12 reaches the branch below and turns it
                    // off again.
                    if (e.Values[0] < LuxActivationStrength)
                    {
                        DependencyService.Get<IFlashlightManager>(DependencyFetchTarget.GlobalInstance).SetFlashlightState(FlashlightState.Torch);
                    }
                }
                else if(!SettingsViewModel.ManualLightActivation && !SettingsViewModel.ManualBlinkActivation && 
                    !SettingsViewModel.ManualBlinkActivation && HomeViewModel.CurrentFlashlightState != FlashlightState.Blink
                    && e.Values[0] >= LuxActivationStrength)
                {
                    DependencyService.Get<IFlashlightManager>(DependencyFetchTarget.GlobalInstance).SetFlashlightState(FlashlightState.Off);
                }
            }
            else
            {
                // Any setting value other than "true", compared in lower case, leads here on every
                // reading. This turns the flashlight off only if it is on and neither manual flag
                // is set.
                Unregister();
            }
        }

        internal void Unregister()
        {
            if (HomeViewModel.CurrentFlashlightState != FlashlightState.Off &&
                   !SettingsViewModel.ManualLightActivation && !SettingsViewModel.ManualBlinkActivation)
            {
                DependencyService.Get<IFlashlightManager>(DependencyFetchTarget.GlobalInstance).SetFlashlightState(FlashlightState.Off);
            }
        }
    }
}
