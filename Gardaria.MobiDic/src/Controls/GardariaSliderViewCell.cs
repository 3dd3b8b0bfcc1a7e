/*
 * Cell that exposes a caption, a float value and its lower and upper bounds as bindable properties
 * that XAML can bind to. SliderValueChanged writes a new value through the Value setter, so
 * bindings see the change.
 */
using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public class GardariaSliderViewCell : ViewCell
    {
        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create("Caption", typeof(string), typeof(GardariaSliderViewCell), "");

        public string Caption
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        /// <summary>
        /// Value defaults to 0 and is stored as given; nothing in this class clamps it to MinValue
        /// or MaxValue.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create("Value", typeof(float), typeof(GardariaSliderViewCell), 0.0f);

        public float Value
        {
            get { return (float)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public void SliderValueChanged(float value)
        {
            Value = value;
        }

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create("MinValue", typeof(float), typeof(GardariaSliderViewCell), 0.0f);

        public float MinValue
        {
            get { return (float)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        /// <summary>
        /// If neither bound is set, the range is 0 to 100.
        /// </summary>
        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create("MaxValue", typeof(float), typeof(GardariaSliderViewCell), 100.0f);

        public float MaxValue
        {
            get { return (float)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }
    }
}
