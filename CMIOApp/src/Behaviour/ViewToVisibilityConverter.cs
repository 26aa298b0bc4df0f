/*
 * Maps a bound view value to Visibility by comparing it with the converter parameter, and maps a
 * Visible element back to that parameter's view.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;


namespace CMIOApp.Behaviour {
	class ViewToVisibilityConverter : IValueConverter {
		#region Convert Methods

		/// <summary>
		/// Returns Visible only when the bound view equals the parameter, else Collapsed.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (!value.Equals(parameter)) return Visibility.Collapsed;
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			// Binding.DoNothing leaves the source unchanged, so collapsing an element never clears
			// the selected view.
			if (!value.Equals(Visibility.Visible)) return System.Windows.Data.Binding.DoNothing;
			return parameter;
		}

		#endregion Convert Methods
	}
}
