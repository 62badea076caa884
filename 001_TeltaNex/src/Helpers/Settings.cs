/*
 * Stores the app's user settings in the Plugin.Settings key-value store and shares one lazily
 * created instance through Current. Each setting is a string property with a fixed key and a
 * string default, which is returned while nothing is stored. A setter writes through
 * AddOrUpdateValue and raises OnPropertyChanged only when that call returns true. The six on/off
 * flags also raise OnCustomPropertyChanged with their key and the new value. The Get...Key methods
 * return those keys, so a listener can tell which setting changed.
 */
using Plugin.Settings.Abstractions;

namespace TeltaNex.Helpers
{
    public class Settings : BaseViewModel
    {
        static Settings settings;
        /// <summary>
        /// Evaluated on every access, so all reads and writes go to the plugin's current store
        /// rather than a cached copy.
        /// </summary>
        static ISettings AppSettings => Plugin.Settings.CrossSettings.Current;

        /// <summary>
        /// Created on the first access and reused afterwards. The data lives in the store, not in
        /// the instance.
        /// </summary>
        public static Settings Current => settings ?? (settings = new Settings());
        /// <summary>
        /// Flags are kept as text. Until one is written, the string "False" is returned.
        /// </summary>
        static readonly string SettingBrakelightDefault = "False";
        const string SettingBrakelightKey = "brakeLightKey";
        public string SettingBrakelightState
        {
            get => AppSettings.GetValueOrDefault(SettingBrakelightKey, SettingBrakelightDefault);
            set
            {
                // If AddOrUpdateValue returns false, both change notifications are skipped.
                if (AppSettings.AddOrUpdateValue(SettingBrakelightKey, value))
                {
                    OnPropertyChanged("SettingBrakelightState");
                    // The key, not the property name, identifies the setting for custom listeners.
                    // It matches GetSettingsBrakeLightStateKey.
                    OnCustomPropertyChanged(SettingBrakelightKey, value);
                }
            }
        }

        /// <summary>
        /// Lets a listener compare the key it received from OnCustomPropertyChanged against this
        /// setting.
        /// </summary>
        public string GetSettingsBrakeLightStateKey() { return SettingBrakelightKey; }
        
