using OscarDotNet;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace FenneDex.ViewModel
{
    /// <summary>
    /// Base class for all ViewModel classes in the application.
    /// It provides support for property change notifications.
    /// This class is abstract.
    /// </summary>
    public abstract class ViewModelBase
        : DisposableBase, INotifyPropertyChanged
    {
        #region Debugging Aides

        /// <summary>
        /// Looks up the public property with the specified name
        /// on this object. Calls to this method are removed in
        /// a Release build.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        [System.Reflection.Obfuscation(Feature = "suppresswarnings", Exclude = false)]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (!string.IsNullOrEmpty(propertyName))
            {
                _ = TypeDescriptor.GetProperties(this)[propertyName];
            }
        }
        #endregion // Debugging Aides

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyAllPropertiesChanged()
        {
            // A null property name tells WPF bindings that every property changed.
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying to a local means an unsubscribe between the check and the call cannot leave
            // a null delegate.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        /// <summary>
        /// Stores the new value and notifies only when it differs from the current one. Nothing is
        /// returned, so callers cannot tell whether a change happened.
        /// </summary>
        protected void UpdateProperty<T>(ref T currentValue, T newValue, Action onChanged = null,
            [CallerMemberName] string propertyName = "")
        {
            var isCurrentValueNull = ReferenceEquals(currentValue, null);
            var isNewValueNull = ReferenceEquals(newValue, null);
            // Two nulls count as equal. A non-null new value is compared with its own Equals, so a
            // null current value is never dereferenced.
            if ((isNewValueNull && !isCurrentValueNull) || (!isNewValueNull && !newValue.Equals(currentValue)))
            {
                currentValue = newValue;
                // The follow-up runs before the notification, so listeners already see its
                // effects.
                onChanged?.Invoke();
                OnPropertyChanged(propertyName);
            }
        }
        #endregion // INotifyPropertyChanged Members




    }
}
