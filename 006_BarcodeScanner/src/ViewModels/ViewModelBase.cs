using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BarcodeScanner.ViewModels {
    /// <summary>
    /// view model base class
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged {
        /// <summary>
        /// Ocurs when a property value changes.
        /// </summary>        
        public event PropertyChangedEventHandler PropertyChanged;
        private bool isBusy;
        public bool IsBusy {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        /// <summary>
        /// Check if the property value is changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="storage"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            // Re-setting an equal value returns false and raises no PropertyChanged.
            if (Equals(storage, value)) {
                return false;
            }
            // Storage is written before notifying, so handlers that read the property see the new
            // value.
            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            // Null when nothing is subscribed, and the notification is then dropped.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
