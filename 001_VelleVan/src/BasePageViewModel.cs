/*
 * Base view model whose SetProperty raises PropertyChanged only when a property's backing field
 * actually changes value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace VelleVan
{
	public class BasePageViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public BasePageViewModel()
		{
		}
		protected void SetProperty<TData>(ref TData storage, TData value, [CallerMemberName] string propertyName = "")
		{
			// Equal values leave both the field and the listeners untouched. The caller's property
			// name is filled in automatically.
			if(EqualityComparer<TData>.Default.Equals(storage, value)) return;
			storage = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
