/*
 * Hosts the Xamarin.Forms app on Android and owns the device sensors the app reads. OnCreate swaps
 * in the main theme, publishes the activity through the static Instance, starts App Center, gets
 * the sensor and vibrator services, keeps the screen on, loads App and records display metrics in
 * App.StaticValues. Five array slots pair an Android Sensor with its listener object by fixed
 * index: 0 light, 1 linear acceleration, 2 rotation vector, 3 magnetic field, 4 gravity. Each
 * Activate method creates its pair on first use and registers the listener. The Deactivate methods
 * unregister it, and some also reset shared values or the flashlight.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

using TeltaNex.Droid.Sensors;
using Plugin.InAppBilling;
using Plugin.Permissions;
using Android.Content;
using Android.Hardware;
using Xamarin.Forms;
using FFImageLoading.Forms.Platform;
using Plugin.CurrentActivity;
using System;
using AudioManager.Droid;
using TeltaNex.Interfaces;
using TeltaNex.ViewModel;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace TeltaNex.Droid
{
    /// <summary>
    /// Portrait-only launcher activity. Because ScreenSize and Orientation are declared as handled
    /// changes, Android does not recreate the activity for them, so sensor registrations and
    /// Instance survive a rotation.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/splashscreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Backing field for Instance. It stays null until OnCreate runs.
        /// </summary>
        private static MainActivity instance = null;

        /// <summary>
        /// Set in OnCreate. The sensor listener objects are built with this activity, and other
        /// classes reach its window through this property.
        /// </summary>
        public static MainActivity Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Obtained in OnCreate. Every Activate and Deactivate method uses it, so none of them may
        /// run before OnCreate.
        /// </summary>
        internal SensorManager sensorManager;
        internal Android.OS.Vibrator vibrator;

        /// <summary>
        /// Parallel arrays indexed 0 to 4 as listed for the class. A slot is filled lazily by its
        /// Activate method and then reused.
        /// </summary>
        internal Sensor[] sensors = new Sensor[5];
        internal Java.Lang.Object[] sensorObjects = new Java.Lang.Object[5];

        public static bool haveGravity = false;
        public static bool haveAccelerometer = false;
        public static bool haveMagnetometer = false;

        protected override void OnCreate(Bundle bundle)
        {
            // Sets up the cached-image renderer before any Forms page is built.
            CachedImageRenderer.Init(true);

            // Layout resources that the AppCompat Forms activity inflates for its toolbar and tab
            // bar. They are set before base.OnCreate builds the window.
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.toolbar;
            Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.tabs;

            // Replaces the splash theme named in the Activity attribute, so the splash shows only
            // while the app starts.
            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(bundle);

            // Published before LoadApplication, so code that runs while App is built can already
            // use MainActivity.Instance.
            Instance = this;

            // Hands this activity and its bundle to the CurrentActivity plugin, which the billing
            // and permission plugins use.
            CrossCurrentActivity.Current.Init(this, bundle);

            // Starts App Center with the Analytics and Crashes services.
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET",
                   typeof(Analytics), typeof(Crashes));
            

            // Sensor service that all the Activate and Deactivate methods below depend on.
            sensorManager = GetSystemService(SensorService).JavaCast<SensorManager>();

            // Vibrator service, taken from the application context rather than from the activity.
            vibrator = ApplicationContext.GetSystemService(VibratorService).JavaCast<Android.OS.Vibrator>();

            // Keeps the display from sleeping while this window is visible.
            Window.SetFlags(Android.Views.WindowManagerFlags.KeepScreenOn, Android.Views.WindowManagerFlags.KeepScreenOn);

            Forms.Init(this, bundle);
            Octane.Xamarin.Forms.VideoPlayer.Android.FormsVideoPlayer.Init("YOUR_VIDEOPLAYER_LICENSE_KEY");
            // An exception while building App is written to the console and ends the app, so it
            // is reported instead of leaving a broken screen.
            try
            {
                // Builds the shared Forms App, including its first page.
                LoadApplication(new App());
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.Message);
                throw;
            }

            // Sizes are in raw pixels. Density converts density-independent units to pixels; for
            // example, 1080 pixels wide at density 3 is 360 units.
            App.StaticValues.ScreenWidth = Resources.DisplayMetrics.WidthPixels;
            App.StaticValues.ScreenHeight = Resources.DisplayMetrics.HeightPixels;
            App.StaticValues.XDPI = Resources.DisplayMetrics.Xdpi;
            App.StaticValues.YDPI = Resources.DisplayMetrics.Ydpi;
            App.StaticValues.Density = Resources.DisplayMetrics.Density;

            // Audio setup runs last, after App exists.
            AudioManager.Initializer.Initialize();
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Passes the result on to the billing plugin so that a pending purchase flow can
            // complete.
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // Lets the permissions plugin complete its awaited permission requests before the base
            // class handles the result.
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
        
        internal void ActivateLightSensor()
        {
            // Creates the light sensor and its listener only the first time, or again if either is
            // missing.
            if ((sensorObjects[0] == null) || (sensors[0] == null))
            {
                sensors[0] = sensorManager.GetDefaultSensor(SensorType.Light);
                sensorObjects[0] = new LightSensor(instance);
            }

            // Unregisters first so that a repeated Activate call does not leave the listener
            // registered twice.
            DeactivateLightSensor();
            sensorManager.RegisterListener((LightSensor)sensorObjects[0], sensors[0], SensorDelay.Normal);
        }

        internal void DeactivateLightSensor()
        {
            // Besides removing the Android listener, this also calls LightSensor.Unregister.
            sensorManager.UnregisterListener((LightSensor)sensorObjects[0], sensors[0]);
            ((LightSensor)sensorObjects[0]).Unregister();
        }

        internal void ActivateAccelerationSensor()
        {
            if ((sensorObjects[1] == null) || (sensors[1] == null))
            {
                sensors[1] = sensorManager.GetDefaultSensor(SensorType.LinearAcceleration);
                sensorObjects[1] = new LinearAcceleratorSensor(instance);
            }

            DeactivateAccelerationSensor();
            // Acceleration and rotation vector use the Fastest delay; light, magnetic field and
            // gravity use Normal.
            sensorManager.RegisterListener((LinearAcceleratorSensor)sensorObjects[1], sensors[1], SensorDelay.Fastest);
        }

        internal void DeactivateAccelerationSensor()
        {
            sensorManager.UnregisterListener((LinearAcceleratorSensor)sensorObjects[1], sensors[1]);

            // After motion sensing stops, the flashlight falls back to the manual choice. Blink
            // wins over Torch when both are set, and with neither set it turns off.
            if (SettingsViewModel.ManualBlinkActivation)
                DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Blink);
            else if (SettingsViewModel.ManualLightActivation)
                DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Torch);
            else
                DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Off);
        }

        internal void ActivateRotationVectorSensor()
        {
            if ((sensorObjects[2] == null) || (sensors[2] == null))
            {
                sensors[2] = sensorManager.GetDefaultSensor(SensorType.RotationVector);
                sensorObjects[2] = new OrientationSensor(instance);
            }

            DeactivateRotationVectorSensor();
            sensorManager.RegisterListener((OrientationSensor)sensorObjects[2], sensors[2], SensorDelay.Fastest);
        }

        internal void DeactivateRotationVectorSensor()
        {
            sensorManager.UnregisterListener((OrientationSensor)sensorObjects[2], sensors[2]);
        }

        internal void ActivateMagneticSensor()
        {
            if ((sensorObjects[3] == null) || (sensors[3] == null))
            {
                sensors[3] = sensorManager.GetDefaultSensor(SensorType.MagneticField);
                sensorObjects[3] = new MagnetometerSensor(instance);
            }

            DeactivateMagneticSesnor();
            sensorManager.RegisterListener((MagnetometerSensor)sensorObjects[3], sensors[3], SensorDelay.Normal);
        }

        internal void DeactivateMagneticSesnor()
        {
            sensorManager.UnregisterListener((MagnetometerSensor)sensorObjects[3], sensors[3]);

            // A value of -1 on all three axes stands for no current magnetometer reading.
            App.DynamicValues.MagneticFieldX = -1;
            App.DynamicValues.MagneticFieldY = -1;
            App.DynamicValues.MagneticFieldZ = -1;
        }

        internal void ActivateGravitySensor()
        {
            if ((sensorObjects[4] == null) || (sensors[4] == null))
            {
                sensors[4] = sensorManager.GetDefaultSensor(SensorType.Gravity);
                sensorObjects[4] = new GravitySensor(instance);
            }

            // Gravity uses slot 4 and the Normal delay.
            sensorManager.RegisterListener((GravitySensor)sensorObjects[4], sensors[4], SensorDelay.Normal);
        }

        internal void DeactivateGravitySensor()
        {
            sensorManager.UnregisterListener((GravitySensor)sensorObjects[4], sensors[4]);
        }
    }
}
