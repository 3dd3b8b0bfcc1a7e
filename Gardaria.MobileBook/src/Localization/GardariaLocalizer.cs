/*
 * Looks up localized strings from the AppResources resource set, in a culture chosen lazily from
 * the app config, and exposes them to XAML through a markup extension. Each public entry point
 * runs InitLocale on first use, which then fixes the culture and language.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Gardaria.MobileBook.AutoBuild;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Localization
{
    public class GardariaLocalizer
    {
        private static CultureInfo _ci;
        private static string _language;
        public static CultureInfo Culture
        {
            get
            {
                if (_ci == null)
                    InitLocale();
                return _ci;
            }
        }

        private const string ResourceId = "Gardaria.MobileBook.Localization.AppResources";
        /// <summary>
        /// A name missing from the resources comes back as the name itself; with arguments, the
        /// text goes through string.Format, so text "{0} of {1}" with 2 and 5 gives "2 of 5".
        /// </summary>
        public static string GetString(string name, params object[] formatArgs)
        {
            if (_ci == null)
                InitLocale();

            ResourceManager resourceManager = new ResourceManager(ResourceId, typeof(LocalizerExtension).GetTypeInfo().Assembly);
            string found = resourceManager.GetString(name, _ci);
            if (found == null)
                found = name;
            
            if(formatArgs != null && formatArgs.Length > 0)
                return string.Format(found, formatArgs);
            return found;
        }

        public static string GetAppLanguage()
        {
            if (_ci == null)
                InitLocale();
            return _language;
        }

        /// <summary>
        /// Uses the first entry of each config array, so both need at least one item, and that read
        /// happens outside the try. An unknown culture name falls back to en-US, and
        /// AppResources.Culture is then left unset.
        /// </summary>
        private static void InitLocale()
        {
            string culture = AppConfig.AvailableCultures[0];
            _language = AppConfig.AvailableLangs[0];
            try
            {
                
                _ci = new CultureInfo(culture);
                if(Device.OS != TargetPlatform.WinPhone)
                    AppResources.Culture = _ci;
            }
            catch (Exception)
            {
                _ci = new CultureInfo("en-US");
            }
        }
    }

    [ContentProperty("Text")]
    public class LocalizerExtension : Xamarin.Forms.Xaml.IMarkupExtension
    {
        public string Text { get; set; }

        /// <summary>
        /// A null Text yields an empty string; otherwise Text is used as a resource key without
        /// format arguments.
        /// </summary>
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";
            return GardariaLocalizer.GetString(Text);
        }
    }
}
