using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Plugin.InAppBilling;
using TeltaNex.Backend;
using TeltaNex.Device;
using TeltaNex.Helpers;
using TeltaNex.ViewModel;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TeltaNex.Tests
{
    /// <summary>
    /// The app on the stand-in phone, started by the device shell's own code, with the backend
    /// stand-in as its surroundings. Xamarin.Forms and the app keep static state, so each start
    /// resets what a new process would have fresh.
    /// </summary>
    public sealed class Phone : IDisposable
    {
        public static readonly BackendServer Server = StartServer();

        public const string UnlockProduct = "de.teltanex.teltanex.unlockapp";

        static BackendServer StartServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new BackendServer(port);
            Environment.SetEnvironmentVariable("TELTANEX_BACKEND_URL", server.BaseUrl);
            Environment.SetEnvironmentVariable("TELTANEX_DIRECTIONS_URL", server.BaseUrl + "maps/api/directions/json");
            return server;
        }

        public Phone(string deviceData = null, bool purchased = false)
        {
            DeviceData = deviceData ?? Path.Combine(Path.GetTempPath(), "teltanex-test-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("TELTANEX_DEVICE_DATA", DeviceData);
            GC.KeepAlive(Server);

            InAppBillingImplementation.ClearPurchases();
            if (purchased)
                InAppBillingImplementation.RecordPurchase(UnlockProduct);
            typeof(BaseViewModel).GetField("CustomPropertyChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            SettingsViewModel.ManualLightActivation = false;
            SettingsViewModel.ManualBlinkActivation = false;
            SettingsViewModel.LogicAllowed = true;
            SettingsViewModel.IsCalibratingSensibility = false;
            SettingsViewModel.CurrentLightSensorState = GlobalSensorState.Off;
            SettingsViewModel.CurrentAccelerometerSensorState = GlobalSensorState.Off;
            SettingsViewModel.CurrentRotationVectorSensorState = GlobalSensorState.Off;
            SettingsViewModel.CurrentMagnetometerSensorState = GlobalSensorState.Off;
            HomeViewModel.CurrentFlashlightState = FlashlightState.Off;
            HomeViewModel.IsScreenDimmed = false;
            FrameViewManager.FrameViewManager.infoboxDict.Clear();
            AWSRest.AuthToken = null;

            Shell = new DeviceShell(TextWriter.Null);
            BootOutput = Shell.Boot();
            Assert.Null(Shell.Crash);
        }

        public DeviceShell Shell { get; }
        public string DeviceData { get; }
        public string BootOutput { get; }

        /// <summary>Types one shell command and gives what the shell printed.</summary>
        public string Do(string command)
        {
            var output = Shell.Execute(command);
            Assert.Null(Shell.Crash);
            return output;
        }

        /// <summary>Starts the app on the Settings tab once its first load is done.</summary>
        public static Phone OnSettings(bool purchased = false)
        {
            var phone = new Phone(purchased: purchased);
            phone.Do("tab Settings");
            phone.Do("wait 1200");
            return phone;
        }

        /// <summary>Starts the app with the unlock purchased, restored at start, on the Settings tab.</summary>
        public static Phone Unlocked()
        {
            var phone = OnSettings(purchased: true);
            Assert.Contains("alert: Success | Your purchase was restored.", phone.Do("screen"));
            phone.Do("answer Ok");
            return phone;
        }

        public void Dispose()
        {
            Shell.Shutdown();
        }
    }
}
