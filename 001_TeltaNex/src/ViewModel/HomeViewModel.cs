/*
 * Backs the home screen with three commands, which toggle a steady torch, a blinking flashlight
 * and screen dimming, and with two helpers that insert or remove the notice box shown while logic
 * is disallowed. The torch and blink commands exclude each other. Each one first clears the other
 * mode's flag without touching the hardware, then toggles its own mode. It does this through a
 * helper that writes the shared SettingsViewModel flag and sets the flashlight when that is
 * permitted. Button captions are then refreshed from the static CurrentFlashlightState.
 */
using System.Windows.Input;
using Xamarin.Forms;
using TeltaNex.Interfaces;
using TeltaNex.Helpers;
using TeltaNex.FrameViewManager;
using AudioManager.Audio;

namespace TeltaNex.ViewModel
{
    public class HomeViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the flashlight state and the dimmed flag are shared across instances;
        /// SettingsViewModel reads CurrentFlashlightState to decide whether the brake light must
        /// start or stop blinking.
        /// </summary>
        public static FlashlightState CurrentFlashlightState = FlashlightState.Off;
        public static bool IsScreenDimmed = false;
        public static float ScreenDimmedOriginalValue = 0f;

        public HomeViewModel()
        {

            FlashlightSwitch = new Command(() =>
            {
                // Deactivate if Blink is activated
                if (SettingsViewModel.ManualBlinkActivation)
                {
                    // Only the blink flag is cleared here; the flashlight itself is set by the
                    // torch call that follows.
                    ChangeManualBlink(FlashlightState.Off, setFlashlight: false);
                }

                if(SettingsViewModel.ManualLightActivation)
                {
                    ChangeManualLight(FlashlightState.Off, setFlashlight: true);
                }
                else
                {
                    ChangeManualLight(FlashlightState.Torch, setFlashlight: true);
                }

                UpdateButtonTexts();
            });

            FlashlightBlink = new Command(() =>
            {
                // Deactivate if Light is activated
                if (SettingsViewModel.ManualLightActivation)
                {
                    // Only the torch flag is cleared; the blink call below drives the flashlight.
                    ChangeManualLight(FlashlightState.Off, setFlashlight: false);
                }

                if(SettingsViewModel.ManualBlinkActivation)
                {
                    ChangeManualBlink(FlashlightState.Off, setFlashlight: true);
                }
                else
                {
                    ChangeManualBlink(FlashlightState.Blink, setFlashlight: true);
                }
                
                UpdateButtonTexts();
            });

            DimScreen = new Command(() =>
            {
                // Dim Screen
                Button btn = App.MainTabPage.HomePage.Content.FindByName<Button>("DimScreenButton");

                // IsScreenDimmed picks the direction, and each branch sets the caption to the
                // action the next press will perform.
                if (!IsScreenDimmed)
                {
                    DependencyService.Get<IOtherSettings>().SetScreenDim(ScreenDim.Dimmed);
                    btn.Text = DynamicTranslationHelper.GetTranslationString("DimScreenButtonToOriginal");
                    IsScreenDimmed = true;
                } 
                else
                {
                    DependencyService.Get<IOtherSettings>().SetScreenDim(ScreenDim.Original);
                    btn.Text = DynamicTranslationHelper.GetTranslationString("DimScreenButtonToDimmed");
                    IsScreenDimmed = false;
                }
            });

            // Fills the captions once, so the buttons are not left with the empty strings they
            // start with in ViewModelBase.
            UpdateButtonTexts();
        }

        /// <summary>
        /// Off is always sent to the flashlight, but Torch only while LogicAllowed is true. The
        /// flag is written in both cases. For example, pressing the light button while logic is
        /// blocked leaves the torch dark but sets ManualLightActivation to true, and
        /// OnOffStateCheck later uses that flag to light the torch.
        /// </summary>
        private void ChangeManualLight(FlashlightState desiredState, bool setFlashlight = true)
        {
            if(setFlashlight)
            {
                if (desiredState == FlashlightState.Off || SettingsViewModel.LogicAllowed)
                {
                    DependencyService.Get<IFlashlightManager>().SetFlashlightState(desiredState);
                }
            }

            // Any state other than Torch, including Blink, clears the flag.
            SettingsViewModel.ManualLightActivation = desiredState == FlashlightState.Torch;
        }

        /// <summary>
        /// Mirrors ChangeManualLight for blinking: Off is always sent, Blink only while
        /// LogicAllowed, and the flag is written either way.
        /// </summary>
        private void ChangeManualBlink(FlashlightState desiredState, bool setFlashlight = true)
        {
            if (setFlashlight)
            {
                if (desiredState == FlashlightState.Off || SettingsViewModel.LogicAllowed)
                {
                    DependencyService.Get<IFlashlightManager>().SetFlashlightState(desiredState);
                }
            }

            SettingsViewModel.ManualBlinkActivation = desiredState == FlashlightState.Blink;
        }

        /// <summary>
        /// Captions name the action the next press will take, e.g. Torch shows "deactivate light"
        /// and "activate blink"; a state outside these three leaves both captions unchanged.
        /// </summary>
        private void UpdateButtonTexts()
        {
            if(CurrentFlashlightState == FlashlightState.Off)
            {
                FlashlightButtonText = DynamicTranslationHelper.GetTranslationString("ManualActivateLightButtonText");
                FlashlightBlinkButtonText = DynamicTranslationHelper.GetTranslationString("ManualActivateBlinkButtonText");
            }
            else if(CurrentFlashlightState == FlashlightState.Blink)
            {
                FlashlightButtonText = DynamicTranslationHelper.GetTranslationString("ManualActivateLightButtonText");
                FlashlightBlinkButtonText = DynamicTranslationHelper.GetTranslationString("ManualDeactivateBlinkButtonText");
            }
            else if(CurrentFlashlightState == FlashlightState.Torch)
            {
                FlashlightButtonText = DynamicTranslationHelper.GetTranslationString("ManualDeactivateLightButtonText");
                FlashlightBlinkButtonText = DynamicTranslationHelper.GetTranslationString("ManualActivateBlinkButtonText");
            }
        }

        /// <summary>
        /// The box is inserted at index 0 so it sits at the top of the layout, and the key must
        /// match the one RemoveFrameWithText uses. The colour lookup in infoboxDict depends on the
        /// add call having registered that key.
        /// </summary>
        public void AddFrameWithText(string text, Color textColor)
        {
            StackLayout layout = App.MainTabPage.HomePage.Content.FindByName<StackLayout>("HomeStackLayout");
            FrameViewManager.FrameViewManager.AddInformationBoxToIndex(layout, "LogicDisabledInformation", 0, text);
            FrameViewManager.FrameViewManager.infoboxDict["LogicDisabledInformation"].Label.TextColor = textColor;
        }

        public void RemoveFrameWithText()
        {
            StackLayout layout = App.MainTabPage.HomePage.Content.FindByName<StackLayout>("HomeStackLayout");
            FrameViewManager.FrameViewManager.RemoveInformationBox(layout, "LogicDisabledInformation");
        }
        //commands
        public ICommand FlashlightSwitch
        {
            get;
        }

        public ICommand FlashlightBlink
        {
            get;
        }

        public ICommand DimScreen
        {
            get;
        }
    }
}
