/*
 * Base for view models that tell bindings when a property changes, plus a shared IsBusy flag.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

using Xamarin.Forms;

using RensaNia.Services;

namespace RensaNia.ViewModels
{
    [DataContract]
    public class ViewModelBase : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsBusy { get => isBusy; set => SetProperty(ref isBusy, value); }
        private bool isBusy = false;

        /// <summary>
        /// Stores and notifies only when the value differs by Equals, and returns whether it
        /// changed. The property name defaults to the calling property's.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
            {
                return false;
            }
            storage = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // No event is raised when nothing is subscribed.
            if (PropertyChanged != null)

            {

                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));

            }
        }
    }
}
