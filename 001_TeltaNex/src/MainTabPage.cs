/*
 * Adds home, settings and directions in that order, which sets their order on the tab bar. Each
 * page is kept in a property so other code can reach it through App.MainTabPage.
 */
using TeltaNex.View;
using Xamarin.Forms;

namespace TeltaNex
{
    /// <summary>
    /// The app's tabs: home, settings and directions.
    /// </summary>
    public class MainTabPage : TabbedPage
    {
        public HomePage HomePage { get; }
        public SettingsPage SettingsPage { get; }
        public DirectionsPage DirectionsPage { get; }

        public MainTabPage()
        {
            Children.Add(HomePage = new HomePage());
            Children.Add(SettingsPage = new SettingsPage());
            Children.Add(DirectionsPage = new DirectionsPage());
        }
    }
}
