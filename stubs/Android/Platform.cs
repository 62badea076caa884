// Stand-in for the Android runtime and framework APIs that the app's Android head calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Java.Lang
{
    public class Object : Android.Runtime.IJavaObject, IDisposable
    {
        /// <summary>
        /// This does nothing. In Xamarin.Android, Dispose releases the reference to the Java peer.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        static Locale defaultLocale;

        public Locale(string language, string country)
        {
            // Language and country are stored as given, where Java lowercases the language and
            // uppercases the country.
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }

        /// <summary>The device's locale: the current culture unless set.</summary>
        public static Locale Default
        {
            get
            {
                if (defaultLocale != null)
                    return defaultLocale;
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // An invariant culture gives en_US. Otherwise the country is the last part of the
                // culture name, so "zh-Hans-CN" gives zh and CN.
                if (string.IsNullOrEmpty(culture.Name))
                    return new Locale("en", "US");
                var parts = culture.Name.Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
            set { defaultLocale = value; }
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
        }
    }
}

namespace Android.Runtime
{
    public interface IJavaObject
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer,
        TransferLocalRef,
        TransferGlobalRef
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this IJavaObject instance) where T : class, IJavaObject
        {
            // This is a plain C# cast, which throws unless the object's managed class implements
            // T. Xamarin.Android's JavaCast checks the Java type instead and can make a new
            // wrapper.
            return (T)instance;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        SensorPortrait = 7
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0
    }

    public class Intent : Java.Lang.Object
    {
    }

    public abstract class Context : Java.Lang.Object
    {
        public const string SensorService = "sensor";
        public const string VibratorService = "vibrator";
        public const string CameraService = "camera";

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case SensorService: return DeviceServices.Sensors;
                case VibratorService: return DeviceServices.Vibrator;
                case CameraService: return DeviceServices.Camera;
                default: return null;
            }
        }

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // Each call makes a new object over the same file, so values are shared only through
            // the file. Android returns one instance per name.
            return new SharedPreferences(name);
        }
    }

    public interface ISharedPreferences
    {
        string GetString(string key, string defValue);
        bool Contains(string key);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    /// <summary>One JSON file a name in the folder TELTANEX_DEVICE_DATA, so values survive a restart.</summary>
    class SharedPreferences : ISharedPreferences, ISharedPreferencesEditor
    {
        readonly string path;
        readonly Dictionary<string, string> pending = new Dictionary<string, string>();

        public SharedPreferences(string name)
        {
            var folder = Environment.GetEnvironmentVariable("TELTANEX_DEVICE_DATA");
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Path.GetTempPath(), "teltanex-device");
            path = Path.Combine(folder, name + ".json");
        }

        Dictionary<string, string> Read()
        {
            if (!File.Exists(path))
                return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
        }

        public string GetString(string key, string defValue)
        {
            return Read().TryGetValue(key, out var value) ? value : defValue;
        }

        public bool Contains(string key)
        {
            return Read().ContainsKey(key);
        }

        public ISharedPreferencesEditor Edit()
        {
            // Edit returns this same object after dropping uncommitted changes, so two editors
            // taken from one object share their changes. Android gives a fresh editor on each
            // call.
            pending.Clear();
            return this;
        }

        public ISharedPreferencesEditor PutString(string key, string value)
        {
            pending[key] = value;
            return this;
        }

        /// <summary>As on Android, a null value removes the key on Commit.</summary>
        public ISharedPreferencesEditor Remove(string key)
        {
            pending[key] = null;
            return this;
        }

        public bool Commit()
        {
            var values = Read();
            foreach (var entry in pending)
                if (entry.Value == null)
                    values.Remove(entry.Key);
                else
                    values[entry.Key] = entry.Value;
            pending.Clear();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(values));
            return true;
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// These are fixed values for a 1080 by 1920 screen at 420 dpi. Android fills them in from
        /// the device's display.
        /// </summary>
        public int WidthPixels { get; set; } = 1080;
        public int HeightPixels { get; set; } = 1920;
        public float Xdpi { get; set; } = 420f;
        public float Ydpi { get; set; } = 420f;
        public float Density { get; set; } = 2.625f;
    }
}

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Application : Context
    {
        static readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public static Context Context { get; private set; }

        public Application(IntPtr javaReference, Runtime.JniHandleOwnership transfer)
        {
            // The Java handle arguments are ignored. The newest application becomes the static
            // Context, and callbacks registered by an earlier one are dropped.
            Context = this;
            callbacks.Clear();
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            callbacks.Remove(callback);
        }

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var callback in callbacks.ToList())
                call(callback);
        }

        public interface IActivityLifecycleCallbacks : Runtime.IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Activity : Context
    {
        public Views.Window Window { get; } = new Views.Window();
        public Content.Res.Resources Resources { get; } = new Content.Res.Resources();
        public int ThemeResId { get; private set; }

        public void SetTheme(int resId)
        {
            ThemeResId = resId;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // What the device does to the activity, in Android's order.
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        public void PerformStart()
        {
            OnStart();
            Application.Dispatch(c => c.OnActivityStarted(this));
        }

        public void PerformResume()
        {
            OnResume();
            Application.Dispatch(c => c.OnActivityResumed(this));
        }

        public void PerformDestroy()
        {
            OnPause();
            Application.Dispatch(c => c.OnActivityPaused(this));
            OnStop();
            Application.Dispatch(c => c.OnActivityStopped(this));
            OnDestroy();
            Application.Dispatch(c => c.OnActivityDestroyed(this));
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 128
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        /// <summary>0 to 1; a negative value follows the system setting.</summary>
        public float ScreenBrightness { get; set; } = -1f;
    }

    public class Window : Java.Lang.Object
    {
        WindowManagerLayoutParams attributes = new WindowManagerLayoutParams();

        public WindowManagerFlags Flags { get; private set; }

        public WindowManagerLayoutParams Attributes
        {
            // Get and set both copy, so changing the returned object does nothing until it is
            // assigned back. On Android the getter returns the window's own attributes.
            get { return new WindowManagerLayoutParams { ScreenBrightness = attributes.ScreenBrightness }; }
            set { attributes = new WindowManagerLayoutParams { ScreenBrightness = value.ScreenBrightness }; }
        }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask)
        {
            Flags = (Flags & ~mask) | (flags & mask);
        }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
        }

        public Graphics.Drawables.Drawable Background { get; private set; }

        public void SetBackground(Graphics.Drawables.Drawable background)
        {
            Background = background;
        }
    }
}

namespace Android.Widget
{
    public class EditText : Views.View
    {
        public EditText(Context context) : base(context)
        {
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb)
        {
            Argb = argb;
        }

        public int Argb { get; }
        public byte A => (byte)(Argb >> 24);

        public static Color Transparent => new Color(0);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public void SetColor(Color color)
        {
            Color = color;
        }
    }
}

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public string Type { get; }
    }

    public class AccountManager : Java.Lang.Object
    {
        /// <summary>The accounts on the device: none unless added.</summary>
        internal static readonly List<Account> Device = new List<Account>();

        public static AccountManager Get(Context context)
        {
            return new AccountManager();
        }

        public bool AddAccountExplicitly(Account account, string password, Bundle userdata)
        {
            // This always adds the account and returns true, even for one already added. Android
            // returns false when the account exists.
            Device.Add(account);
            return true;
        }

        public Account[] GetAccountsByType(string type)
        {
            return Device.Where(a => a.Type == type).ToArray();
        }
    }
}

namespace Android.Provider
{
    /// <summary>The system settings provider; the app reads nothing from it.</summary>
    public static class Settings
    {
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>The device's user granted the app's permissions.</summary>
        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Permission.Granted;
        }
    }
}
