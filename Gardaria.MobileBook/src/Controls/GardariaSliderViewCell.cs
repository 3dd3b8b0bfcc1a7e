/*
 * Table cell holding a caption and a float value with minimum and maximum bounds, each a two-way
 * bindable property, so bound sources receive changes made in the cell. SliderValueChanged only
 * stores the new value, and nothing here keeps it between MinValue and MaxValue.
 */
using Xamarin.Forms;
namespace Gardaria.MobileBook.Controls
{
	public class GardariaSliderViewCell : ViewCell
	{
		public static readonly BindableProperty CaptionProperty = BindableProperty.Create("Caption", typeof(string), typeof(GardariaSliderViewCell), "", BindingMode.TwoWay);
		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}

		/// <summary>
		/// With the defaults the range runs from 0 to 100 and Value starts at 0.
		/// </summary>
		public static readonly BindableProperty ValueProperty = BindableProperty.Create(
			"Value", typeof(float), typeof(GardariaSliderViewCell), 0.0f, BindingMode.TwoWay);

		public float Value
		{
			get { return (float)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public void SliderValueChanged(float value)
		{
			Value = value;
		}

		public static readonly BindableProperty MinValueProperty = BindableProperty.Create(
			"MinValue", typeof(float), typeof(GardariaSliderViewCell), 0.0f, BindingMode.TwoWay);

		public float MinValue
		{
			get { return (float)GetValue(MinValueProperty); }
			set { SetValue(MinValueProperty, value); }
		}

		public static readonly BindableProperty MaxValueProperty = BindableProperty.Create(
			"MaxValue", typeof(float), typeof(GardariaSliderViewCell), 100.0f, BindingMode.TwoWay);

		public float MaxValue
		{
			get { return (float)GetValue(MaxValueProperty); }
			set { SetValue(MaxValueProperty, value); }
		}
	}
}
