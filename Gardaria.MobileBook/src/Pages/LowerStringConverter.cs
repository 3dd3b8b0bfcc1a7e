/*
 * Binding converter that lowercases a string on the way to the view. A null value passes through,
 * and converting back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    public class LowerStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Any non-null value that is not a string makes this cast throw. ToLower() uses
                // the current culture, not the culture argument.
                return ((string)value).ToLower();
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