        static readonly string SettingAutoActivateLightDefault = "False";
        const string SettingAutoActivateLightKey = "autoActivateLightKey";
        /// <summary>
        /// Follows the same pattern as the brake light flag: a "False" default and both
        /// notifications on a successful write.
        /// </summary>
        public string SettingAutoActivateLightState
        {
            get => AppSettings.GetValueOrDefault(SettingAutoActivateLightKey, SettingAutoActivateLightDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SettingAutoActivateLightKey, value))
                {
                    OnPropertyChanged("SettingAutoActivateLightState");
                    OnCustomPropertyChanged(SettingAutoActivateLightKey, value);
                }
            }
        }

        public string GetSettingAutoActivateLightStateKey() { return SettingAutoActivateLightKey; }

        static readonly string SettingCalibrateDefault = "False";
        const string SettingCalibrateKey = "calibrateKey";
        /// <summary>
        /// The calibrate flag also raises both notifications.
        /// </summary>
        public string SettingCalibrateState
        {
            get => AppSettings.GetValueOrDefault(SettingCalibrateKey, SettingCalibrateDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SettingCalibrateKey, value))
                {
                    OnPropertyChanged("SettingCalibrateState");
                    OnCustomPropertyChanged(SettingCalibrateKey, value);
                }
            }
        }

        public string GetSettingCalibrateStateKey() { return SettingCalibrateKey; }

        static readonly string SettingAutoTurnOnDefault = "False";
        const string SettingAutoTurnOnKey = "autoTurnOnKey";
        /// <summary>
        /// Auto turn-on flag, stored under its own key with the same "False" default.
        /// </summary>
        public string SettingAutoTurnOnState
        {
            get => AppSettings.GetValueOrDefault(SettingAutoTurnOnKey, SettingAutoTurnOnDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SettingAutoTurnOnKey, value))
                {
                    OnPropertyChanged("SettingAutoTurnOnState");
                    OnCustomPropertyChanged(SettingAutoTurnOnKey, value);
                }
            }
        }

        public string GetSettingAutoTurnOnStateKey() { return SettingAutoTurnOnKey; }

        static readonly string SettingActivateNavigationDefault = "False";
        const string SettingActivateNavigationKey = "activateNavigation";
        /// <summary>
        /// The navigation flag's key has no "Key" suffix, unlike most keys here. Listeners should
        /// compare it through GetSettingActivateNavigationStateKey rather than by spelling.
        /// </summary>
        public string SettingActivateNavigationState
        {
            get => AppSettings.GetValueOrDefault(SettingActivateNavigationKey, SettingActivateNavigationDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SettingActivateNavigationKey, value))
                {
                    OnPropertyChanged("SettingActivateNavigationState");
                    OnCustomPropertyChanged(SettingActivateNavigationKey, value);
                }
            }
        }

        public string GetSettingActivateNavigationStateKey() { return SettingActivateNavigationKey; }

        static readonly string SettingRememberPhoneDefault = "False";
        const string SettingRememberPhoneKey = "rememberPhoneKey";
        /// <summary>
        /// This is the last of the six flags that raise OnCustomPropertyChanged; the settings below
        /// raise only OnPropertyChanged.
        /// </summary>
        public string SettingRememberPhoneState
        {

            get => AppSettings.GetValueOrDefault(SettingRememberPhoneKey, SettingRememberPhoneDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SettingRememberPhoneKey, value))
                {
                    OnPropertyChanged("SettingRememberPhoneState");
                    OnCustomPropertyChanged(SettingRememberPhoneKey, value);
                }
            }
        }

        public string GetSettingRememberPhoneStateKey() { return SettingRememberPhoneKey; }

        /// <summary>
        /// Calibration offsets are stored and returned as text, defaulting to "0.0", so readers
        /// must parse them.
        /// </summary>
        static readonly string CalibrationXKeyDefault = "0.0";
        const string CalibrationXKey = "calibrationXKey";
        public string SettingCalibrationX
        {
            // Returns "0.0" until a calibration value has been written.
            get => AppSettings.GetValueOrDefault(CalibrationXKey, CalibrationXKeyDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(CalibrationXKey, value))
                {
                    // Only OnPropertyChanged is raised, so custom listeners are not told about
                    // calibration changes.
                    OnPropertyChanged("SettingCalibrationX");
                }
            }
        }
        public string GetSettingCalibrationXKey() { return CalibrationXKey; }

        static readonly string CalibrationYKeyDefault = "0.0";
        const string CalibrationYKey = "calibrationYKey";
        public string SettingCalibrationY
        {
            get => AppSettings.GetValueOrDefault(CalibrationYKey, CalibrationYKeyDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(CalibrationYKey, value))
                {
                    OnPropertyChanged("SettingCalibrationY");
                }
            }
        }

        public string GetSettingCalibrationYKey() { return CalibrationYKey; }

        static readonly string CalibrationZKeyDefault = "0.0";
        const string CalibrationZKey = "calibrationZKey";
        public string SettingCalibrationZ
        {
            get => AppSettings.GetValueOrDefault(CalibrationZKey, CalibrationZKeyDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(CalibrationZKey, value))
                {
                    OnPropertyChanged("SettingCalibrationZ");
                }
            }
        }

        public string GetSettingCalibrationZKey() { return CalibrationZKey; }

        /// <summary>
        /// Index kept as text, defaulting to "0".
        /// </summary>
        static readonly string SensibilityIndexDefault = "0";
        const string SensibilityIndexKey = "sensibilityIndexKey";
        public string SettingSensibilityIndex
        {
            get => AppSettings.GetValueOrDefault(SensibilityIndexKey, SensibilityIndexDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(SensibilityIndexKey, value))
                {
                    OnPropertyChanged("SettingSensibilityIndex");
                }
            }
        }

        public string GetSensibilityIndexKey() { return SensibilityIndexKey; }

        /// <summary>
        /// Default threshold as text: "0.25".
        /// </summary>
        static readonly string PhoneForgetSensitivityDefault = "0.25";
        const string PhoneForgetSensitivityKey = "phoneForgetSensibilityKey";
        public string PhoneForgetSensitivity
        {
            get => AppSettings.GetValueOrDefault(PhoneForgetSensitivityKey, PhoneForgetSensitivityDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(PhoneForgetSensitivityKey, value))
                {
                    OnPropertyChanged("PhoneForgetSensitivity");
                }
            }
        }

        /// <summary>
        /// Despite its name, this returns the storage key, not the stored sensitivity.
        /// </summary>
        public string GetPhoneForgetSensitivity() { return PhoneForgetSensitivityKey; }

        /// <summary>
        /// Per-axis thresholds default to "0.01" each.
        /// </summary>
        static readonly string PhoneForgetXSensitivityDefault = "0.01";
        const string PhoneForgetXSensitivityKey = "phoneForgetXSensitivity";
        /// <summary>
        /// A read-write property even though its name starts with Get. OnPropertyChanged is raised
        /// under that same name.
        /// </summary>
        public string GetPhoneForgetXSensitivity
        {
            get => AppSettings.GetValueOrDefault(PhoneForgetXSensitivityKey, PhoneForgetXSensitivityDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(PhoneForgetXSensitivityKey, value))
                {
                    OnPropertyChanged("GetPhoneForgetXSensitivity");
                }
            }
        }

        public string GetPhoneForgetXSensitivityKey() { return PhoneForgetXSensitivityKey; }

        static readonly string PhoneForgetYSensitivityDefault = "0.01";
        const string PhoneForgetYSensitivityKey = "phoneForgetYSensitivity";
        public string GetPhoneForgetYSensitivity
        {
            get => AppSettings.GetValueOrDefault(PhoneForgetYSensitivityKey, PhoneForgetYSensitivityDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(PhoneForgetYSensitivityKey, value))
                {
                    OnPropertyChanged("GetPhoneForgetYSensitivity");
                }
            }
        }

        public string GetPhoneForgetYSensitivityKey() { return PhoneForgetYSensitivityKey; }

        static readonly string PhoneForgetZSensitivityDefault = "0.01";
        const string PhoneForgetZSensitivityKey = "phoneForgetZSensitivity";
        public string GetPhoneForgetZSensitivity
        {
            get => AppSettings.GetValueOrDefault(PhoneForgetZSensitivityKey, PhoneForgetZSensitivityDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(PhoneForgetZSensitivityKey, value))
                {
                    OnPropertyChanged("GetPhoneForgetZSensitivity");
                }
            }
        }

        public string GetPhoneForgetZSensitivityKey() { return PhoneForgetZSensitivityKey; }

        /// <summary>
        /// Default spelled lowercase "false", whereas the flag defaults above use "False".
        /// </summary>
        static readonly string UnlockPurchaseDefault = "false";
        const string UnlockPurchaseKey = "unlockPurchase";
        public string UnlockPurchase
        {
            get => AppSettings.GetValueOrDefault(UnlockPurchaseKey, UnlockPurchaseDefault);
            set
            {
                if (AppSettings.AddOrUpdateValue(UnlockPurchaseKey, value))
                {
                    OnPropertyChanged("UnlockPurchase");
                }
            }
        }

        /// <summary>
        /// Returns the key under which the unlock state is stored.
        /// </summary>
        public string GetUnlockPurchaseKey() { return UnlockPurchaseKey; }
    }
}
