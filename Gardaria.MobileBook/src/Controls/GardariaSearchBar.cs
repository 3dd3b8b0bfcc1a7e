/*
 * Search bar whose RequestFocus only raises FocusRequested, and does nothing when no handler is
 * assigned.
 */
using System;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Controls
{
	public class GardariaSearchBar : SearchBar
	{
		public EventHandler FocusRequested;
		public void RequestFocus()
		{
			if (FocusRequested != null)
				FocusRequested(this, EventArgs.Empty);
		}
	}
}
