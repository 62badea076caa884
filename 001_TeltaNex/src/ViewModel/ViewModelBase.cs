/*
 * Base view model that holds the two flashlight button captions, initially empty. The setters go
 * through SetProperty, so bound buttons update when HomeViewModel changes them.
 */
using TeltaNex.Helpers;
using Xamarin.Forms;

namespace TeltaNex.ViewModel
{
    public class ViewModelBase : ObservableObject
    {
        string flashlightButtonText = string.Empty;
        public string FlashlightButtonText { get { return flashlightButtonText; } set { SetProperty(ref flashlightButtonText, value); } }

        string flashlightBlinkButtonText = string.Empty;
        public string FlashlightBlinkButtonText { get { return flashlightBlinkButtonText; } set { SetProperty(ref flashlightBlinkButtonText, value); } }
    }
}
