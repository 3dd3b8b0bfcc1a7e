/*
 * Tappable button control whose text and enabled look come from two bindable properties. The
 * change callbacks update the inner label and the container background, and the tap handler
 * forwards to ButtonTapped only while the button is enabled.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardaria.MobileBook.Controls
{
	public partial class GardariaButton : UserControl
	{
		private static readonly Color EnabledBackgroundColor = Color.FromHex("#1E88E5");
		private static readonly Color DisabledBackgroundColor = Color.FromHex("#A0A0A0");
		public static readonly BindableProperty ButtonTextProperty =
			BindableProperty.Create("ButtonText", typeof(string), typeof(GardariaButton), "", BindingMode.TwoWay, null, OnButtonTextChanged);

		public static readonly BindableProperty IsButtonEnabledProperty =
			BindableProperty.Create("IsButtonEnabled", typeof(bool), typeof(GardariaButton), true, BindingMode.TwoWay, null, OnIsButtonEnabledChanged);

		public EventHandler ButtonTapped;
	
		public GardariaButton ()
		{
			InitializeComponent();
			HasShadow = false;
			// True equals the default, so no change callback runs; that is why the background is
			// set directly on the next line.
			IsButtonEnabled = true;
			OuterContainer.BackgroundColor = EnabledBackgroundColor;
			// An empty string equals the default, so this also fires no callback and leaves the
			// label text from the markup.
			ButtonText = "";
		}

		private static void OnButtonTextChanged (BindableObject bindable, object oldValue, object newValue)
		{
			GardariaButton origin = (GardariaButton)bindable;
			string buttonText = (string)newValue;
			origin.FindByViewPrivate<Label>("ButtonTextLabel").Text = buttonText;
		}

		public string ButtonText
		{
			get { return (string)GetValue (ButtonTextProperty); }
			set { SetValue (ButtonTextProperty, value); }
		}

		private static void OnIsButtonEnabledChanged(BindableObject bindable, object oldValue, object newValue)
		{
			GardariaButton origin = (GardariaButton)bindable;
			bool isButtonEnabled = (bool)newValue;
			// The container turns gray while disabled; it stays tappable, and only the tap
			// handler's check blocks the action.
			origin.FindByViewPrivate<StackLayout>("OuterContainer").BackgroundColor = (isButtonEnabled ? EnabledBackgroundColor : DisabledBackgroundColor);
		}

		public bool IsButtonEnabled
		{
			get { return (bool)GetValue(IsButtonEnabledProperty); }
			set { SetValue(IsButtonEnabledProperty, value); }
		}

		/// <summary>
		/// The tap is ignored while disabled, and the null check allows no handler to be assigned.
		/// </summary>
		void Button_OnClicked(object sender, EventArgs e)
		{
			if (!IsButtonEnabled) return;
			if (ButtonTapped != null)
			{
				ButtonTapped(this, e);
			}
		}
	}
}
