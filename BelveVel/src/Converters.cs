/*
 * One-way value converters that return booleans for bindings; each ConvertBack throws
 * NotSupportedException, so writing a value back through them throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BelveVel
{
    public class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsNotEmptyStringConverter : IValueConverter
    {
        /// <summary>
        /// A value that is not a string gives false, because the as-cast yields null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => !string.IsNullOrEmpty(value as string);
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    public class IsGreenConverter : IValueConverter
    {
        /// <summary>
        /// True when the value converts to a number of at least 1: 1 or "1.5" give true, 0.99 gives
        /// false, null gives false, and a non-numeric string throws FormatException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null && System.Convert.ToDouble(value, culture) >= 1;
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
