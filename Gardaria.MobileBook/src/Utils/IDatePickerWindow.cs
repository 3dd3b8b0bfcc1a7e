/*
 * Contract to show a date picker window given the current page date and a callback receiving a
 * DateTime.
 */
using System;

namespace Gardaria.MobileBook.Utils
{
	public interface IDatePickerWindow
	{
		void ShowDatePickerWindow(DateTime currentPageDate, Action<DateTime> callback);
	}
}
