/*
 * Maps a bool to one of two values of type T for WPF bindings, and maps a value back to true only
 * when it equals True.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace CMIOApp.Behaviour
{
    /// <summary>
    /// Converts true to one value and false to the other, and back.
    /// </summary>
    public class BooleanConverter<T> : IValueConverter
    {
        public BooleanConverter(T trueValue, T falseValue)
        {
            True = trueValue;
            False = falseValue;
        }

        public T True { get; set; }
        public T False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, gives False.
            return value is bool boolean && boolean ? True : False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or a value of another type gives false; equality uses T's default comparer.
            return value is T t && EqualityComparer<T>.Default.Equals(t, True);
        }
    }
}
