/*
 * Drives a bottom toolbar with previous, next and quiz actions plus an article number label, all
 * through bindable properties. Each availability property's change callback routes to
 * SetIsEnabled, which finds child views by a name prefix and restyles them per platform. Tap
 * handlers forward to the public handler fields only while the matching availability property is
 * true. The constructor must run InitializeComponent before SetIsEnabled, because the name lookups
 * need the views the markup creates, and it also sets the static styling values that SetIsEnabled
 * reads.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardaria.MobileBook.Controls
{
	public partial class BottomToolbar : UserControl
	{
		/// <summary>
		/// The change callback writes the article number label; the default of 0 does not trigger
		/// it, so the label keeps its markup text until the number first changes.
		/// </summary>
		public static readonly BindableProperty CurrentArticleNumberProperty = BindableProperty.Create("CurrentArticleNumber", typeof(int), typeof(BottomToolbar), 0, BindingMode.TwoWay, null, CurrentArticleNumberChanged);
		public static readonly BindableProperty IsNextArticleAvailableProperty = BindableProperty.Create("IsNextArticleAvailable", typeof(bool), typeof(BottomToolbar), false, BindingMode.TwoWay, null, OnIsNextArticleAvailableChanged);
		public static readonly BindableProperty IsPrevArticleAvailableProperty = BindableProperty.Create("IsPrevArticleAvailable", typeof(bool), typeof(BottomToolbar), false, BindingMode.TwoWay, null, OnIsPrevArticleAvailableChanged);
		public static readonly BindableProperty IsQuizAvailableProperty = BindableProperty.Create("IsQuizAvailable", typeof(bool), typeof(BottomToolbar), false, BindingMode.TwoWay, null, OnIsQuizAvailableChanged);

		/// <summary>
		/// Plain delegate fields rather than events, so any holder can assign or invoke them; the
		/// tap handlers raise them with the toolbar as sender.
		/// </summary>
		public EventHandler PrevArticleTapped;
		public EventHandler NextArticleTapped;
		public EventHandler QuizTapped;

		/// <summary>
		/// Static, so they are shared by all toolbar instances; every constructor rewrites them
		/// with the same platform-based values.
		/// </summary>
		private static String DisabledSuffix { get; set; }
		private static Color EnabledTextColor { get; set; }
		private static Color DisabledTextColor { get; set; }

		public BottomToolbar()
		{
			this.InitializeComponent();
			HasShadow = false;
			// On iOS a disabled icon is loaded from a file with this suffix; Android dims the icon
			// with opacity instead, so the suffix stays empty there.
			BottomToolbar.DisabledSuffix = Device.OS == TargetPlatform.iOS ? "_disabled" : "";
			BottomToolbar.EnabledTextColor = Device.OS == TargetPlatform.iOS ? Color.FromHex("#007AFF") : Color.FromHex("#646464");
			BottomToolbar.DisabledTextColor = Device.OS == TargetPlatform.iOS ? Color.FromHex("#B7B7B7") : Color.FromHex("#B7B7B7");
			// All three actions start disabled to match the false defaults of the availability
			// properties, whose callbacks only run once a value changes.
			SetIsEnabled(this, "Next", false);
			SetIsEnabled(this, "Prev", false);
			SetIsEnabled(this, "Quiz", false);
		}

		/// <summary>
		/// The action is a name prefix: "Next" resolves NextActionContainer, NextActionImage and
		/// NextLabel, and on iOS loads next.png or next_disabled.png. Only iOS disables the
		/// container, so on other platforms taps still arrive and the tap handlers check the
		/// property instead.
		/// </summary>
		private static void SetIsEnabled(BottomToolbar origin, string action, bool isEnabled)
		{
			if (Device.OS == TargetPlatform.iOS)
			{
				origin.FindByViewPrivate<StackLayout>(action + "ActionContainer").IsEnabled = isEnabled;
			}
			var image = origin.FindByViewPrivate<Image>(action + "ActionImage");
			if (Device.OS == TargetPlatform.iOS)
			{
				image.Source = ImageSource.FromFile(action.ToLower() + (isEnabled ? "" : BottomToolbar.DisabledSuffix) + ".png");
			}
			else if (Device.OS == TargetPlatform.Android)
			{
				// A disabled Android icon is drawn at 30% opacity; on other platforms the image is
				// left as is, while the label color below changes everywhere.
				image.Opacity = (isEnabled ? 1 : 0.3);
			}
			origin.FindByViewPrivate<Label>(action + "Label").TextColor = (isEnabled ? BottomToolbar.EnabledTextColor : BottomToolbar.DisabledTextColor);
		}
		private static void CurrentArticleNumberChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BottomToolbar c = (BottomToolbar)bindable;
			int articleNumber = (int)newValue;
			c.FindByViewPrivate<Label>("ArticleNumberLabel").Text = GetArticleNumberString(articleNumber);
		}

		/// <summary>
		/// For example 3 gives "3", while 0 or any negative number gives three spaces, so the label
		/// shows blank rather than a number.
		/// </summary>
		private static string GetArticleNumberString(int articleNumber)
		{
			if (articleNumber >= 1)
			{
				return articleNumber.ToString();
			}
			else
			{
				return "   ";
			}
		}
		public int CurrentArticleNumber
		{
			get { return (int)GetValue(CurrentArticleNumberProperty); }
			set { SetValue(CurrentArticleNumberProperty, value); }
		}


		#region Next/Prev/Quiz Available
		/// <summary>
		/// Each availability callback passes its prefix and the new value to SetIsEnabled.
		/// </summary>
		private static void OnIsNextArticleAvailableChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BottomToolbar.SetIsEnabled((BottomToolbar)bindable, "Next", (bool)newValue);
		}

		public bool IsNextArticleAvailable
		{
			get { return (bool)GetValue(IsNextArticleAvailableProperty); }
			set { SetValue(IsNextArticleAvailableProperty, value); }
		}

		private static void OnIsPrevArticleAvailableChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BottomToolbar.SetIsEnabled((BottomToolbar)bindable, "Prev", (bool)newValue);
		}

		public bool IsPrevArticleAvailable
		{
			get { return (bool)GetValue(IsPrevArticleAvailableProperty); }
			set { SetValue(IsPrevArticleAvailableProperty, value); }
		}

		private static void OnIsQuizAvailableChanged(BindableObject bindable, object oldValue, object newValue)
		{
			BottomToolbar.SetIsEnabled((BottomToolbar)bindable, "Quiz", (bool)newValue);
		}

		public bool IsQuizAvailable
		{
			get { return (bool)GetValue(IsQuizAvailableProperty); }
			set { SetValue(IsQuizAvailableProperty, value); }
		}

		#endregion
		/// <summary>
		/// A tap while the quiz is unavailable is dropped, which covers platforms where the
		/// container stays enabled; the null check allows no handler to be assigned.
		/// </summary>
		void Quiz_OnTapped(object sender, EventArgs e)
		{
			if (!IsQuizAvailable) return;
			if (QuizTapped != null)
			{
				QuizTapped(this, e);
			}
		}

		/// <summary>
		/// Same gate as the quiz tap, keyed on IsNextArticleAvailable.
		/// </summary>
		void Next_OnTapped(object sender, EventArgs e)
		{
			if (!IsNextArticleAvailable) return;
			if (NextArticleTapped != null)
			{
				NextArticleTapped(this, e);
			}
		}

		/// <summary>
		/// Same gate as the quiz tap, keyed on IsPrevArticleAvailable.
		/// </summary>
		void Prev_OnTapped(object sender, EventArgs e)
		{
			if (!IsPrevArticleAvailable) return;
			if (PrevArticleTapped != null)
			{
				PrevArticleTapped(this, e);
			}
		}
	}
}
