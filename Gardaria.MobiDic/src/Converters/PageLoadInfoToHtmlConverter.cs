using System;
using System.Globalization;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Converters
{
    /// <summary>
    /// Turns the page to load (an html or url web view source) into the text HybridWebView.HtmlText
    /// takes: the html itself, or the url of an online page.
    /// </summary>
    public class PageLoadInfoToHtmlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var html = value as HtmlWebViewSource;
            if (html != null)
                return html.Html;
            var url = value as UrlWebViewSource;
            return url != null ? url.Url : value as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
