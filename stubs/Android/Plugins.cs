// Stand-in for the app's plugins and SDKs: settings, geolocator, in-app billing, permissions,
// current activity, App Center, FFImageLoading, the Octane video player and AudioManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.OS;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        /// <summary>Settings over the device's default shared preferences.</summary>
        public static ISettings Current => new SettingsImplementation();
    }

    class SettingsImplementation : ISettings
    {
        static Android.Content.ISharedPreferences Preferences(string fileName)
        {
            return Android.App.Application.Context.GetSharedPreferences(fileName ?? "default_preferences", Android.Content.FileCreationMode.Private);
        }

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null)
        {
            return Preferences(fileName).GetString(key, defaultValue);
        }

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            return Preferences(fileName).Edit().PutString(key, value).Commit();
        }
    }
}

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
            Timestamp = DateTimeOffset.Now;
        }

        public double Latitude { get; }
        public double Longitude { get; }
        public DateTimeOffset Timestamp { get; }
    }

    public class PositionEventArgs : EventArgs
    {
        public PositionEventArgs(Position position)
        {
            Position = position;
        }

        public Position Position { get; }
    }

    public enum GeolocationError
    {
        PositionUnavailable,
        Unauthorized
    }

    public class PositionErrorEventArgs : EventArgs
    {
        public PositionErrorEventArgs(GeolocationError error)
        {
            Error = error;
        }

        public GeolocationError Error { get; }
    }

    public enum ActivityType
    {
        Other,
        AutomotiveNavigation,
        Fitness,
        OtherNavigation
    }

    public class ListenerSettings
    {
        public ActivityType ActivityType { get; set; }
        public bool AllowBackgroundUpdates { get; set; }
    }

    public interface IGeolocator
    {
        double DesiredAccuracy { get; set; }
        bool IsListening { get; }
        event EventHandler<PositionEventArgs> PositionChanged;
        event EventHandler<PositionErrorEventArgs> PositionError;
        Task<Position> GetPositionAsync(TimeSpan? timeout = null);
        Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null);
        Task<bool> StopListeningAsync();
    }
}

namespace Plugin.Geolocator
{
    using Plugin.Geolocator.Abstractions;

    public static class CrossGeolocator
    {
        public static IGeolocator Current => Device;

        /// <summary>The device's position source, moved by the shell's gps command.</summary>
        public static GeolocatorImplementation Device { get; private set; } = new GeolocatorImplementation();

        internal static void Reset()
        {
            Device = new GeolocatorImplementation();
        }
    }

    public class GeolocatorImplementation : IGeolocator
    {
        Position position = new Position(48.137154, 11.576124);

        public double DesiredAccuracy { get; set; } = 5;
        public bool IsListening { get; private set; }
        public event EventHandler<PositionEventArgs> PositionChanged;
        public event EventHandler<PositionErrorEventArgs> PositionError;

        /// <summary>Without a fix, the request waits out its timeout and is cancelled.</summary>
        public async Task<Position> GetPositionAsync(TimeSpan? timeout = null)
        {
            var fix = position;
            if (fix == null)
            {
                await Task.Delay(timeout ?? System.Threading.Timeout.InfiniteTimeSpan);
                throw new TaskCanceledException("No position fix within the timeout");
            }
            return fix;
        }

        /// <summary>
        /// Only marks the geolocator as listening and ignores the minimum time, the minimum
        /// distance, the heading flag and the listener settings, so every MoveTo is reported at
        /// once. The plugin passes the time and the distance on to the platform's location updates.
        /// </summary>
        public Task<bool> StartListeningAsync(TimeSpan minimumTime, double minimumDistance, bool includeHeading = false, ListenerSettings listenerSettings = null)
        {
            IsListening = true;
            return Task.FromResult(true);
        }

        public Task<bool> StopListeningAsync()
        {
            IsListening = false;
            return Task.FromResult(true);
        }

        /// <summary>The device has no fix (location off) until it next moves.</summary>
        public void LoseFix()
        {
            position = null;
        }

        /// <summary>The device moves; listeners hear of it on the main thread.</summary>
        public void MoveTo(double latitude, double longitude)
        {
            position = new Position(latitude, longitude);
            if (IsListening)
            {
                var moved = position;
                Looper.MainLooper.Post(() => PositionChanged?.Invoke(this, new PositionEventArgs(moved)));
            }
        }
    }
}

