/*
 * Acts as a bindable list of DocumentModel items that also carries the group's document type, a
 * heading text derived from that type, and a busy flag. Because ObservableCollection already
 * raises PropertyChanged, the class adds its own SetProperty and OnPropertyChanged that feed the
 * base collection's notification, so changes to these properties reach the same listeners as list
 * changes. Setting Type first stores a resource key in TypeText, and reading TypeText resolves
 * that key through TranslateExtension on each access.
 */
using BribeRa.Models;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace BribeRa.Article.Models
{
    public class DocumentGroup : ObservableCollection<DocumentModel>
    {
        private string type = "";
        private string typeText = "";

        public string Type {
            get { return type; }
            set {
                if (type != value)
                {
                    // Slashes and hyphens become underscores to form the key, so type "a/b-c"
                    // gives "DocumentType_a_b_c". The key is only rebuilt when the type actually
                    // changes.
                    TypeText = @"DocumentType_" + value.Replace("/", "_").Replace("-", "_");
                }
                SetProperty(ref type, value);
            }
        }

        public string TypeText {
            get { 
            
                var translateExtension = new TranslateExtension { Text = typeText.Trim() };
                return translateExtension.ProvideValue(null).ToString();
        
            }
            set { SetProperty(ref typeText, value); }
        }

        private bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        /// <summary>
        /// Forwards to the collection's own PropertyChanged, so handlers attached through this type
        /// and bindings, which attach through INotifyPropertyChanged, see the same notifications.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        /// <summary>
        /// Compares with object.Equals: an equal value returns false and raises nothing. Otherwise
        /// it stores the value and notifies under the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
        {
            if (object.Equals(storage, value))
                return false;

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Uses the collection's protected OnPropertyChanged, the same path ObservableCollection
        /// uses for its Count and indexer notifications.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            base.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
