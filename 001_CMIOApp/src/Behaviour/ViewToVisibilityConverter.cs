using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace CMIOApp.Behaviour {
	class ViewToVisibilityConverter : IValueConverter {
		#region Convert Methods

		/// <summary>
		/// Returns Visibility names as strings for the binding to convert. The result is Visible
		/// only when the bound view equals the parameter.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (!value.Equals(parameter)) return "Collapsed";
			return "Visible";
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (!value.Equals("Visible")) return System.Windows.Data.Binding.DoNothing;
			return parameter;
		}

		#endregion Convert Methods
	}
}
