using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TeltaNex.Helpers
{
    /// <summary>
    /// Observable object class
    /// Provide a base class for objects that need to have a <see cref="INotifyPropertyChanged"/> and a <see cref="SetProperty{T}(ref T, T, string, Action)"/> setter method.
    /// Protected fields can then be used to support auto-properties, simular to WPF dependency properties.
    /// https://msdn.microsoft.com/en-us/library/system.windows.dependencyproperty.aspx
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Set the value of a field and notify, if <paramref name="value"/> is different that <paramref name="backingStore"/>
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            // An equal value returns false and raises nothing, so assigning the current value
            // never fires PropertyChanged.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // This runs after the field is stored and before PropertyChanged. That way onChanged
            // and the event handlers both see the new value.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            (PropertyChanged)?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
