/*
 * Binding converters that yield bools: one negates a bool, one tests whether a value is present,
 * and one negates that test.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gartetro.Converters
{
    /// <summary>
    /// true gives false and false gives true.
    /// </summary>
    public class InvertBool : IValueConverter
    {
        /// <summary>
        /// Anything but a boxed true, including null or a non-bool, gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);

        /// <summary>
        /// Negation is its own inverse, so ConvertBack repeats Convert and a two-way binding
        /// round-trips.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }

    /// <summary>
    /// true when there is a value: not null, and for text not empty.
    /// </summary>
    public class PointerToBool : IValueConverter
    {
        /// <summary>
        /// An empty string gives false, but any other non-null object, even 0 or false, gives true.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is string text ? text.Length > 0 : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class InvertPointerToBool : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !(bool)new PointerToBool().Convert(value, targetType, parameter, culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
