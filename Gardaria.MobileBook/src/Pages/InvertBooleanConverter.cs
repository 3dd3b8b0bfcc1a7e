/*
 * Binding converter that negates a bool on the way to the view. Values that are not bools pass
 * through unchanged. Converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    public class InvertBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(bool)value;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a two-way binding that pushes a value back will throw.
            throw new NotImplementedException();
        }
    }
}
