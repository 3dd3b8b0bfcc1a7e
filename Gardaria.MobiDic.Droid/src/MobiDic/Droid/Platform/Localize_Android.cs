/*
 * Gives the app the device's Android locale as a .NET culture and applies it to the calling
 * thread. The Java locale name, for example "en_US", becomes "en-US".
 */
using System.Globalization;
using System.Threading;
using Gardaria.MobiDic.Localization;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobiDic.Droid.Platform.Localize_Android))]

namespace Gardaria.MobiDic.Droid.Platform
{
	public class Localize_Android : ILocalize
	{
		#region ILocalize implementation

		public string GetCurrentCultureName()
		{
			return Java.Util.Locale.Default.ToString().Replace("_", "-");
		}

		public void SetLocale()
		{
			try
			{
				// If .NET does not accept the name, the constructor throws. The empty catch then
				// leaves both thread cultures unchanged.
				var ci = new CultureInfo(GetCurrentCultureName());
				Thread.CurrentThread.CurrentCulture = ci;
				Thread.CurrentThread.CurrentUICulture = ci;
			}
			catch
			{
			}

		}
		#endregion
	}
}
