/*
 * View model for the introduction screen; it has no constructor logic and exposes a get-only
 * ButtonFunction command.
 */
using System.Windows.Input;
using TeltaNex.Interfaces;
using Xamarin.Forms;

namespace TeltaNex.ViewModel
{
    public class IntroductionViewModel : ViewModelBase
    {
        public IntroductionViewModel()
        {
            
        }

        public ICommand ButtonFunction
        {
            get;
        }
    }

}
