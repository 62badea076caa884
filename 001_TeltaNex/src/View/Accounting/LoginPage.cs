/*
 * Runs a modal login screen where the user can skip, sign up or log in. Skipping marks the user
 * signed out, while a successful sign-up or login stores a signed-in flag and hashes of the
 * username and password in user settings through DependencyService, then closes the modal. Sign-up
 * is awaited through a TaskCompletionSource handed to a reused SignUpPage, so the task finishes
 * only when that page sets its result. After a login, CheckForRedeemCode may query the server for
 * "redeemed_code", save a local flag and refresh the settings page before ContinueToApp pops the
 * modal.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeltaNex.View.Accounting
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Kept between taps so the same sign-up page is pushed again, and read after sign-up to
        /// get the entered username and password.
        /// </summary>
        public SignUpPage signupPage;

        public LoginPage()
        {
            InitializeComponent();
        }

        public void OnSkipButtonClicked(object sender, EventArgs e)
        {
            // Skipping writes "false" and empty strings instead of removing the keys, so later
            // SettingExists checks still find them.
            DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedIn", "false");
            DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedUsername", "");
            DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedPassword", "");
            // The pop is not awaited, so this handler returns before the modal has closed.
            Navigation.PopModalAsync();
        }

        public async void OnSignUpButtonClicked(object sender, EventArgs e)
        {
            // Suspends until the sign-up page completes the task; if it is never set to true,
            // nothing is stored and the login page stays open.
            var signupSucc = await SignUpPage();
            if(signupSucc)
            {
                DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedIn", "true");
                // The credentials are read from signupPage here, before it is cleared two lines
                // below, so these steps must stay in this order.
                DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedUsername", Helpers.AWSRest.GetHash(signupPage.username));
                DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedPassword", Helpers.AWSRest.GetHash(signupPage.password));
                // Clearing it makes the next sign-up tap build a new page instead of reusing one
                // that still holds the earlier entries.
                signupPage = null;
                ContinueToApp();
            }
        }

        /// <summary>
        /// Each call makes a new TaskCompletionSource and attaches it to the page, so a result set
        /// for an earlier push cannot complete this call's task.
        /// </summary>
        public Task<bool> SignUpPage()
        {
            TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

            if (signupPage == null)
            {
                signupPage = new SignUpPage();
            }

            signupPage.tskCompletion = taskCompletionSource;

            Navigation.PushModalAsync(signupPage);

            return taskCompletionSource.Task;
        }

        public async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            var response = await Helpers.AWSRest.TryLogin(usernameEntry.Text, passwordEntry.Text, false);


            // Any response not listed falls through without an alert, and the page stays open.
            switch(response)
            {
                case Helpers.AWSRest.LoginResponses.Success:
                    DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedIn", "true");
                    // Only hashes of the entered text are kept, the same form the sign-up path
                    // stores.
                    DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedUsername", Helpers.AWSRest.GetHash(usernameEntry.Text));
                    DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting("SignedPassword", Helpers.AWSRest.GetHash(passwordEntry.Text));

                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("Successful"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginSuccessfulDescr"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));


                    // This must run after "SignedIn" is saved as "true" above, because
                    // CheckForRedeemCode queries the server only when it finds that flag.
                    await CheckForRedeemCode();
                    ContinueToApp();
                    break;

                case Helpers.AWSRest.LoginResponses.InvalidEmail:
                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginInvalidEmailTitle"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginInvalidEmailDescr"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;

                case Helpers.AWSRest.LoginResponses.InvalidPassword:
                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginInvalidPasswordTitle"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginInvalidPasswordDescr"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;

                case Helpers.AWSRest.LoginResponses.UnknownError:
                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("UnknownError"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginUnknownErrorDescr"), 
                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;

                case Helpers.AWSRest.LoginResponses.WrongEmailOrPassword:
                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginWrongEmailOrPasswordTitle"),
                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingLoginWrongEmailOrPasswordDescr"), 
                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
                    break;
            }
        }

        async Task CheckForRedeemCode()
        {
            // Runs the query only when the setting at index 2 is missing or "false"; once it is
            // saved as "true" below, later logins skip the server call.
            if(!DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SettingExists(StaticValues.UserSettings[2]) || DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().LoadSetting(StaticValues.UserSettings[2]) == "false")
            {
                if(DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SettingExists("SignedIn") && DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().LoadSetting("SignedIn") == "true")
                {
                    List<string> values = new List<string>();
                    values.Add("redeemed_code");

                    // Only the single "redeemed_code" key is requested.
                    Helpers.AWSRest.GetDataResponseData data = await Helpers.AWSRest.TryGetCustomData(values);

                    // Only Success can change anything; the other listed statuses end the switch
                    // without an alert or a saved setting.
                    switch(data.status)
                    {
                        case Helpers.AWSRest.GetDataResponses.InvalidKeys:
                            break;
                        case Helpers.AWSRest.GetDataResponses.InvalidAuthToken:
                            break;
                        case Helpers.AWSRest.GetDataResponses.Success:
                            if(data.values != null && data.values.ContainsKey("redeemed_code"))
                            {
                                // The cast needs the returned value to be a boxed bool; any other
                                // type throws here.
                                bool value = (bool)data.values["redeemed_code"];
                                if(value)
                                {
                                    await DisplayAlert(Helpers.DynamicTranslationHelper.GetTranslationString("Successful"), 
                                        Helpers.DynamicTranslationHelper.GetTranslationString("AccountingRedeemSuccessDescr"),
                                        Helpers.DynamicTranslationHelper.GetTranslationString("ConfirmOk"));

                                    DependencyService.Get<TeltaNex.Interfaces.IUserSettings>().SaveSetting(StaticValues.UserSettings[2], "true");
                                }
                            }
                            break;
                        case Helpers.AWSRest.GetDataResponses.UnknownError:
                            break;
                    }
                }
            }
            // Reached on every path, including when no query was made, so the settings page is
            // refreshed after each login.
            App.MainTabPage.SettingsPage.UpdateSettings();
        }


        async void ContinueToApp()
        {
            // Closes the login modal and shows the page beneath it.
            await Navigation.PopModalAsync();
        }
    }
}