namespace Plugin.InAppBilling.Abstractions
{
    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    public enum PurchaseState
    {
        Purchased,
        Canceled,
        Refunded,
        Purchasing,
        Failed,
        Restored,
        Deferred,
        PaymentPending,
        Unknown
    }

    public enum PurchaseError
    {
        BillingUnavailable,
        DeveloperError,
        ItemUnavailable,
        GeneralError,
        UserCancelled,
        AppStoreUnavailable,
        PaymentNotAllowed,
        PaymentInvalid,
        InvalidProduct,
        ProductRequestFailed,
        RestoreFailed,
        ServiceUnavailable,
        AlreadyOwned,
        NotOwned
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error) : base(error.ToString())
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public class InAppBillingProduct
    {
        public string ProductId { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
    }

    public interface IInAppBilling
    {
        Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase);
        Task DisconnectAsync();
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    }
}

namespace Plugin.InAppBilling
{
    using Plugin.InAppBilling.Abstractions;

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }

    /// <summary>
    /// The store answers unpaid: it holds no purchase and a purchase never completes. Only a test's
    /// own call to RecordPurchase puts one in it.
    /// </summary>
    public class InAppBillingImplementation : IInAppBilling
    {
        static readonly List<string> purchased = new List<string>();

        public static void RecordPurchase(string productId)
        {
            purchased.Add(productId);
        }

        public static void ClearPurchases()
        {
            purchased.Clear();
        }

        public static void HandleActivityResult(int requestCode, Android.App.Result resultCode, Android.Content.Intent data)
        {
        }

        /// <summary>
        /// Always answers true without reaching any store, whereas the plugin reports whether the
        /// billing service actually connected.
        /// </summary>
        public Task<bool> ConnectAsync(ItemType itemType = ItemType.InAppPurchase)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }

        /// <summary>
        /// The item type is ignored, so every recorded product comes back as Purchased for both
        /// in-app items and subscriptions. The plugin asks the store for purchases of the requested
        /// type only.
        /// </summary>
        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            var purchases = purchased.Select(id => new InAppBillingPurchase { ProductId = id, State = PurchaseState.Purchased }).ToList();
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(purchases);
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>
        /// Empty here, whereas the plugin completes its pending permission request with the granted
        /// results passed to this method.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Android.App.Activity Activity { get; set; }
        void Init(Android.App.Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();
    }

    class CurrentActivityImplementation : ICurrentActivity
    {
        public Android.App.Activity Activity { get; set; }

        /// <summary>
        /// Only stores the activity passed in. The plugin's Init also registers activity lifecycle
        /// callbacks on the application, so that Activity follows whichever activity is current.
        /// </summary>
        public void Init(Android.App.Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}

namespace Microsoft.AppCenter
{
    /// <summary>Sends nothing: there is no App Center here.</summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}

namespace FFImageLoading.Forms.Platform
{
    public class CachedImageRenderer
    {
        public static void Init(bool? enableFastRenderer)
        {
        }
    }
}

namespace Octane.Xamarin.Forms.VideoPlayer
{
    public abstract class VideoSource
    {
        public static VideoSource FromResource(string resource, Assembly assembly = null)
        {
            return new ResourceVideoSource(resource, assembly);
        }
    }

    public sealed class ResourceVideoSource : VideoSource
    {
        internal ResourceVideoSource(string resource, Assembly assembly)
        {
            Resource = resource;
            Assembly = assembly;
        }

        public string Resource { get; }
        public Assembly Assembly { get; }
    }
}

namespace Octane.Xamarin.Forms.VideoPlayer.Android
{
    public static class FormsVideoPlayer
    {
        /// <summary>Accepts no licence key: nothing plays video here.</summary>
        public static void Init(string licenseKey)
        {
        }
    }
}

namespace AudioManager
{
    public static class Initializer
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}

namespace AudioManager.Droid
{
    /// <summary>Finds the app's assets, which ship in the Assets folder beside the app.</summary>
    public static class AssetFolder
    {
        public static string PathOf(string name)
        {
            return Path.Combine(AppContext.BaseDirectory, "Assets", name);
        }
    }
}

namespace AudioManager.Audio
{
    public static class Manager
    {
        /// <summary>The sounds the device played, in order.</summary>
        public static List<string> Played { get; } = new List<string>();

        public static Task<bool> PlaySound(string name)
        {
            if (!File.Exists(Droid.AssetFolder.PathOf(name)))
                return Task.FromResult(false);
            Played.Add(name);
            return Task.FromResult(true);
        }
    }
}
