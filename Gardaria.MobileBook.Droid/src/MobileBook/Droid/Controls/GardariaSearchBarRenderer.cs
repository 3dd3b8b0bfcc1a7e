/*
 * Restyles the native Android search view behind the shared search bar with fixed grey colours and
 * a single-line input, and lets shared code ask for keyboard focus. OnElementChanged styles the
 * control, then Bind moves the focus hook from the old element to the new one. When the hook
 * fires, OnFocusRequested finds the inner text field, focuses it and forces the soft keyboard
 * open.
 */
using System;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Views.InputMethods;
using Android.Graphics.Drawables;
using Android.Graphics;
using Gardaria.MobileBook.Controls;

[assembly: ExportRenderer(typeof(Gardaria.MobileBook.Controls.GardariaSearchBar), typeof(Gardaria.MobileBook.Droid.Controls.GardariaSearchBarRenderer))]

namespace Gardaria.MobileBook.Droid.Controls
{
	public class GardariaSearchBarRenderer : SearchBarRenderer
	{
		protected override void OnElementChanged (ElementChangedEventArgs<SearchBar> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
				Control.SetBackgroundColor(Android.Graphics.Color.Rgb(232, 232, 232));
				// The inner EditText is found at run time by the framework id name
				// android:id/search_src_text.
				var textViewId = Control.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
				var textView = Control.FindViewById(textViewId) as EditText;
				if (textView == null)
					return;
				textView.SetTextColor(Android.Graphics.Color.Rgb(110, 110, 110));
				textView.SetHintTextColor(Android.Graphics.Color.Rgb(128, 128, 128));
				textView.SetCursorVisible(true);
				textView.SetSingleLine(true);
			}

			Bind(e);
		}

		void Bind(ElementChangedEventArgs<SearchBar> e)
		{
			if(e.OldElement != null)
			{
				var searchBar = e.OldElement as GardariaSearchBar;
				if (searchBar != null)
				{
					searchBar.FocusRequested -= OnFocusRequested;
				}
			}
			if (Element != null)
			{
				var searchBar = Element as GardariaSearchBar;
				if (searchBar != null)
				{
					// FocusRequested is assigned rather than added to, so this renderer's handler
					// replaces any handler already stored on the element.
					searchBar.FocusRequested = OnFocusRequested;
				}
			}
		}

		void OnFocusRequested (object sender, EventArgs args)
		{
			if (Control == null)
				return;
			
			var textViewId = Control.Context.Resources.GetIdentifier("android:id/search_src_text", null, null);
			var textView = Control.FindViewById(textViewId) as EditText;
			if (textView == null)
				return;
			textView.RequestFocus();

			((InputMethodManager)Android.App.Application.Context.ApplicationContext.
				GetSystemService(Context.InputMethodService))
				.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
		}
	}
}
