/*
 * Loads the XAML layout, then binds it to a new HomeViewModel, whose values the bindings resolve
 * once BindingContext is set.
 */
using TeltaNex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TeltaNex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomeViewModel ViewModel { get; set; }

        public HomePage()
        {
            InitializeComponent();

            ViewModel = new HomeViewModel();
            BindingContext = ViewModel;
        }
    }
}
