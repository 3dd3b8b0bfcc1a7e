/*
 * Culture, GetString and GetAppLanguage initialize lazily: whichever of them is called first runs
 * InitLocale. InitLocale caches the first entries of AppConfig's culture and language lists in
 * static fields. GetString reads the embedded AppResources for that culture, returns the name
 * itself when the key is missing, and formats only when arguments are given.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Gardaria.MobiDic.AutoBuild;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Localization
{
    public class GardariaLocalizer
    {
        private static CultureInfo _ci;
        private static string _language;

        private const string ResourceId = "Gardaria.MobiDic.Localization.AppResources";
        
        public static CultureInfo Culture
        {
            get
            {
                if (_ci == null)
                    InitLocale();
                return _ci;
            }
        }

        public static string GetString(string name, params object[] formatArgs)
        {
            if (_ci == null)
                InitLocale();

            var resourceManager = new ResourceManager(ResourceId, typeof(LocalizerExtension).GetTypeInfo().Assembly);
            string val = resourceManager.GetString(name, _ci);
            // A missing key returns the key, so an unknown "Foo" yields "Foo".
            if (val == null)
                val = name;

            // Skipping string.Format when there are no arguments keeps literal braces in resource
            // text from throwing.
            if (formatArgs == null || formatArgs.Length == 0)
                return val;

            return string.Format(val, formatArgs);
        }

        public static string GetAppLanguage()
        {
            if (_ci == null)
                InitLocale();

            return _language;
        }

        static void InitLocale()
        {
            string cultureName = AppConfig.AvailableCultures[0];
            _language = AppConfig.AvailableLangs[0];
            try
            {
                _ci = new CultureInfo(cultureName);
                if (Device.OS != TargetPlatform.WinPhone)
                    AppResources.Culture = _ci; //Set the .NET Resources culture
            }
            catch (Exception)
            {
                // An invalid culture name falls back to en-US. _language keeps the configured
                // value, and AppResources.Culture is left unchanged.
                _ci = new CultureInfo("en-US");
            }
        }

    }
}
