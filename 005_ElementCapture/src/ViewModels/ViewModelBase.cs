/*
 * Base class for every view model here. It provides property change notification and a shared
 * IsBusy flag marked XmlIgnore so it is left out of XML serialization. The data stores that the
 * derived view models use unqualified are inherited through DataStoreBase.
 */
using ElementCapture.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace ElementCapture.ViewModels
{
    public class ViewModelBase : DataStoreBase, INotifyPropertyChanged
    {
        //Variables
        bool isBusy = false;

        //Properties
        [XmlIgnore]
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns false and raises no event when Equals reports the same value. The property name
        /// defaults to the calling member, so setters need not pass it.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
