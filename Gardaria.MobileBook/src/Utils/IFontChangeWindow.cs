/*
 * Contract to show a font change window with two integer callbacks, one for close and one for
 * test.
 */
using System;

namespace Gardaria.MobileBook.Utils
{
	public interface IFontChangeWindow
	{
		void ShowFontChangeWindow(Action<int> closeCallback, Action<int> testCallback);
	}
}
