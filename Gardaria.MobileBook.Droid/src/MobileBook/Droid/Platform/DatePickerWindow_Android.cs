/*
 * Shows a native Android date dialog opened on the given date. Its Search button passes the picked
 * date to the callback, and Cancel just closes it.
 */
using Android.App;
using Android.Views;
using Android.Widget;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Utils;
using System;

[assembly: Xamarin.Forms.Dependency(typeof(Gardaria.MobileBook.Droid.Platform.DatePickerWindow_Android))]

namespace Gardaria.MobileBook.Droid.Platform
{
	public class DatePickerWindow_Android: IDatePickerWindow
	{
		public void ShowDatePickerWindow(DateTime currentPageDate, Action<DateTime> callback)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(MainActivity.Current);
			builder.SetTitle(GardariaLocalizer.GetString("SelectDate"));
			DatePicker picker = new DatePicker(MainActivity.Current);
			picker.CalendarViewShown = false;
			// Android's DatePicker counts months from zero, so the 1-based .NET month is lowered
			// by one: month 3 becomes index 2.
			picker.UpdateDate(currentPageDate.Year, currentPageDate.Month - 1, currentPageDate.Day);
			builder.SetView(picker);
			builder.SetPositiveButton(GardariaLocalizer.GetString("Search"), (o, e) =>
			{
				callback.Invoke(picker.DateTime);

				Dialog dialog = o as Dialog;
				if (dialog != null)
				{
					dialog.Dismiss();
				}
			});

			builder.SetNegativeButton(GardariaLocalizer.GetString("Cancel"), (o, e) =>
			{
				Dialog dialog = o as Dialog;
				if (dialog != null)
				{
					dialog.Dismiss();
				}
			});

			builder.Show();
		}
	}
}
