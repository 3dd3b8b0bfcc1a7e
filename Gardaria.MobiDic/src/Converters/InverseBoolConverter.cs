/*
 * Flips bool values and passes every other value through unchanged. The same conversion is used in
 * both directions.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Converters
{
    /// <summary>
    /// Negates a bool; other values pass unchanged.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values such as null come back unchanged.
            return value is bool ? !(bool)value : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This is the same negation as Convert, so a two-way binding round-trips: true becomes
            // false and then true again.
            return value is bool ? !(bool)value : value;
        }
    }
}
