namespace TeltaNex.Helpers
{
    /// <summary>
    /// Base of the settings and their view model: raises a change of a stored setting with its key
    /// and new value to every listener.
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        public delegate void CustomPropertyChangedHandler(string name, string value);

        public static event CustomPropertyChangedHandler CustomPropertyChanged;

        public Settings Settings => Settings.Current;

        protected void OnCustomPropertyChanged(string key, string value)
        {
            CustomPropertyChanged?.Invoke(key, value);
        }
    }
}
