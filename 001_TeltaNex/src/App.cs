using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]

namespace TeltaNex
{
    /// <summary>
    /// The Forms application: shows the tabs and holds the values that pages, view models and
    /// sensors share.
    /// </summary>
    public class App : Application
    {
        public static MainTabPage MainTabPage { get; set; }
        public static StaticValues StaticValues { get; set; }
        public static DynamicValues DynamicValues { get; set; }

        public App()
        {
            StaticValues = new StaticValues();
            DynamicValues = new DynamicValues();

            MainPage = MainTabPage = new MainTabPage();
        }
    }
}
