/*
 * Drives the app's account features end to end. Each test opens a Phone, sends it command lines
 * such as tap, type, answer and screen, and checks the alert and screen text that Do returns. It
 * then confirms what reached the device and the backend by reading the app's saved preferences or
 * by calling AWSRest directly. ExistingAccount creates accounts through the same client, so
 * backend state a test sets up is what the app later sees. AccountingAnswersWithStatus briefly
 * puts an HttpListener on the accounting path to force an error response. Every alert is dismissed
 * with an answer command before the test goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Android.Content;
using TeltaNex.Helpers;
using Xunit;

namespace TeltaNex.Tests
{
    public class AccountTests
    {
        /// <summary>
        /// Builds an address from the first 8 of the 32 hex digits of a new GUID in N format (no
        /// dashes), so a clash with an account left by an earlier run against the same backend is
        /// unlikely.
        /// </summary>
        static string NewEmail()
        {
            return "rider" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }

        /// <summary>
        /// Returns the lower-case hex SHA-256 of the UTF-8 bytes, two digits per byte, giving 64
        /// characters. Tests compare it with the saved user name and password, so the app must
        /// store both hashed this way.
        /// </summary>
        static string Hash(string value)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(value)).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Reads a string from the app's private "TeltaNex" shared preferences and returns null
        /// when the key is absent. Tests use it to see what a sign-in, skip or delete left on the
        /// device.
        /// </summary>
        static string Saved(string key)
        {
            return Android.App.Application.Context.GetSharedPreferences("TeltaNex", FileCreationMode.Private).GetString(key, null);
        }

        /// <summary>An account on the backend, made through the app's own client.</summary>
        static string ExistingAccount(bool redeemedCode = false)
        {
            // Reads Phone.Server before the direct AWSRest calls, so whatever that access sets up
            // has run even where no phone was opened first, as in
            // CustomDataUserCheckAndTokensAgainstTheBackend.
            GC.KeepAlive(Phone.Server);
            var email = NewEmail();
            Assert.Equal(AWSRest.CreateAccountResponses.Success, AWSRest.TryCreateAccount(email, "secret", "secret").Result);
            // TrySetCustomData names no account, so it acts for the session AWSRest holds after
            // the creation call above. The flag set here is what later unlocks all settings on
            // sign-in.
            if (redeemedCode)
                Assert.Equal(AWSRest.SetDataResponses.Success, AWSRest.TrySetCustomData("redeemed_code", true).Result);
            return email;
        }

        /// <summary>
        /// Until disposed, the backend's accounting path answers its next request with an HTTP
        /// error status and an error body naming the exception.
        /// </summary>
        static HttpListener AccountingAnswersWithStatus(int status, Type exception)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(Phone.Server.BaseUrl + "api/accounting/");
            listener.Start();
            // Only the first incoming request is awaited and answered. The body is JSON whose
            // error field is the exception's full type name followed by ": failed", for example
            // "EltaVex.Backend.Rest.Accounting.InvalidCredentialsException: failed".
            listener.GetContextAsync().ContinueWith(request =>
            {
                var data = Encoding.UTF8.GetBytes("{\"error\":\"" + exception.FullName + ": failed\"}");
                request.Result.Response.StatusCode = status;
                request.Result.Response.OutputStream.Write(data, 0, data.Length);
                request.Result.Response.Close();
            });
            // Callers wrap this in using, so disposing it closes the listener and releases the
            // prefix.
            return listener;
        }

        /// <summary>
        /// The password entry is cleared first because type appends to an entry's text, as the
        /// code-entry test shows. The caller must answer the alert that the Login tap raises.
        /// </summary>
        static void LogIn(Phone phone, string email, string password = "secret")
        {
            phone.Do("tap AccountingLogin");
            phone.Do("clear passwordEntry");
            phone.Do("type usernameEntry " + email);
            phone.Do("type passwordEntry " + password);
            phone.Do("tap Login");
        }

        [Fact]
        public void SignUpFromSettingsClosesOnSuccessAndStaysOnErrors()
        {
            // Steps through the sign-up errors in turn: an empty email, passwords that differ only
            // in case (secret against secreT), an address already registered, and finally a fresh
            // address that succeeds and closes back to settings.
            using (var phone = Phone.OnSettings())
            {
                var email = ExistingAccount();
                phone.Do("tap AccountingRegister");
                Assert.Contains("alert: Error | Please enter a valid email address. | [Abort]", phone.Do("tap Sign up"));
                phone.Do("answer Abort");
                // After an error alert is aborted, the sign-up page stays open and keeps its
                // entries, so later steps build on what was typed.
                Assert.StartsWith("SignUpPage", phone.Do("screen"));

                phone.Do("type emailEntry " + email);
                phone.Do("type passwordEntry1 secret");
                phone.Do("type passwordEntry2 secreT");
                Assert.Contains("alert: Error | The two passwords do not match.", phone.Do("tap Sign up"));
                phone.Do("answer Abort");

                // Only the second password is retyped. The email typed earlier still names the
                // existing account, which is what triggers the duplicate error.
                phone.Do("clear passwordEntry2");
                phone.Do("type passwordEntry2 secret");
                Assert.Contains("alert: Error | An account with this email address already exists.", phone.Do("tap Sign up"));
                phone.Do("answer Abort");

                phone.Do("clear emailEntry");
                phone.Do("type emailEntry " + NewEmail());
                Assert.Contains("alert: Successful | Your account was created.", phone.Do("tap Sign up"));
                phone.Do("answer Ok");
                Assert.StartsWith("SettingsPage", phone.Do("screen"));
            }
        }

        [Fact]
        public void SignUpFromTheLoginPageSignsIn()
        {
            using (var phone = Phone.OnSettings())
            {
                var email = NewEmail();
                phone.Do("tap AccountingLogin");
                phone.Do("tap Sign Up");
                Assert.StartsWith("SignUpPage", phone.Do("screen"));
                // Skip on a sign-up page opened from the login page returns to the login page.
                // Skip on the login page itself closes to settings instead, as
                // SkipClearsTheSignInAndCloses shows.
                phone.Do("tap Skip");
                Assert.StartsWith("LoginPage", phone.Do("screen"));

                phone.Do("tap Register");
                // A failed attempt leaves the login page waiting for the next one
                Assert.Contains("alert: Error | Please enter a valid email address.", phone.Do("tap Sign up"));
                phone.Do("answer Abort");
                phone.Do("clear emailEntry");
                phone.Do("type emailEntry " + email);
                phone.Do("type passwordEntry1 secret");
                phone.Do("type passwordEntry2 secret");
                phone.Do("tap Sign up");
                phone.Do("answer Ok");

                // Signing up from the login page also signs in: settings offer logout, and the
                // preferences hold "true" and the hashes of the email and password.
                var screen = phone.Do("screen");
                Assert.StartsWith("SettingsPage", screen);
                Assert.Contains("Button #AccountingLogout", screen);
                Assert.Equal("true", Saved("SignedIn"));
                Assert.Equal(Hash(email), Saved("SignedUsername"));
                Assert.Equal(Hash("secret"), Saved("SignedPassword"));
            }
        }

        [Fact]
        public void LogInSavesTheSignInAndShowsLogoutAndDelete()
        {
            using (var phone = Phone.OnSettings())
            {
                var email = ExistingAccount();
                phone.Do("tap AccountingLogin");
                Assert.Contains("alert: Invalid email | Please enter your email address.", phone.Do("tap Login"));
                phone.Do("answer Ok");

                phone.Do("type usernameEntry " + email);
                phone.Do("type passwordEntry wrong");
                Assert.Contains("alert: Wrong email or password |", phone.Do("tap Login"));
                phone.Do("answer Ok");
                // The same error carried by an HTTP error status
                using (AccountingAnswersWithStatus(401, typeof(EltaVex.Backend.Rest.Accounting.InvalidCredentialsException)))
                    Assert.Contains("alert: Wrong email or password |", phone.Do("tap Login"));
                // The alert stays open after the listener is disposed, so it is answered here,
                // outside the using block.
                phone.Do("answer Ok");
                Assert.StartsWith("LoginPage", phone.Do("screen"));

                phone.Do("clear passwordEntry");
                phone.Do("type passwordEntry secret");
                Assert.Contains("alert: Successful | You are logged in.", phone.Do("tap Login"));
                phone.Do("answer Ok");

                var screen = phone.Do("screen");
                Assert.StartsWith("SettingsPage", screen);
                Assert.Contains("Button #AccountingLogout", screen);
                Assert.Contains("Button #AccountingDelete", screen);
                // Once signed in, the Login button is gone from settings.
                Assert.DoesNotContain("AccountingLogin", screen);
                Assert.Equal("true", Saved("SignedIn"));
                Assert.Equal(Hash(email), Saved("SignedUsername"));
                Assert.Equal(Hash("secret"), Saved("SignedPassword"));

                phone.Do("tap AccountingLogout");
                screen = phone.Do("screen");
                Assert.Contains("Button #AccountingLogin", screen);
                Assert.Contains("Button #AccountingRegister", screen);
                Assert.DoesNotContain("AccountingLogout", screen);
            }
        }

        [Fact]
        public void SkipClearsTheSignInAndCloses()
        {
            using (var phone = Phone.OnSettings())
            {
                // LogIn leaves the success alert open, so answer Ok dismisses it before logging
                // out.
                LogIn(phone, ExistingAccount());
                phone.Do("answer Ok");
                phone.Do("tap AccountingLogout");

                phone.Do("tap AccountingLogin");
                phone.Do("tap Skip");
                Assert.StartsWith("SettingsPage", phone.Do("screen"));
                // Skip writes "false" and empty strings rather than removing the keys; Saved would
                // return null for an absent key.
                Assert.Equal("false", Saved("SignedIn"));
                Assert.Equal("", Saved("SignedUsername"));
                Assert.Equal("", Saved("SignedPassword"));
            }
        }

        [Fact]
        public void RedeemedCodeOfTheAccountUnlocksAndDeletingTheAccountLocksAgain()
        {
            using (var phone = Phone.OnSettings())
            {
                var email = ExistingAccount(redeemedCode: true);
                LogIn(phone, email);
                // Logging in to this account raises two alerts in a row: the login success, then
                // the unlock notice, each dismissed with Ok.
                Assert.Contains("alert: Successful | A redeemed code of your account unlocked all settings.", phone.Do("answer Ok"));
                phone.Do("answer Ok");
                // A White brake light frame marks the unlocked state; after the account is deleted
                // it turns Gray.
                Assert.Contains("Frame #BrakeLightFrame [background White]", phone.Do("screen"));

                // Declining either confirmation deletes nothing
                phone.Do("tap AccountingDelete");
                // The first confirmation is declined with Ok. The second is reached through
                // "Delete account" and declined with Abort.
                phone.Do("answer Ok");
                phone.Do("tap AccountingDelete");
                phone.Do("answer Delete account");
                phone.Do("answer Abort");
                Assert.Contains("Button #AccountingDelete", phone.Do("screen"));

                phone.Do("tap AccountingDelete");
                phone.Do("answer Delete account");
                // Confirming with Delete removes the account. The app then shows an Attention
                // alert before settings return to the locked state.
                Assert.Contains("alert: Success | Your account was deleted.", phone.Do("answer Delete"));
                Assert.Contains("alert: Attention |", phone.Do("answer Ok"));
                phone.Do("answer Ok");

                var screen = phone.Do("screen");
                Assert.Contains("Button #AccountingLogin", screen);
                Assert.Contains("Frame #BrakeLightFrame [background Gray]", screen);
                Assert.Equal("false", Saved("UnlockApp"));
                // Checked directly against the backend: logging in with the deleted account's
                // credentials fails.
                Assert.Equal(AWSRest.LoginResponses.WrongEmailOrPassword, AWSRest.TryLogin(email, "secret").Result);
            }
        }

        [Fact]
        public void RedeemCodeNeedsAnAccountAndTheLicenceServerRefusesTheCode()
        {
            using (var phone = Phone.OnSettings())
            {
                // With nobody signed in, the code button first asks for an account, and Yes leads
                // to the login page.
                Assert.Contains("alert: Account required |", phone.Do("tap InAppPurchaseCodeButton"));
                phone.Do("answer Yes");
                Assert.StartsWith("LoginPage", phone.Do("screen"));
                phone.Do("back");

                LogIn(phone, ExistingAccount());
                phone.Do("answer Ok");
                phone.Do("tap InAppPurchaseCodeButton");
                // The code entry upper-cases its input and inserts a dash after each group of
                // four. Typing ab and then cd1234efgh567 gives ABCD-1234-EFGH-567, which is 15
                // characters, so Ok stays disabled.
                phone.Do("type Entry ab");
                Assert.Contains("Entry \"AB\"", phone.Do("screen"));
                phone.Do("type Entry cd1234efgh567");
                var screen = phone.Do("screen");
                Assert.Contains("Entry \"ABCD-1234-EFGH-567\"", screen);
                Assert.Contains("Button \"Ok\" [disabled]", screen);

                // Typing 89 after 567 yields only 5678: the entry holds 16 characters, so the 9 is
                // dropped, and the complete code enables Ok.
                phone.Do("type Entry 89");
                screen = phone.Do("screen");
                Assert.Contains("Entry \"ABCD-1234-EFGH-5678\"", screen);
                // Carriage returns are removed and a line break must follow the button text
                // directly, which proves no [disabled] marker is there.
                Assert.Contains("Button \"Ok\"\n", screen.Replace("\r", ""));

                // A well-formed code that the licence check refuses leaves settings locked, shown
                // Gray after Cancel.
                Assert.Contains("alert: Invalid code | This code is not valid.", phone.Do("tap Ok"));
                phone.Do("answer Abort");
                phone.Do("tap Cancel");
                screen = phone.Do("screen");
                Assert.StartsWith("SettingsPage", screen);
                Assert.Contains("Frame #BrakeLightFrame [background Gray]", screen);
            }
        }

        [Fact]
        public void CustomDataUserCheckAndTokensAgainstTheBackend()
        {
            // Runs with no phone: the account created here supplies the session used to store and
            // read custom data.
            var email = ExistingAccount();
            Assert.Equal(AWSRest.SetDataResponses.Success, AWSRest.TrySetCustomData("colour", "red").Result);
            var data = AWSRest.TryGetCustomData(new List<string> { "colour" }).Result;
            Assert.Equal(AWSRest.GetDataResponses.Success, data.status);
            Assert.Equal("red", data.values["colour"]);

            // Replacing AuthToken with an unknown value makes both data calls report
            // InvalidAuthToken instead of Success.
            AWSRest.AuthToken = "unknown";
            Assert.Equal(AWSRest.SetDataResponses.InvalidAuthToken, AWSRest.TrySetCustomData("colour", "blue").Result);
            Assert.Equal(AWSRest.GetDataResponses.InvalidAuthToken, AWSRest.TryGetCustomData(new List<string> { "colour" }).Result.status);

            // The user check is made after the token was replaced; a fresh random address is
            // reported as not existing.
            Assert.True(AWSRest.CheckIfUserExists(email).Result);
            Assert.False(AWSRest.CheckIfUserExists(NewEmail()).Result);
        }
    }
}
