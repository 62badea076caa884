/*
 * Enumerates four user-setting keys: initial settings, initial dialog, unlock and signed-in.
 */
namespace TeltaNex
{
    public enum EUserSettings
    {
        InitialSettings,
        InitialDialog,
        UnlockApp,
        SignedIn,
    }
}
