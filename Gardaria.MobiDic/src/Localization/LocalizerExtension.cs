/*
 * XAML markup extension that returns the localized string for its Text content through
 * GardariaLocalizer, or an empty string when Text is null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardaria.MobiDic.Localization
{
    [ContentProperty("Text")]
    public class LocalizerExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null) return "";
            return GardariaLocalizer.GetString(Text);
        }
    }
}
