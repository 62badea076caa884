/*
 * Turns setting changes into sensor on/off calls and also runs three repeated checks: a
 * phone-left-behind timer, a brake light, and a magnetic-field gate. The phone timer fills a
 * progress bar and then repeats an alarm sound. The brake light makes the flashlight blink on
 * strong Y acceleration, and the magnetic-field gate enables or disables all the logic. The static
 * flags ManualLightActivation, ManualBlinkActivation and LogicAllowed, along with the sensor
 * states, are shared with HomeViewModel. Timers use DateTime.MinValue to mean "not started".
 * CheckForgetTimer and AccelerateBrakeDetection hold no loop of their own and advance only when
 * called again. The purchase methods connect to the billing service and disconnect in a finally
 * block once inside their try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using TeltaNex.Helpers;
using TeltaNex.Interfaces;
using Plugin.InAppBilling.Abstractions;
using Plugin.InAppBilling;
using AudioManager.Audio;

namespace TeltaNex.ViewModel
{
    public class SettingsViewModel : BaseViewModel
    {
        #region Private variables

        //Values for Rotation Vector
        private float phoneRememberX;
        private float phoneRememberY;
        private float phoneRememberZ;
        /// <summary>
        /// Set when an alarm is reset while it is playing; CheckForgetTimer then ignores calls for
        /// 4 seconds. MinValue means there is no cooldown.
        /// </summary>
        private DateTime phoneCooldownTime;
        public static DateTime CalibrateStartDateTime;

        //Values for Forget Mode
        private DateTime currDateTimeWaiting;
        /// <summary>
        /// Becomes true once the phone has stayed still for ALARM_DELAY seconds, which moves
        /// CheckForgetTimer from the progress phase to the sound-repeating phase.
        /// </summary>
        private bool isPlayingAlarm;

        //Values for Accelerometer
        private DateTime currDateTimeAudioSignal;
        /// <summary>
        /// The moment acceleration first fell back under the brake threshold while the flashlight
        /// was blinking; it is MinValue while braking or idle.
        /// </summary>
        private DateTime currBrakeEndTime;

        //Dynamic Values
        private DynamicValues dynamicValues;
        #endregion
        #region Variable Accessors
        public bool IsPlayingAlarm
        {
            get { return isPlayingAlarm; }
            set { isPlayingAlarm = value; }
        }
        public DateTime CurrDateTimeAudioSignal
        {
            get { return currDateTimeAudioSignal; }
            set { currDateTimeAudioSignal = value; }
        }
        public DateTime CurrDateTimeWaiting
        {
            get { return currDateTimeWaiting; }
            set { currDateTimeWaiting = value; }
        }
        public DateTime CurrBrakeEndTime
        {
            get { return currBrakeEndTime; }
            set { currBrakeEndTime = value; }
        }
        #endregion

        //Storage for InApp-Product 
        private List<InAppBillingProduct> m_inAppBillingProducts = new List<InAppBillingProduct>();

        public static GlobalSensorState CurrentLightSensorState = GlobalSensorState.Off;
        public static GlobalSensorState CurrentAccelerometerSensorState = GlobalSensorState.Off;
        public static GlobalSensorState CurrentRotationVectorSensorState = GlobalSensorState.Off;
        public static GlobalSensorState CurrentMagnetometerSensorState = GlobalSensorState.Off;

        /// <summary>
        /// The manual flags record the user's choice even when LogicAllowed blocks the hardware, so
        /// OnOffStateCheck can restore torch or blink once logic is allowed again.
        /// </summary>
        public static bool ManualLightActivation = false;
        public static bool ManualBlinkActivation = false;
        /// <summary>
        /// Written only by OnOffStateCheck. It gates the settings-driven switch-on of the light,
        /// orientation and accelerometer sensors, and the manual torch and blink.
        /// </summary>
        public static bool LogicAllowed = true;
        public static bool IsCalibratingSensibility = false;

        public SettingsViewModel()
        {
            // The event is static; removing before adding keeps this instance's handler from being
            // registered twice.
            BaseViewModel.CustomPropertyChanged -= CustomPropertyChanged;
            BaseViewModel.CustomPropertyChanged += CustomPropertyChanged;

            // MinValue marks both the forget timer and the audio repeat timer as not started.
            this.CurrDateTimeWaiting = DateTime.MinValue;
            this.CurrDateTimeAudioSignal = DateTime.MinValue;

            phoneCooldownTime = DateTime.MinValue;
            dynamicValues = App.DynamicValues;
        }

        public void SetAccelerateButton(int id)
        {

        }

        /// <summary>
        /// Matches the changed setting by key. val is compared lower-cased with "true", so any
        /// other text counts as deactivation, and a null val would throw in ToLower.
        /// </summary>
        void CustomPropertyChanged(string name, string val)
        {
            bool onActivated = val.ToLower() == "true";

            if(name == Settings.GetSettingAutoActivateLightStateKey())
            {
                if(onActivated)
                {
                    if (LogicAllowed)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Light, GlobalSensorState.On);
                    }
                }
                else
                {
                    //Turn off Light Sensor if Manual Light/Blink are not activated
                    if (!ManualBlinkActivation && !ManualLightActivation)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Light, GlobalSensorState.Off);
                    }

                    // Zeroes the stored Luxx reading so no stale light value remains after the
                    // setting is turned off.
                    App.DynamicValues.Luxx = 0;
                }
            }
            else if(name == Settings.GetSettingRememberPhoneStateKey())
            {
                if (onActivated)
                {
                    if (LogicAllowed)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.On);

                        //Enable the Calibrate Button for Sensitivity
                        Button sensitivityButton = App.MainTabPage.SettingsPage.Content.FindByName<Button>("CalibrateSensitivityButton");
                        sensitivityButton.IsEnabled = true;
                    }
                }
                else
                {
                    // Switching orientation off also clears the forget timer, progress bar and
                    // remembered angles on the settings page's view model, then zeroes the current
                    // angles.
                    DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.Off);

                    // Reset Acknowleding Section
                    App.MainTabPage.SettingsPage.ViewModel.ResetPhoneRememberState();

                    App.DynamicValues.RotationAngleX = 0;
                    App.DynamicValues.RotationAngleY = 0;
                    App.DynamicValues.RotationAngleZ = 0;

                    //Disable the Calibrate Button for Sensitivity
                    Button sensitivityButton = App.MainTabPage.SettingsPage.Content.FindByName<Button>("CalibrateSensitivityButton");
                    sensitivityButton.IsEnabled = false;
                }
            }
            else if (name == Settings.GetSettingsBrakeLightStateKey())
            {
                if (onActivated)
                {
                    if (LogicAllowed)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.On);
                    }
                }
                else
                {
                    DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.Off);
                    
                    App.DynamicValues.AccelerometerX = 0;
                    App.DynamicValues.AccelerometerY = 0;
                    App.DynamicValues.AccelerometerZ = 0;
                }
            }
            else if (name == Settings.GetSettingAutoTurnOnStateKey())
            {
                // The magnetometer is switched on without checking LogicAllowed, because
                // OnOffStateCheck derives LogicAllowed from its readings.
                if (onActivated)
                {
                    DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Magnetometer, GlobalSensorState.On);

                }
                else
                {
                    DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Magnetometer, GlobalSensorState.Off);
                    
                    OnOffStateCheck(); // Turn on all sensors in case they are not on due to cancellation of magnetic sensor sensor

                    // These placeholders are written after the check above, so OnOffStateCheck saw
                    // the last real field readings.
                    App.DynamicValues.MagneticFieldX = -1;
                    App.DynamicValues.MagneticFieldY = -1;
                    App.DynamicValues.MagneticFieldZ = -1;
                }
            }
        }

        /// <summary>
        /// Works as a three-phase state machine keyed on currDateTimeWaiting and isPlayingAlarm. In
        /// the idle phase, it starts timing when the phone is within 1x the calibrated rotation. In
        /// the waiting phase, it fills the progress bar and raises the alarm after ALARM_DELAY
        /// seconds of stillness. In the alarm phase, it repeats the sound while the phone stays
        /// within 6x of the remembered angles. Moving out of bounds in either active phase resets
        /// everything.
        /// </summary>
        public async void CheckForgetTimer()
        {
            // Phone has been activated again within cooldown-time -> Abort
            if (phoneCooldownTime != DateTime.MinValue)
            {
                // Example: the alarm is reset at 10:00:00, so calls until 10:00:04 return
                // immediately and no new waiting period can start.
                if ((DateTime.Now - phoneCooldownTime).TotalSeconds < 4)
                {
                    return;
                }
            }

            if (currDateTimeWaiting == DateTime.MinValue && RotationDifferenceInBounds_AllAxis(1f))
            {
                // Start Time
                currDateTimeWaiting = DateTime.Now;
                System.Console.WriteLine("currDateTime = Now");
            }
            else if (!isPlayingAlarm && currDateTimeWaiting != DateTime.MinValue)
            {
                ProgressBar bar = App.MainTabPage.HomePage.Content.FindByName<ProgressBar>("PhoneAlarmBar");
                // Progress is elapsed seconds divided by ALARM_DELAY; e.g. with a delay of 10 and
                // 4 seconds elapsed, the bar shows 0.4.
                bar.Progress = (1.0f / App.StaticValues.ALARM_DELAY) * (DateTime.Now - currDateTimeWaiting).TotalSeconds;

                // Logic State is on
                if (RotationDifferenceInBounds_AllAxis(1f))
                {
                    double runningTime = (DateTime.Now - currDateTimeWaiting).TotalSeconds;

                    if (runningTime >= App.StaticValues.ALARM_DELAY)
                    {
                        // Remeber the current values of rotation vector            
                        phoneRememberX = App.DynamicValues.RotationAngleX;
                        phoneRememberY = App.DynamicValues.RotationAngleY;
                        phoneRememberZ = App.DynamicValues.RotationAngleZ;

                        // Activate Sound/Flash/Vibrate all at once
                        this.IsPlayingAlarm = true;
                    }
                }
                else
                {
                    System.Console.WriteLine("ResetPhoneRemeberState 1x not in bounds");
                    ResetPhoneRememberState();
                }

            }
            else if (isPlayingAlarm && currDateTimeWaiting != DateTime.MinValue)
            {
                // Logic State is off
                if (RotationDifferencePhoneState(6f))
                {
                    // The first call after a sound starts a new interval, and the sound plays once
                    // AUDIO_SIGNAL_REPEAT_TIME seconds have passed. Resetting to MinValue makes
                    // the following call start the next interval.
                    if (currDateTimeAudioSignal == DateTime.MinValue)
                    {
                        currDateTimeAudioSignal = DateTime.Now;
                    }

                    if ((DateTime.Now - currDateTimeAudioSignal).TotalSeconds >= App.StaticValues.AUDIO_SIGNAL_REPEAT_TIME)
                    {
                        currDateTimeAudioSignal = DateTime.MinValue;
                        // The method is async void, so the caller does not wait for the sound to
                        // finish.
                        await Manager.PlaySound("AlarmSound.mp3");
                        System.Console.WriteLine("IsPlayingAlarmSound");
                    }
                }
                else
                {
                    System.Console.WriteLine("IsPlayingAlarmSound == false -> not in 3x bounds");
                    ResetPhoneRememberState();
                }
            }
        }

        /// <summary>
        /// Clears only the alarm flag and the waiting timer; unlike ResetPhoneRememberState, it
        /// leaves the progress bar, audio timer, remembered angles and cooldown untouched.
        /// </summary>
        public void StopForgetMode()
        {
            this.isPlayingAlarm = false;
            currDateTimeWaiting = DateTime.MinValue;
        }

        /// <summary>
        /// Compares the magnitudes of the remembered angles with the current ones, strictly below
        /// the calibrated maximum times multiplier on all three axes. Because absolute values are
        /// compared, remembered -30 and current 28 differ by 2.
        /// </summary>
        bool RotationDifferencePhoneState(float multiplier)
        {
            if (Math.Abs(Math.Abs(phoneRememberX) - Math.Abs(App.DynamicValues.RotationAngleX)) < (App.DynamicValues.MaxXCalibrateRot * multiplier) &&
                   Math.Abs(Math.Abs(phoneRememberY) - Math.Abs(App.DynamicValues.RotationAngleY)) < (App.DynamicValues.MaxYCalibrateRot * multiplier) &&
                   Math.Abs(Math.Abs(phoneRememberZ) - Math.Abs(App.DynamicValues.RotationAngleZ)) < (App.DynamicValues.MaxZCalibrateRot * multiplier))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Checks inclusively whether the change from the last to the current angle magnitudes
        /// stays within the calibrated maximum times multiplier on every axis.
        /// </summary>
        bool RotationDifferenceInBounds_AllAxis(float multiplier)
        {
            if (Math.Abs(Math.Abs(App.DynamicValues.LastRotationAngleX) - Math.Abs(App.DynamicValues.RotationAngleX)) <= (App.DynamicValues.MaxXCalibrateRot * multiplier) &&
                   Math.Abs(Math.Abs(App.DynamicValues.LastRotationAngleY) - Math.Abs(App.DynamicValues.RotationAngleY)) <= (App.DynamicValues.MaxYCalibrateRot * multiplier) &&
                   Math.Abs(Math.Abs(App.DynamicValues.LastRotationAngleZ) - Math.Abs(App.DynamicValues.RotationAngleZ)) <= (App.DynamicValues.MaxZCalibrateRot * multiplier))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Same inclusive check as the all-axis version, but over Y and Z only.
        /// </summary>
        bool RotationDifferenceInBounds_YZAxis(float multiplier)
        {
            if (Math.Abs(Math.Abs(App.DynamicValues.LastRotationAngleY) - Math.Abs(App.DynamicValues.RotationAngleY)) <= (App.DynamicValues.MaxYCalibrateRot * multiplier) &&
                   Math.Abs(Math.Abs(App.DynamicValues.LastRotationAngleZ) - Math.Abs(App.DynamicValues.RotationAngleZ)) <= (App.DynamicValues.MaxZCalibrateRot * multiplier))
            {
                return true;
            }

            return false;
        }

        public void ResetPhoneRememberState()
        {
            // This must run before isPlayingAlarm is cleared below, otherwise the cooldown would
            // never be set.
            if (isPlayingAlarm)
            {
                phoneCooldownTime = DateTime.Now;
            }

            // Reset Progress Bar
            ProgressBar bar = App.MainTabPage.HomePage.Content.FindByName<ProgressBar>("PhoneAlarmBar");
            bar.Progress = 0;

            this.isPlayingAlarm = false;
            currDateTimeWaiting = DateTime.MinValue;
            currDateTimeAudioSignal = DateTime.MinValue;

            phoneRememberX = 0;
            phoneRememberY = 0;
            phoneRememberZ = 0;
            System.Console.WriteLine("Reseted Phone Remeber State Function");
        }

        /// <summary>
        /// The ?: applies to the whole || chain, so boolToCheck is true when any axis magnitude
        /// exceeds AUTOMATIC_ON_MAGNETIC_VALUE or the magnetometer is Off. For example, with a
        /// threshold of 100 and a field X of -150, it is true. The UI, sensors and flashlight are
        /// switched only when the result differs from the current LogicAllowed.
        /// </summary>
        public void OnOffStateCheck()
        {
            //all sensors are on, when no magnetic field is detected, that is higher than a certain MICRO-TESLA-VALUE (depending on device)
            //or the function is not enabled
            bool boolToCheck = Math.Abs(App.DynamicValues.MagneticFieldX) > App.StaticValues.AUTOMATIC_ON_MAGNETIC_VALUE ||
                               Math.Abs(App.DynamicValues.MagneticFieldY) > App.StaticValues.AUTOMATIC_ON_MAGNETIC_VALUE ||
                               Math.Abs(App.DynamicValues.MagneticFieldZ) > App.StaticValues.AUTOMATIC_ON_MAGNETIC_VALUE ||
                               CurrentMagnetometerSensorState == GlobalSensorState.Off ? true : false;

            if(boolToCheck != LogicAllowed) // Just enter when state is changed
            {
                if(boolToCheck)
                {
                    App.MainTabPage.HomePage.ViewModel.RemoveFrameWithText();

                    //Activate Flashlight Button
                    Button flashlightButton = App.MainTabPage.HomePage.Content.FindByName<Button>("FlashlightButton");
                    flashlightButton.IsEnabled = true;

                    Button flashlightBlinkButton = App.MainTabPage.HomePage.Content.FindByName<Button>("FlashBlinkButton");
                    flashlightBlinkButton.IsEnabled = true;

                    //Turn on all Setting-Sensors
                    if ((Settings.Current.SettingAutoActivateLightState.ToLower()) == "true")
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Light, GlobalSensorState.On);
                    }

                    if ((Settings.Current.SettingBrakelightState.ToLower()) == "true")
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.On);
                    }

                    if((Settings.Current.SettingRememberPhoneState.ToLower()) == "true")
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.On);
                    }

                    // Turn on Lighting devices if their activated
                    if (ManualLightActivation)
                        DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Torch);

                    // If both manual flags were set, this blink call comes last and wins.
                    if (ManualBlinkActivation)
                        DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Blink);
                }
                else
                {
                    // In the disabling branch, only sensors whose state is On are switched off;
                    // the magnetometer keeps running so the field can be rechecked.
                    string informationText = DynamicTranslationHelper.GetTranslationString("LogicDisabledInformation");

                    //Add Box to show that logic is disabled
                    App.MainTabPage.HomePage.ViewModel.AddFrameWithText(informationText, Color.Black);

                    // Deactivate Flashlight
                    Button flashlightButton = App.MainTabPage.HomePage.Content.FindByName<Button>("FlashlightButton");
                    flashlightButton.IsEnabled = false;

                    Button flashlightBlinkButton = App.MainTabPage.HomePage.Content.FindByName<Button>("FlashBlinkButton");
                    flashlightBlinkButton.IsEnabled = false;

                    // Deactivate all Setting-Sensors
                    if(CurrentAccelerometerSensorState == GlobalSensorState.On)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Accelerometer, GlobalSensorState.Off);
                    }

                    if (CurrentLightSensorState == GlobalSensorState.On)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Light, GlobalSensorState.Off);
                    }

                    if (CurrentRotationVectorSensorState == GlobalSensorState.On)
                    {
                        DependencyService.Get<ITeltaNexSensorManager>().SetSensorState(GlobalSensorType.Orientation, GlobalSensorState.Off);
                    }

                    // Turn off Lighting devices if their activated
                    if (ManualLightActivation || ManualBlinkActivation)
                        DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Off);
                }
            }

            // Assigned on every call, even unchanged, and only after the comparison above, which
            // needs the previous value.
            SettingsViewModel.LogicAllowed = boolToCheck;
        }

        /// <summary>
        /// Y acceleration above the threshold for the current AccelerateId starts blinking, unless
        /// manual blink is active. Once it eases off, blinking stops after
        /// BRAKE_LIGHT_AFTER_DURATION seconds, or returns to torch when manual light is on. The end
        /// time is kept on the settings page's view model, not necessarily on this instance.
        /// </summary>
        public void AccelerateBrakeDetection()
        {
            if (CurrentAccelerometerSensorState == GlobalSensorState.Off)
            {
                return;
            }

            //decelerateDetection
            if (App.DynamicValues.AccelerometerY > App.StaticValues.BRAKE_LIGHT_THRESHOLD[App.DynamicValues.AccelerateId])
            {
                //ManualBlinkActivation is prior to brake light, so don't do anything when in ManualBlinkActivation-Modus
                if (!SettingsViewModel.ManualBlinkActivation)
                {
                    // Braking again starts the after-duration anew once it eases off
                    App.MainTabPage.SettingsPage.ViewModel.CurrBrakeEndTime = DateTime.MinValue;
                    // Blink is not re-sent while already blinking, so each call during continuous
                    // braking leaves the flashlight alone.
                    if(HomeViewModel.CurrentFlashlightState != FlashlightState.Blink)
                        DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Blink);
                }
            }
            else
            {
                //ManualBlinkActivation is prior to brake light, so don't do anything when in ManualBlinkActivation-Modus
                if (!ManualBlinkActivation)
                {
                    if (HomeViewModel.CurrentFlashlightState == FlashlightState.Blink)
                    {
                        // Example: with an after-duration of 2, the first eased call at t=0
                        // records the time, a call at t=1.5 does nothing, and a call at t=2.1
                        // stops the blinking.
                        if (App.MainTabPage.SettingsPage.ViewModel.CurrBrakeEndTime == DateTime.MinValue)
                        {
                            App.MainTabPage.SettingsPage.ViewModel.CurrBrakeEndTime = DateTime.Now;
                        }
                        else
                        {
                            if ((DateTime.Now - App.MainTabPage.SettingsPage.ViewModel.CurrBrakeEndTime).TotalSeconds > App.StaticValues.BRAKE_LIGHT_AFTER_DURATION)
                            {
                                App.MainTabPage.SettingsPage.ViewModel.CurrBrakeEndTime = DateTime.MinValue;

                                // When in Light-Mode again, turn back to Light
                                if (ManualLightActivation)
                                {
                                    // Off is sent before Torch so the blinking stops before the
                                    // steady light is set.
                                    DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Off);
                                    DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Torch);
                                }
                                else
                                {
                                    DependencyService.Get<IFlashlightManager>().SetFlashlightState(FlashlightState.Off);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns NotSupported without connecting, ConnectionError if the connection fails, or
        /// PurchaseSuccessful only for a non-null purchase in state Purchased. Every other outcome,
        /// including exceptions, ends as PurchaseFailed.
        /// </summary>
        public async Task<EPurchaseResult> PurchaseProduct(string id, string payload)
        {
            if (!CrossInAppBilling.IsSupported)
                return EPurchaseResult.NotSupported;

            var billing = CrossInAppBilling.Current;

            try
            {
                var connected = await billing.ConnectAsync();

                if (!connected)
                    return EPurchaseResult.ConnectionError;

                //try to purchase item
                var purchase = await billing.PurchaseAsync(id, ItemType.InAppPurchase, payload);

                if (purchase != null)
                    if (purchase.State == PurchaseState.Purchased)
                        return EPurchaseResult.PurchaseSuccessful;

            }
            catch (InAppBillingPurchaseException purchaseEx)
            {
                // Shows an alert for known billing errors without awaiting it, then falls through
                // to PurchaseFailed.
                GetInAppBillingException(purchaseEx);
            }
            catch (Exception ex)
            {
                //Something has gone wrong, clean up
                System.Console.WriteLine("Issue connecting: " + ex);

            }
            finally
            {
                // Runs on every exit from the try, including the early returns, so the billing
                // connection is closed each time.
                await billing.DisconnectAsync();
            }

            return EPurchaseResult.PurchaseFailed;
        }

        /// <summary>
        /// Returns AlreadyPurchased when any owned in-app purchase's ProductId matches exactly. It
        /// returns PurchaseFailed when none match or a billing exception occurs, ConnectionError
        /// when connecting fails, and UnknownError for any other exception.
        /// </summary>
        public async Task<EPurchaseResult> WasItemPurchased(string productId)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync();

                if (!connected)
                    //Couldn't connect
                    return EPurchaseResult.ConnectionError;

                //check purchases
                var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase);

                //loop through purchases
                for (int i = 0; i < purchases.Count(); i++)
                {
                    //check for our purchase
                    if (purchases.ElementAt(i).ProductId == productId)
                    {
                        //Purchase restored, return true
                        return EPurchaseResult.AlreadyPurchased;
                    }
                }
                // An empty purchase list also ends here.
                return EPurchaseResult.PurchaseFailed;
            }
            //Got exception getting purchases
            catch (InAppBillingPurchaseException ex)
            {
                // After the alert is started, execution continues past finally to PurchaseFailed.
                GetInAppBillingException(ex);
            }
            //Something has gone wrong, clean up
            catch (Exception)
            {
                return EPurchaseResult.UnknownError;
            }
            finally
            {
                await billing.DisconnectAsync();
            }

            return EPurchaseResult.PurchaseFailed;
        }

        /// <summary>
        /// Only four purchase errors produce a message, and any other error returns without an
        /// alert. Being async void, callers carry on before the alert is dismissed.
        /// </summary>
        async void GetInAppBillingException(InAppBillingPurchaseException exception)
        {
            string exInfo = string.Empty;
            switch (exception.PurchaseError)
            {
                case PurchaseError.AppStoreUnavailable:
                    exInfo = "Currently the app store seems to be unavailble. Try again later.";
                    break;
                case PurchaseError.BillingUnavailable:
                    exInfo = "Billing seems to be unavailable, please try again later.";
                    break;
                case PurchaseError.PaymentInvalid:
                    exInfo = "Payment seems to be invalid, please try again.";
                    break;
                case PurchaseError.PaymentNotAllowed:
                    exInfo = "Payment does not seem to be enabled/allowed, please try again.";
                    break;
            }

            if (string.IsNullOrWhiteSpace(exInfo))
                return;

            await App.MainTabPage.SettingsPage.DisplayAlert("Error occured!", exInfo, "Continue");
        }
    }
}
