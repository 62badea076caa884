/*
 * Empty view model deriving from ViewModelBase; it adds no members or constructor logic.
 */
namespace TeltaNex.ViewModel
{
    public class DirectionsViewModel : ViewModelBase
    {
        public DirectionsViewModel()
        {

        }
    }
}
