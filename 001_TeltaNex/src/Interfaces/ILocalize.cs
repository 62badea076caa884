/*
 * Platform hook to read the current culture and switch the locale.
 */
using System.Globalization;

namespace TeltaNex.Interfaces
{
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale(CultureInfo ci);
    }
}
