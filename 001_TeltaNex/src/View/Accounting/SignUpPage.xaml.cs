/*
 * A modal sign-up page passes an email and two password entries to AWSRest.TryCreateAccount and
 * shows a translated alert for the outcome. It reports back through the public tskCompletion
 * source, which the opener must assign before any button is pressed. Success closes the page and
 * yields true, and Cancel closes it and yields false. The username and password properties let the
 * opener read the entries afterwards.
 */
using TeltaNex.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeltaNex.View.Accounting
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
		/// <summary>
		/// TrySetResult is used on it, so only the first outcome counts and a later Cancel or
		/// success cannot throw for a completed task.
		/// </summary>
		public TaskCompletionSource<bool> tskCompletion;

		/// <summary>
		/// This reads the entry live, so it returns whatever text is in the box when the opener
		/// asks, not a value saved at sign-up.
		/// </summary>
		public string username => emailEntry.Text;

		/// <summary>
		/// Only the first password box is exposed; the second entry is passed only to
		/// TryCreateAccount.
		/// </summary>
		public string password => passwordEntry1.Text;

		public SignUpPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Cancel closes the page and tells the opener false.
		/// </summary>
		public async void OnCancelButtonClicked(object sender, EventArgs e)
		{
			await Navigation.PopModalAsync();
			tskCompletion.TrySetResult(false);
		}

		public async void OnSignUpButtonClicked(object sender, EventArgs e)
		{
			// The raw entry text, possibly null or empty, goes straight to AWSRest, which decides
			// the outcome; any response value with no case below ends the handler silently with no
			// alert.
			switch (await AWSRest.TryCreateAccount(emailEntry.Text, passwordEntry1.Text, passwordEntry2.Text))
			{
				case AWSRest.CreateAccountResponses.AccountAlreadyExists:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInAccountAlreadyExistsDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
				case AWSRest.CreateAccountResponses.InvalidEmail:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInInvalidEmailDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
				case AWSRest.CreateAccountResponses.InvalidPasswords:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInInvalidPasswordsDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
				case AWSRest.CreateAccountResponses.PasswordsDoNotMatch:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInPasswordsDoNotMatchDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
				// The alert is awaited first, so the user dismisses it before the page closes.
				case AWSRest.CreateAccountResponses.Success:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Successfuly"), DynamicTranslationHelper.GetTranslationString("AccountingSignInSuccessfulDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmOk"));
					// Close page at this point
					await Navigation.PopModalAsync();
					// The result is set only after the modal is popped, so whoever awaits it
					// resumes with this page already gone.
					tskCompletion.TrySetResult(true);
					return;
				case AWSRest.CreateAccountResponses.BadGateway:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInBadGatewayDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
				case AWSRest.CreateAccountResponses.UnknownError:
					await DisplayAlert(DynamicTranslationHelper.GetTranslationString("Error"), DynamicTranslationHelper.GetTranslationString("AccountingSignInUnknownErrorDescr"), DynamicTranslationHelper.GetTranslationString("ConfirmAbort"));
					break;
			}
			// After a failure alert the page stays open for another try; the opener waits for its
			// outcome or for Cancel.
		}
	}
}
