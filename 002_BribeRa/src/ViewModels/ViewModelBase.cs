/*
 * Base view model that raises PropertyChanged only when a value actually changes, and exposes an
 * IsBusy flag built on that.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace BribeRa.ViewModels
{
	[DataContract]
	public class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler? PropertyChanged;
		bool isBusy = false;

		public bool IsBusy
		{
			get => isBusy;
			set => SetProperty(ref isBusy, value);
		}

		/// <summary>
		/// Compares with object.Equals, so assigning an equal value returns false and raises no
		/// event. CallerMemberName fills in the calling property's name, for example "IsBusy".
		/// </summary>
		protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
		{
			if (object.Equals(storage, value))
				return false;

			storage = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
		{
			// The null-conditional call skips raising when no handler is subscribed.
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
