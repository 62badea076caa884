/*
 * Reads the names of the device's Google accounts (type "com.google") through Android's
 * AccountManager, using the main activity as the context. GetEmail returns only the first name,
 * and GetEmails returns all of them through the public GetGoogleEmails.
 */
using Android.Accounts;
using Android.Content;
using System.Linq;

namespace TeltaNex.Droid.Helpers
{
    public static class AccountManagerHelper
    {
        public static string GetEmail()
        {
            Context context = MainActivity.Instance;
            var accountManager = AccountManager.Get(context);

            var account = GetFirstGoogleAccount(accountManager);
            // With no Google account on the device the caller gets an empty string, never null.
            if (account == null) return string.Empty;

            return account.Name;
        }

        public static string[] GetEmails()
        {
            Context context = MainActivity.Instance;
            var accountManager = AccountManager.Get(context);

            var accounts = GetGoogleEmails(accountManager);
            return accounts;
        }

        public static string[] GetGoogleEmails(AccountManager accountManager)
        {
            // Yields an empty array, not null, when no account of this type exists.
            return accountManager.GetAccountsByType("com.google")
                .Select(e => e.Name)
                .ToArray();
        }

        #region "Private Methods"

        private static Account GetFirstGoogleAccount(AccountManager accountManager)
        {
            return accountManager.GetAccountsByType("com.google").FirstOrDefault();
        }

        #endregion
    }
}
