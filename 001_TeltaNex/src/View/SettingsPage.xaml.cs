/*
 * Code-behind for a settings page. It creates and binds a view model, fills a sensitivity picker
 * with five translated entries, and about a second later restores switch states and calibration
 * limits from persisted settings when "UnlockApp" is "true". Toggle and picker handlers write
 * changes back into Settings.Current and App.DynamicValues. Purchase, code-redemption and account
 * actions go through the view model, AWSRest and the IUserSettings dependency service. Most of
 * these paths finish with UpdateSettings, which picks the visible account buttons and locks or
 * unlocks the premium frames from stored flags. Many lookups reach through
 * App.MainTabPage.SettingsPage instead of this instance, so this page is expected to be the one
 * held there.
 */
using TeltaNex.Helpers;
using TeltaNex.Interfaces;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TeltaNex.View.Accounting;
using Microsoft.AppCenter.Analytics;
using Plugin.CurrentActivity;
using Android.Content;
using TeltaNex.ViewModel;

namespace TeltaNex.View
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Bound as BindingContext in the constructor and also reached from elsewhere as
        /// App.MainTabPage.SettingsPage.ViewModel, for example for purchase queries.
        /// </summary>
        public SettingsViewModel ViewModel { get; set; }
        /// <summary>
        /// Created lazily by OpenLoginPage; the same instance is pushed again on every later open.
        /// </summary>
        public LoginPage loginPage { get; private set; }
        /// <summary>
        /// Created lazily and reused like loginPage, but OpenRegisterPage gives it a new
        /// tskCompletion on every open.
        /// </summary>
        public SignUpPage signUpPage { get; set; }


        public SettingsPage()
        {
            // Must run first so the named XAML elements, such as SensibilityPicker, exist before
            // the lines below use them.
            InitializeComponent();

            ViewModel = new SettingsViewModel();
            BindingContext = ViewModel;

            // InitialLoad is async void and returns at its first await, so the constructor carries
            // on at once and the restore happens roughly a second later.
            InitialLoad();

            BackgroundColor = Color.Black;

            // Adds the translated keys BrakeLightPickerItem1 to BrakeLightPickerItem5, so picker
            // indices 0 to 4 line up with the SettingSensibilityIndex values that
            // SensibilityPicker_PropertyChanged stores.
            for(int i = 1; i <= 5; i++)
            {
                string tmp = DynamicTranslationHelper.GetTranslationString("BrakeLightPickerItem" + i);

                SensibilityPicker.Items.Add(tmp);
            }
        }


        // Does inital ui setup and adjusting
        private async void InitialLoad()
        {
            // We need to wait for about 1 second or so until everything is loaded to actually trigger some stuff
            await WaitAndExecute(1000, async () =>
            {
                // Stored states are restored only when "UnlockApp" is "true"; otherwise the
                // switches and picker keep their XAML defaults.
                if (DependencyService.Get<IUserSettings>().LoadSetting("UnlockApp") == "true")
                {
                    // States are saved as bool.ToString(), i.e. "True" or "False", so lowercasing
                    // before comparing with "true" is what makes the saved value match.
                    if (TeltaNex.Helpers.Settings.Current.SettingAutoActivateLightState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingAutoActivateLightSwitch").IsToggled = true;
                    }

                    if (TeltaNex.Helpers.Settings.Current.SettingBrakelightState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingBrakeLightSwitch").IsToggled = true;
                    }

                    if (Settings.Current.SettingCalibrateState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingCalibrateSwitch").IsToggled = true;
                    }

                    if (TeltaNex.Helpers.Settings.Current.SettingAutoTurnOnState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingAutoTurnOnSwitch").IsToggled = true;
                    }

                    if (TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingActivateNavigationSwitch").IsToggled = true;
                    }

                    if (TeltaNex.Helpers.Settings.Current.SettingRememberPhoneState.ToLower() == "true")
                    {
                        Content.FindByName<Switch>("SettingRememberPhoneSwitch").IsToggled = true;
                    }

                    // The index is stored as a string; for example "3" selects the fourth
                    // translated entry.
                    Content.FindByName<Picker>("SensibilityPicker").SelectedIndex = Convert.ToInt32(TeltaNex.Helpers.Settings.Current.SettingSensibilityIndex);

                    // Restores the three rotation limits that CalibrateSensitivityButton_Clicked
                    // resets to float.MinValue.
                    App.DynamicValues.MaxXCalibrateRot = Convert.ToSingle(TeltaNex.Helpers.Settings.Current.GetPhoneForgetXSensitivity);
                    App.DynamicValues.MaxYCalibrateRot = Convert.ToSingle(TeltaNex.Helpers.Settings.Current.GetPhoneForgetYSensitivity);
                    App.DynamicValues.MaxZCalibrateRot = Convert.ToSingle(TeltaNex.Helpers.Settings.Current.GetPhoneForgetZSensitivity);
                }

                // Check for inapp purchasement recovery
                await CheckForInAppPurhcaseRecovery();

                // Runs after the recovery check, so a recovered purchase unlocks the frames in the
                // same pass.
                UpdateSettings();
            });
        }


        // Checks whether the unlock was already purchased to recover in-app 
        // purchases
        private async Task CheckForInAppPurhcaseRecovery()
        {
            // The store is queried only when the flag at StaticValues.UserSettings[2] is missing
            // or "false"; SettingExists is checked first and short-circuits before LoadSetting.
            if (!DependencyService.Get<IUserSettings>().SettingExists(StaticValues.UserSettings[2]) ||
                DependencyService.Get<IUserSettings>().LoadSetting(StaticValues.UserSettings[2]) == "false")
            {
                // Goes through App.MainTabPage.SettingsPage.ViewModel rather than this page's own
                // ViewModel property.
                var result = await App.MainTabPage.SettingsPage.ViewModel.WasItemPurchased("de.teltanex.teltanex.unlockapp");
                // Only AlreadyPurchased is acted on; every other result leaves the flag unchanged
                // and shows nothing.
                switch (result)
                {
                    case EPurchaseResult.AlreadyPurchased:
                        // Handle purchaes
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Success"), DynamicTranslationHelper.GetTranslationString("AccountResoteredDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                        // Saving "true" is what makes UpdateSettings, called right after in
                        // InitialLoad, unlock the premium frames.
                        DependencyService.Get<IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "true");
                        break;
                }
            }
        }

        /// <summary>
        /// Used after account deletion to decide whether the unlock came from a store purchase and
        /// can be kept.
        /// </summary>
        private async Task<EPurchaseResult> DoesUserHaveInAppPurhcasement()
        {
                var result = await App.MainTabPage.SettingsPage.ViewModel.WasItemPurchased("de.teltanex.teltanex.unlockapp");
                return result;
        }

        // Waits the given time, then executes the action
        protected async Task WaitAndExecute(int milisec, Action actionToExecute)
        {
            // The action is called synchronously after the delay; an async lambda passed as Action
            // becomes async void, so this task completes as soon as that lambda reaches its first
            // await.
            await Task.Delay(milisec);
            actionToExecute();
        }

        #region Switches

        // Saves the toggle state, this is triggered if the switch property "IsToggled" changes
        private void SaveToggleState(object sender, ToggledEventArgs e)
        {
            // The cast assumes the handler is attached only to Switch controls.
            Switch senderSwitch = (Switch)sender;

            // Crappy way to check which switch fired :D
            if (senderSwitch.AutomationId == "SettingAutoActivateLightID")
            {
                TeltaNex.Helpers.Settings.Current.SettingAutoActivateLightState = e.Value.ToString();
            }
            if (senderSwitch.AutomationId == "SettingBrakeLightID")
            {
                TeltaNex.Helpers.Settings.Current.SettingBrakelightState = e.Value.ToString();
            }
            if (senderSwitch.AutomationId == "SettingCalibrateID")
            {
                TeltaNex.Helpers.Settings.Current.SettingCalibrateState = e.Value.ToString();
            }
            if (senderSwitch.AutomationId == "SettingAutoTurnOnID")
            {
                TeltaNex.Helpers.Settings.Current.SettingAutoTurnOnState = e.Value.ToString();
            }
            if (senderSwitch.AutomationId == "SettingRememberPhoneID")
            {
                TeltaNex.Helpers.Settings.Current.SettingRememberPhoneState = e.Value.ToString();
            }
            if (senderSwitch.AutomationId == "SettingActivateNavigationID")
            {
                TeltaNex.Helpers.Settings.Current.SettingActivateNavigationState = e.Value.ToString();
            }
        }

        #endregion

        #region Pickers

        // Save State of Brake Sensibility Picker
        private void SensibilityPicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected; skipping it keeps -1 out of storage.
            // PropertyChanged fires for any property, so this also runs on unrelated changes but
            // only re-saves the current index.
            if (((Picker)sender).SelectedIndex != -1)
            {
                // The index is kept live in App.DynamicValues and persisted as a string, which
                // InitialLoad reads back with Convert.ToInt32.
                App.DynamicValues.AccelerateId = ((Picker)sender).SelectedIndex;

                Settings.Current.SettingSensibilityIndex = App.DynamicValues.AccelerateId.ToString();
            }
        }

        #endregion

        #region Buttons

        // Opens up Calibrate phone
        private void CalibrateSensitivityButton_Clicked(object sender, EventArgs e)
        {
            // The remember-phone switch and this button are disabled as calibration starts.
            Content.FindByName<Switch>("SettingRememberPhoneSwitch").IsEnabled = false;
            Content.FindByName<Button>("CalibrateSensitivityButton").IsEnabled = false;
            // Forget mode is stopped through the view model held on App.MainTabPage before the
            // calibration flags are set.
            App.MainTabPage.SettingsPage.ViewModel.StopForgetMode();

            // These are static members of SettingsViewModel, so the state is shared by every
            // instance, not just this page's view model.
            SettingsViewModel.IsCalibratingSensibility = true;
            SettingsViewModel.CalibrateStartDateTime = DateTime.Now;

            // All three limits start at float.MinValue, the lowest float value, when calibration
            // begins.
            App.DynamicValues.MaxXCalibrateRot = float.MinValue;
            App.DynamicValues.MaxYCalibrateRot = float.MinValue;
            App.DynamicValues.MaxZCalibrateRot = float.MinValue;
        }

        private void InAppPurchaseButton_Clicked(object sender, EventArgs e)
        {
            // StaticValues.UserSettingsIdentifier is passed as the purchase payload.
            TryToPurchase("de.teltanex.teltanex.unlockapp", StaticValues.UserSettingsIdentifier);
        }


        /// <summary>
        /// async void, so callers cannot await it. It first asks whether the item was already
        /// bought, and only buys when it was not.
        /// </summary>
        private async void TryToPurchase(string id, string payload)
        {
            var result = await ViewModel.WasItemPurchased(id);
            switch (result)
            {
                // An existing purchase is restored without buying again: the restore alert is
                // shown, then the flag is set.
                case EPurchaseResult.AlreadyPurchased:
                    // Handle purchaes
                    await HandlePurchaseResult(result);
                    DependencyService.Get<IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "true");
                    break;
                default:
                    // Any result other than AlreadyPurchased, including connection errors, leads
                    // to a purchase attempt.
                    var purchaseResult = await ViewModel.PurchaseProduct(id, payload);
                    await HandlePurchaseResult(purchaseResult);
                    // The unlock flag is saved only on PurchaseSuccessful; every other outcome
                    // just shows its alert.
                    if(purchaseResult == EPurchaseResult.PurchaseSuccessful)
                    {
                        DependencyService.Get<IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "true");
                    }
                    break;
            }

            // Runs on every branch, so the frames reflect whatever the flag now holds.
            UpdateSettings();
        }

        /// <summary>
        /// Maps each purchase result to a translated alert. Positive outcomes use the ConfirmOk
        /// button and failures use ConfirmAbort; values not listed fall through to the generic
        /// error alert.
        /// </summary>
        public async Task HandlePurchaseResult(EPurchaseResult purchaseResult)
        {
            switch (purchaseResult)
            {
                case EPurchaseResult.AlreadyPurchased:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("PurchaseRestoredTitle"), DynamicTranslationHelper.GetTranslationString("PurchaseRestoredDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;
                case EPurchaseResult.ConnectionError:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("NoConnectionEstablishedTitle"), DynamicTranslationHelper.GetTranslationString("NoConnectionEstablishedDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                    break;
                case EPurchaseResult.NotSupported:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("NotSupportedTitle"), DynamicTranslationHelper.GetTranslationString("NotSupportedDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                    break;
                case EPurchaseResult.PurchaseFailed:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("PurchaseFailedTitle"), DynamicTranslationHelper.GetTranslationString("PurchaseFailedDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                    break;
                case EPurchaseResult.PurchaseSuccessful:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("PurchaseSuccessfulTitle"), DynamicTranslationHelper.GetTranslationString("PurchaseSuccessfulDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;
                default:
                    await DisplayAlert(DynamicTranslationHelper.GetTranslationString("UnhandledExceptionTitle"), DynamicTranslationHelper.GetTranslationString("UnhandledExceptionDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                    break;
            }
        }

        private async void InAppPurchaseCodeClicked(object sender, EventArgs eventArgs)
        {
            // The redeem dialog needs both an existing "SignedIn" setting and the value "true";
            // otherwise the user is offered the login page.
            if (DependencyService.Get<IUserSettings>().SettingExists("SignedIn") &&
                DependencyService.Get<IUserSettings>().LoadSetting("SignedIn") == "true")
            {
                // The string result is ignored. Awaiting holds this handler until the dialog task
                // completes, which happens only on a successful redeem or on cancel.
                await InputBox(Navigation);
            } else
            {
                // We need to open up the account login page
                var answer = await DisplayAlert(DynamicTranslationHelper.GetTranslationString("AccountRequiredTitle"), DynamicTranslationHelper.GetTranslationString("AccountRequiredDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmYes"), DynamicTranslationHelper.GetTranslationString("ConfirmNo"));

                // Only "Yes" opens the login page; the redeem dialog is not reopened afterwards
                // here.
                if(answer)
                {
                    OpenLoginPage();
                }
            }
        }

        /// <summary>
        /// async void, so callers continue before the modal push finishes.
        /// </summary>
        public async void OpenLoginPage()
        {
            if (loginPage == null)
            {
                loginPage = new LoginPage();
            }

            await Navigation.PushModalAsync(loginPage, true);
        }

        public async void OpenRegisterPage()
        {
            if (signUpPage == null)
            {
                signUpPage = new SignUpPage();
            }
            // A new TaskCompletionSource is needed on each open because a completed one cannot be
            // reset.
            signUpPage.tskCompletion = new TaskCompletionSource<bool>();

            await Navigation.PushModalAsync(signUpPage, true);
        }

        /// <summary>
        /// Builds a modal code-entry page in code. The returned task completes with "" after a
        /// successful redeem and with null on cancel; failed redeems show an alert and leave the
        /// page open for another try.
        /// </summary>
        public Task<string> InputBox(INavigation navigation)
        {
            // wait in this proc until user presses a button
            var tcs = new TaskCompletionSource<string>();

            var lbl_title = new Label { Text = DynamicTranslationHelper.GetTranslationString("RedeemCodeTitle") };
            lbl_title.HorizontalOptions = LayoutOptions.Center;
            lbl_title.FontAttributes = FontAttributes.Bold;

            var lbl_descr = new Label { Text = DynamicTranslationHelper.GetTranslationString("RedeemCodeDescr") };
            lbl_descr.HorizontalTextAlignment = TextAlignment.Center;

            var txt_input = new Entry { Text = "" };
            // 19 fits four groups of four characters joined by three dashes, e.g.
            // "ABCD-EFGH-IJKL-MNOP" (16 + 3).
            txt_input.MaxLength = 19;

            var btn_Ok = new Button
            {
                Text = "Ok",
                WidthRequest = 100,
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            // Disabled until the text reaches exactly MaxLength characters.
            btn_Ok.IsEnabled = false;

            txt_input.HorizontalTextAlignment = TextAlignment.Center;

            txt_input.TextChanged += (s, e) =>
            {
                // First check how long the text is if its not 19 we need to disable the ok button
                if (e.NewTextValue.Length != txt_input.MaxLength)
                {
                    // Disable it
                    btn_Ok.IsEnabled = false;
                }
                else
                {
                    // Enable it
                    btn_Ok.IsEnabled = true;
                }

                // Deletions skip the formatting below, so backspacing over a dash is not undone.
                if (e.NewTextValue.Length < e.OldTextValue.Length)
                {
                    return;
                }

                // Only the last character is examined, which is the one just typed.
                char tmpChar = e.NewTextValue[e.NewTextValue.Length - 1];
                // A non-alphanumeric character survives only when the new length is 5, 10 or 15,
                // the dash slots; e.g. "ABCD-" is kept but "AB-" loses its dash.
                if (!Char.IsLetterOrDigit(tmpChar) && e.NewTextValue.Length % 5 != 0)
                {
                    var t = (Entry)s;
                    t.Text = t.Text.Substring(0, t.Text.Length - 1);
                }
                else 
                if (Char.IsLetter(tmpChar) && Char.IsLower(tmpChar))
                {
                    var t = (Entry)s;
                    t.Text = t.Text.Substring(0, t.Text.Length - 1) + Char.ToUpper(tmpChar);
                }
                else
                {
                    // Add the symbol after 5 tokens
                    int charCheck = 0;

                    // Counts runs of letters or digits; any other character resets the run to
                    // zero.
                    for(int i = 0; i < e.NewTextValue.Length; i++)
                    {
                        // Check the character, if it sits still a char or still a number, then the length will add by 1
                        if(char.IsLetterOrDigit(e.NewTextValue[i])) { 
                            charCheck += 1;
                        }
                        else
                        {
                            charCheck = 0;
                        }

                        if(charCheck == 5)
                        {
                            var t = (Entry)s;
                            // The dash goes before the last character, so "ABCDE" becomes
                            // "ABCD-E", which is what makes the groups four long.
                            String takeit = t.Text.Substring(0, t.Text.Length - 1) + "-" + t.Text[t.Text.Length - 1];
                            t.Text = takeit;
                            // Setting Text raises TextChanged again; in that pass no run reaches
                            // five, so nothing more changes.
                            return;
                        }
                    }
                }
            };

            btn_Ok.Clicked += async (s, e) =>
            {
                // Activation checkup
                // Requires login, first check if its activated
                var username = DependencyService.Get<IUserSettings>().LoadSetting("SignedUsername");

                // Activate 
                var activationResult = await AWSRest.TryActivateReedemCode(username, txt_input.Text);
                // Only Success closes the page; the error responses show an alert and leave the
                // entry open.
                switch (activationResult)
                {
                    case AWSRest.RedeemResponses.UnknownError:
                        // Unknown error
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("UnknownError"), DynamicTranslationHelper.GetTranslationString("An unknown error has occured, please check your internet connection"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                    case AWSRest.RedeemResponses.InvalidKey:
                        // Invalid Key
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("RedeemResponseInvalidKeyTitle"), DynamicTranslationHelper.GetTranslationString("RedeemResponseInvalidKeyDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                    case AWSRest.RedeemResponses.InvalidUser:
                        // Invalid User doesnt exist?
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("RedeemResponseInvalidUserTitle"), DynamicTranslationHelper.GetTranslationString("RedeemResponseInvalidUserDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                    case AWSRest.RedeemResponses.KeyAlreadyRedeemed:
                        // Key already redeemed
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("RedeemResponseKeyAlreadyRedeemedTitle"), DynamicTranslationHelper.GetTranslationString("RedeemResponseKeyAlreadyRedeemedDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                    case AWSRest.RedeemResponses.Success:
                        // Everything is OK
                        
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Success"), DynamicTranslationHelper.GetTranslationString("RedeemResponseSuccessDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                        // The flag is saved before UpdateSettings so the refresh unlocks the
                        // premium frames.
                        DependencyService.Get<IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "true");
                        UpdateSettings();

                        txt_input.Unfocus();
                        // The modal is popped before the task is completed, so an awaiting caller
                        // resumes after the dialog is gone.
                        await navigation.PopModalAsync();
                        tcs.SetResult("");
                        break;
                }
            };

            var btn_Cancel = new Button { 
                Text = "Cancel",
                WidthRequest = 100,
                BackgroundColor = Color.FromRgb(0.8, 0.8, 0.8)
            };
            // Cancel closes the page and completes the task with null, unlike the "" used for
            // success.
            btn_Cancel.Clicked += async (s, e) =>
            {
                // close page
                txt_input.Unfocus();
                await navigation.PopModalAsync();
                tcs.SetResult(null);
            };

            var stackBtn = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { btn_Ok, btn_Cancel }
            };

            var txtArea = new StackLayout {
                Padding = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Children = { 
                    lbl_title,
                    lbl_descr,
                    txt_input,
                    stackBtn
                }
            };

            // PushModalAsync is not awaited, so Focus runs right away and the pending task is
            // returned at once.
            var inputPage = new ContentPage { Content = txtArea };
            // open input page
            navigation.PushModalAsync(inputPage);
            // blink in the input box
            txt_input.Focus();
            // code is waiting her, until input page is closed
            return tcs.Task;
        }

        /// <summary>
        /// Lets other code raise an alert on this page; async void, so it cannot be awaited.
        /// </summary>
        public async void ShowPopup(string title, string message, string cancel)
        {
            await DisplayAlert(title, message, cancel);
        }


        #endregion

        #region Accounting

        private void AccountingLogin_Clicked(object sender, EventArgs eventArgs)
        {
            OpenLoginPage();
        }

        private void AccountingCreate_Clicked(object sender, EventArgs eventArgs)
        {
            OpenRegisterPage();
        }

        /// <summary>
        /// Logout clears the stored credentials and sets "SignedIn" to "false"; the arguments are
        /// unused, which is why the delete flow can pass nulls.
        /// </summary>
        private void AccountingLogout_Clicked(object sender, EventArgs eventArgs)
        {
            DependencyService.Get<IUserSettings>().SaveSetting("SignedIn", "false");
            DependencyService.Get<IUserSettings>().SaveSetting("SignedUsername", "");
            DependencyService.Get<IUserSettings>().SaveSetting("SignedPassword", "");

            UpdateSettings();
        }

        private async void AccountingDelete_Clicked(object sender, EventArgs eventArgs)
        {
            // DisplayAlert returns true for the accept button, which here is the delete-confirm
            // text; the ConfirmOk button cancels.
            var confirmation = await DisplayAlert(DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountTitle"), DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountDescr"), DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountConfirm"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));

            if (confirmation)
            {
                // Double check
                confirmation = await DisplayAlert(DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountTitle"), DynamicTranslationHelper.GetTranslationString("AccountingConfirmDeleteDescr"), DynamicTranslationHelper.GetTranslationString("AccountingConfirmDeleteConfirm"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
            }

            // Both prompts must be accepted; if the first is declined, the second is never shown
            // and confirmation stays false.
            if (confirmation)
            {
                // Delete account and logout
                var deleteAccountResult = await AWSRest.TryDeleteAccount();

                switch (deleteAccountResult)
                {
                    // The three credential errors share one alert.
                    case AWSRest.DeleteAccountResponses.InvalidCredentials:
                    case AWSRest.DeleteAccountResponses.InvalidEmail:
                    case AWSRest.DeleteAccountResponses.InvalidPassword:
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountInvalidCredentialsTitle"), DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountInvalidCredentialsDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                    case AWSRest.DeleteAccountResponses.Success:
                        // Everything worked, just logout the user now
                        AccountingLogout_Clicked(null, null);

                        bool didRemoveAppUnlock = false;
                        // If the unlock wasn't bought in-app, it belonged to the deleted account
                        var result = await DoesUserHaveInAppPurhcasement();
                        if (result != EPurchaseResult.AlreadyPurchased)
                        {
                            // We lost our app unlock, remove it locally
                            didRemoveAppUnlock = true;
                            DependencyService.Get<IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "false");
                            UpdateSettings();
                        }

                        // Show success alert
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Success"), DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountSuccessDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                        
                        // If we lost our app unlock, show some more alerts
                        if (didRemoveAppUnlock)
                        {
                            await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Attention"), DynamicTranslationHelper.GetTranslationString("AccountingDeleteAccountFinalDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                        }
                        break;
                    // UnknownError gets its own alert; deleting with any other result shows
                    // nothing.
                    case AWSRest.DeleteAccountResponses.UnknownError:
                        await DisplayAlert(DynamicTranslationHelper.GetTranslationString("UnknownError"), DynamicTranslationHelper.GetTranslationString("AccountingUnknownErrorDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
                        break;
                }
            }
        }

        #endregion

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, which picks up sign-in changes made on the modal login and
            // sign-up pages.
            UpdateSettings();
        }

        // Called on PageAppearing or if login/register was successfull
        public void UpdateSettings()
        {
            // Check login state, if signed in we need some other view for the login state, else we should see
            // the signup template
            if (DependencyService.Get<IUserSettings>().SettingExists(StaticValues.UserSettings[3]) && 
                DependencyService.Get<IUserSettings>().LoadSetting(StaticValues.UserSettings[3]) == "true")
            {
                // We have a login, hide some things
                Button btn_AccountingLogin = Content.FindByName<Button>("AccountingLogin"),
                    btn_AccountingRegister = Content.FindByName<Button>("AccountingRegister"),
                    btn_AccountingLogout = Content.FindByName<Button>("AccountingLogout"),
                    btn_AccountingDelete = Content.FindByName<Button>("AccountingDelete");

                // With the flag at StaticValues.UserSettings[3] set to "true", login and register
                // are hidden and logout and delete are shown.
                btn_AccountingLogin.IsVisible = false;
                btn_AccountingRegister.IsVisible = false;
                btn_AccountingLogout.IsVisible = true;
                btn_AccountingDelete.IsVisible = true;
            }
            else
            {
                // Also taken when that flag does not exist at all.
                Button btn_AccountingLogin = Content.FindByName<Button>("AccountingLogin"),
                    btn_AccountingRegister = Content.FindByName<Button>("AccountingRegister"),
                    btn_AccountingLogout = Content.FindByName<Button>("AccountingLogout"),
                    btn_AccountingDelete = Content.FindByName<Button>("AccountingDelete");

                btn_AccountingLogin.IsVisible = true;
                btn_AccountingRegister.IsVisible = true;
                btn_AccountingLogout.IsVisible = false;
                btn_AccountingDelete.IsVisible = false;
            }

            // Check wnat in app purchases was done, adjust inapp settings
            var hasTarif = DependencyService.Get<IUserSettings>().LoadSetting(StaticValues.UserSettings[2]);
            // Only the exact string "true" unlocks; any other value takes the locked branch.
            if(hasTarif == "true")
            {
                // The frames are looked up on App.MainTabPage.SettingsPage.Content, not this
                // page's own Content.
                Xamarin.Forms.View tabPage = App.MainTabPage.SettingsPage.Content;
                Frame inAppPurchaseFrame = tabPage.FindByName<Frame>("InAppPurchaseFrame");
                // Row 0 is removed only while the purchase frame is still visible, and the frame
                // is hidden right after, so repeated calls remove the row just once.
                if (inAppPurchaseFrame.IsVisible)
                {
                    Grid gridView = tabPage.FindByName<Grid>("SettingsGrid");
                    gridView.RowDefinitions.RemoveAt(0);


                }
                inAppPurchaseFrame.IsVisible = false;

                // Unlock all settings
                Frame brakeLightFrame = tabPage.FindByName<Frame>("BrakeLightFrame");
                // A white background plus an enabled control marks a frame as unlocked; the picker
                // shares the brake light frame.
                brakeLightFrame.BackgroundColor = Color.White;
                tabPage.FindByName<Switch>("SettingBrakeLightSwitch").IsEnabled = true;
                tabPage.FindByName<Picker>("SensibilityPicker").IsEnabled = true;

                Frame autoTurnOnFrame = tabPage.FindByName<Frame>("AutoTurnOnFrame");
                AutoTurnOnFrame.BackgroundColor = Color.White;
                tabPage.FindByName<Switch>("SettingAutoTurnOnSwitch").IsEnabled = true;

                Frame activateNavigationFrame = tabPage.FindByName<Frame>("ActivateNavigationFrame");
                activateNavigationFrame.BackgroundColor = Color.White;
                tabPage.FindByName<Switch>("SettingActivateNavigationSwitch").IsEnabled = true;

                Frame rememberPhoneFrame = tabPage.FindByName<Frame>("RememberPhoneFrame");
                rememberPhoneFrame.BackgroundColor = Color.White;
                tabPage.FindByName<Switch>("SettingRememberPhoneSwitch").IsEnabled = true;

                Frame autoActivateLightFrame = tabPage.FindByName<Frame>("AutoActivateLightFrame");
                autoActivateLightFrame.BackgroundColor = Color.White;
                tabPage.FindByName<Switch>("SettingAutoActivateLightSwitch").IsEnabled = true;


                // Places the five unlocked frames in rows 1 to 5 in this order.
                Grid.SetRow(autoActivateLightFrame, 1);
                Grid.SetRow(brakeLightFrame, 2);
                Grid.SetRow(autoTurnOnFrame, 3);
                Grid.SetRow(activateNavigationFrame, 4);
                Grid.SetRow(rememberPhoneFrame, 5);
            }
            else
            {
                Xamarin.Forms.View tabPage = App.MainTabPage.SettingsPage.Content;
                // The locked branch shows the purchase frame again and greys out and disables the
                // same five frames and controls; row positions are left unchanged.
                tabPage.FindByName<Frame>("InAppPurchaseFrame").IsVisible = true;

                Frame brakeLightFrame = tabPage.FindByName<Frame>("BrakeLightFrame");
                brakeLightFrame.BackgroundColor = Color.Gray;
                tabPage.FindByName<Switch>("SettingBrakeLightSwitch").IsEnabled = false;
                // The sensitivity picker is locked together with the brake light switch in the
                // same frame.
                tabPage.FindByName<Picker>("SensibilityPicker").IsEnabled = false;

                Frame autoTurnOnFrame = tabPage.FindByName<Frame>("AutoTurnOnFrame");
                autoTurnOnFrame.BackgroundColor = Color.Gray;
                tabPage.FindByName<Switch>("SettingAutoTurnOnSwitch").IsEnabled = false;

                Frame activateNavigationFrame = tabPage.FindByName<Frame>("ActivateNavigationFrame");
                activateNavigationFrame.BackgroundColor = Color.Gray;
                tabPage.FindByName<Switch>("SettingActivateNavigationSwitch").IsEnabled = false;

                Frame rememberPhoneFrame = tabPage.FindByName<Frame>("RememberPhoneFrame");
                rememberPhoneFrame.BackgroundColor = Color.Gray;
                tabPage.FindByName<Switch>("SettingRememberPhoneSwitch").IsEnabled = false;

                Frame autoActivateLightFrame = tabPage.FindByName<Frame>("AutoActivateLightFrame");
                autoActivateLightFrame.BackgroundColor = Color.Gray;
                tabPage.FindByName<Switch>("SettingAutoActivateLightSwitch").IsEnabled = false;
            }
        }
    }
}
