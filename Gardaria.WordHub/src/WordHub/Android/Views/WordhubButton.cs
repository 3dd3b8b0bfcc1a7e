/*
 * Builds a list-style button from the WordhubButton layout: an image, a title, a description, an
 * optional action button, an expand arrow, a number badge, icons and a toggle that is created on
 * demand. It is driven either by direct property setters or by an IButton view model. Assigning
 * ViewModel unbinds the old model, subscribes to the new one's PropertyChanged and click events,
 * and runs a full Refresh. Each later property change refreshes only the matching part of the
 * view. Titles and descriptions containing "<img" are rendered as HTML, and GetDrawable serves as
 * the image getter for them.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Gardaria.Games.WordHub.ViewModel;
using Android.Views;
using Android.Graphics.Drawables;
using Gardaria.Games.Shared;
using Gardaria.Games.WordHub.Droid;
using System.ComponentModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using Android.Graphics;
using Gardaria.Core;

namespace Gardaria.WordHub.Android.Views
{
	public class WordhubButton : RelativeLayout, global::Android.Text.Html.IImageGetter
	{
		protected RoundedImageView _image;
		protected Button _actionButton;
		protected ImageView _arrowImage;
		protected TextView _text;
		protected TextView _description;
		protected ViewGroup _view;

		private string _imageUrl;
		static Drawable _defaultDrawable;
		private ActionButtonViewModel.ActionButtonType _buttonStyle;
		private ToggleButton _toggleButton;
		private IButton _viewModel;
		private string _icon;
		private ImageView _iconImage;
		private ImageView _badgeImage;
		private string _badgeIcon;
		private TextView _numberView;
		private int? _number;
		private LinearLayout _buttonTexts;
		private string _numberIcon;
		private string _flagIcon;
		private ImageView _flagImage;
		private string _lang;

		public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChanged;
		public object Object
		{
			get;
			set;
		}
		protected WordhubButton (IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Init ();
		}

		public WordhubButton(Context context) : base(context)
		{
			Init();
		}

		public WordhubButton(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		
		}

		public WordhubButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			// The XML attributes are read before Init, but they are applied only after it, because
			// the setters touch views that exist only once Init has inflated the layout.
			var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.WordhubButton);
			string title = attributes.GetGardariaString(Resource.Styleable.WordhubButton_title);
			string text =  attributes.GetGardariaString(Resource.Styleable.WordhubButton_text);
			var image = attributes.GetDrawable(Resource.Styleable.WordhubButton_image);
			var isExpandable = attributes.GetBoolean(Resource.Styleable.WordhubButton_isExpandable, false);
			var showImageHolder = attributes.GetBoolean(Resource.Styleable.WordhubButton_showImageHolder, false);
			IsToggleButton = attributes.GetBoolean(Resource.Styleable.WordhubButton_isToggleButton, false);

			Init();
		
			Title = title;
			Text = text;
			ShowImageHolder = showImageHolder;
			SetImage(image);
			IsExpandable = isExpandable;
			// Only this constructor sets Order; views built by the other constructors keep 0.
			Order = int.MaxValue;
		}

		/// <summary>
		/// Every constructor calls this. It resets ImageRadius and inflates the layout with this
		/// view as its root, so the children are attached here. The action button, arrow and number
		/// view start hidden until a setter or Refresh shows them.
		/// </summary>
		protected virtual void Init()
		{
			ImageRadius = null;
			_view = Inflate(Context, Resource.Layout.WordhubButton, this) as RelativeLayout;


			_actionButton = _view.FindViewById<Button>(Resource.Id.actionButton);
			_actionButton.SetButtonStyle(ActionButtonViewModel.ActionButtonType.Action);
			// Kept in step with the style just applied, so that Refresh can tell when the view
			// model asks for a different button type.
			_buttonStyle = ActionButtonViewModel.ActionButtonType.Action;

			_actionButton.Visibility = ViewStates.Gone;

			_arrowImage = _view.FindViewById<ImageView> (Resource.Id.button_arrow_right);
			_arrowImage.Visibility = ViewStates.Gone;

			_numberView = _view.FindViewById<TextView> (Resource.Id.number_view);
			_numberView.Visibility = ViewStates.Gone;

			_buttonTexts = _view.FindViewById<LinearLayout>(Resource.Id.button_texts);

			_image = _view.FindViewById<RoundedImageView> (Resource.Id.button_image);
			_text = _view.FindViewById<TextView> (Resource.Id.button_title);
			_description = _view.FindViewById<TextView> (Resource.Id.button_description);
		}

		public void SetTextsGravity(GravityFlags gravity)
		{
			_buttonTexts.SetHorizontalGravity(gravity);
		}

		public IButton ViewModel {
			get { 
				return _viewModel;
			}
			// The equality check stops the same model from being subscribed twice. The old model
			// is unbound before the swap so its events no longer reach this view.
			set {
				if (_viewModel == value)
					return;

				UnbindViewModel (_viewModel);
				_viewModel = value;
				BindViewModel (_viewModel);
				Refresh();
			}
		}

		public void SetDescriptionForeground(Color color)
		{
			_description.SetTextColor(color);
		}

		public void SetForeground(Color color)
		{
			_text.SetTextColor(color);
		}

		/// <summary>
		/// A PropertyChanged subscription is made for any model that implements
		/// INotifyPropertyChanged. The click handlers and the toggle handler are attached only for
		/// a non-null model, and the toggle handler only if the toggle already exists. A toggle
		/// created later subscribes itself in SetToggleButton. UnbindViewModel mirrors these steps
		/// exactly.
		/// </summary>
		private void BindViewModel(IButton gameButton)
		{
			if (gameButton != null && gameButton is INotifyPropertyChanged)
			{
				(gameButton as INotifyPropertyChanged).PropertyChanged += ViewModel_PropertyChanged;
			}

			if (gameButton == null)
			{
				return;
			}

			if (_toggleButton != null)
			{
				_toggleButton.CheckedChange += ToggleButton_CheckedChange;
			}

			Click += WordhubButton_Click;
			_actionButton.Click += ActionButtonOnClick;
		}

		private void ActionButtonOnClick(object sender, EventArgs eventArgs)
		{
			ViewModel?.OnActionClick();
		}

		private void WordhubButton_Click(object sender, EventArgs e)
		{
			ViewModel?.OnClick();
		}

		private void UnbindViewModel(IButton gameButton)
		{
			if (gameButton != null && gameButton is INotifyPropertyChanged)
			{
				(gameButton as INotifyPropertyChanged).PropertyChanged -= ViewModel_PropertyChanged;
			}

			if (gameButton == null)
			{
				return;
			}

			if (_toggleButton != null)
			{
				_toggleButton.CheckedChange -= ToggleButton_CheckedChange;
			}

			Click -= WordhubButton_Click;
			_actionButton.Click -= ActionButtonOnClick;
		}

		void ViewModel_PropertyChanged (object sender, PropertyChangedEventArgs e)
		{
			Refresh(e.PropertyName);
		}

		public void UpdateView()
		{
			Refresh();
		}

		/// <summary>
		/// A null property name refreshes every part. A name refreshes only the matching block, but
		/// the background and Tag are reapplied on every call. For example, a "Title" change sets
		/// Title and then re-evaluates the background colour and the RandomGame tag.
		/// </summary>
		void Refresh (string propertyName = null)
		{
			if(_viewModel == null)
			{
				return;
			}

			var menuButton = _viewModel as MenuButtonViewModel;
			if (propertyName == null || propertyName == "AvatarUrl" || propertyName == "Image")
			{
                // For a menu button with HideAvatar, the image is hidden. Otherwise the avatar URL
                // is loaded, with the model's Image, or else the shared default avatar, as the
                // fallback. So the image stays visible even without a URL.
                if (menuButton?.HideAvatar == true)
                {
                    _image.Visibility = ViewStates.Gone;
                }
                else
                {
                    SetImage(_viewModel.AvatarUrl, _viewModel.Image ?? GetDefaultDrawable());
                }
			}

			if (propertyName == null || propertyName == "Description") 
			{
				Text = _viewModel.Description;
			}
			if (propertyName == null || propertyName == "Title")
			{
				Title = _viewModel.Title;
			}
			if (propertyName == null || propertyName == "IsExpandable")
			{
				IsExpandable = _viewModel.IsExpandable;
			}
			if (propertyName == null || propertyName == "BadgeIcon")
			{
				// An empty badge name becomes null, so the BadgeIcon setter hides the badge
				// instead of looking up an empty resource.
				BadgeIcon = !string.IsNullOrEmpty(_viewModel.BadgeIcon)
					? _viewModel.BadgeIcon
					: null;
			}
			if (propertyName == null || propertyName == "ShowIcon" || propertyName == "Icon")
			{
				// The icon is shown beside the text only when ShowIcon is set and the menu button
				// is not drawing its icon inside the number badge. With ShowIconInNumber true,
				// Icon becomes null and the icon goes to NumberIcon below.
				Icon = _viewModel.ShowIcon && (menuButton == null || !menuButton.ShowIconInNumber)
					? _viewModel.Icon
					: null;
			}
			if (propertyName == null || propertyName == "Flag")
			{
				Flag = menuButton?.Flag;
			}
			if (propertyName == null || propertyName == "Number")
			{
				if (menuButton != null && menuButton.ShowIconInNumber)
				{
					// The icon becomes the badge background. With no icon but a number, "" keeps
					// the badge's space without drawing it. With neither, null hides the badge
					// entirely. The number itself is not shown in this mode.
					NumberIcon = _viewModel.Icon ?? (_viewModel.Number.HasValue ? "" : null);
				}
				else
				{
					Number = _viewModel.Number;
				}
			}
			if (propertyName == null || propertyName == "ActionButton.Title")
			{
				if (_viewModel.ActionButton != null)
				{
					ActionText = _viewModel.ActionButton.Title;
				}
			}
			if (propertyName == null || propertyName == "ActionButton.IsVisible")
			{
				if (_viewModel.ActionButton != null)
				{
					IsButtonVisible = _viewModel.ActionButton.IsVisible;
				}
			}
			if (propertyName == null || propertyName == "ActionButton.IsEnabled")
			{
				if (_viewModel.ActionButton != null)
				{
					_actionButton.Enabled = _viewModel.ActionButton.IsEnabled;
				}
			}
			if (propertyName == null || propertyName == "ActionButton.ButtonType")
			{
				if (_viewModel.ActionButton != null)
				{
					// The button is restyled when the button type or the preferred game language
					// differs from the last styling. Since _lang starts null, the first refresh
					// with a set language restyles even an Action button.
					if (_buttonStyle != _viewModel.ActionButton.ButtonType || _lang != AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang)
					{
						_buttonStyle = _viewModel.ActionButton.ButtonType;
						_lang = AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang;
						_actionButton.SetButtonStyle(_viewModel.ActionButton);
					}
				}
			}
			if (propertyName == null || propertyName == "IsCheckable" ||  propertyName == "IsChecked")
			{
				if (menuButton != null)
				{
					// The toggle exists only for MenuButtonViewModel. Other models leave any
					// existing toggle untouched.
					SetToggleButton(menuButton.IsCheckable, menuButton.IsChecked);
				}
			}
			// The default Color means no colour was chosen, so the background is removed rather
			// than painted.
			if (menuButton != null && menuButton.Background != default(Color))
            {
				SetBackgroundColor(menuButton.Background);
            }
			else
            {
                this.SetBackground(null);
            }

            // Marks only challenge models whose RandomGame is true. Every other view gets a null
            // Tag.
            Tag = (_viewModel as ChallengesViewModel)?.RandomGame == true ? "RandomGame" : null;
		}

		public bool ShowImageHolder { get; set; }

		/// <summary>
		/// Converts dp to pixels using the screen density and truncates the result. For example, 3
		/// dp at density 2.0 gives 6 px, and at density 1.5 gives 4 px (4.5 truncated).
		/// </summary>
		int ConvertDpToPixels(float pointValue)
		{
			return (int)(pointValue * Context.Resources.DisplayMetrics.Density);
		}

		/// <summary>
		/// The toggle is built lazily, pinned to the right edge, centred vertically and inset by 3
		/// dp. When the model is no longer checkable, the toggle is detached from its parent, its
		/// listener is cleared and it is disposed. Nulling it makes the next checkable state build
		/// a fresh one.
		/// </summary>
		void SetToggleButton(bool isCheckable, bool isChecked)
		{
			if (isCheckable)
			{
				if (_toggleButton == null)
				{
					_toggleButton = new ToggleButton(Context);
					_toggleButton.CheckedChange += ToggleButton_CheckedChange;

					var layoutParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
					layoutParams.RightMargin = ConvertDpToPixels(3);
					layoutParams.AddRule(LayoutRules.AlignParentRight);
					layoutParams.AddRule(LayoutRules.CenterVertical);
					_view.AddView(_toggleButton, layoutParams);
				}

				// If this changes the state, CheckedChange fires and writes the same value back to
				// menuButton.IsChecked.
				_toggleButton.Checked = isChecked;
			}
			else
			{
				if (_toggleButton != null)
				{
					(_toggleButton.Parent as ViewGroup)?.RemoveView(_toggleButton);
					_toggleButton.SetOnCheckedChangeListener(null);
					_toggleButton.Dispose();
					_toggleButton = null;
				}
			}
		}

		void ToggleButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			var menuButton = _viewModel as MenuButtonViewModel;
			if (menuButton != null)
			{
				menuButton.IsChecked = e.IsChecked;
			}
		}

	    /// <summary>
	    /// The image is hidden only when the URL is null or whitespace and there is no fallback
	    /// drawable. Otherwise it loads the URL with the fallback and shows the image. ImageRadius,
	    /// when set, is applied afterwards in both cases.
	    /// </summary>
	    public void SetImage(string url, Drawable defaultImage)
		{
			if((url == null || url.Trim().Length == 0) && defaultImage == null)
			{
				_image.Visibility = ViewStates.Gone;
			}
			else
			{
				Utilities.SetImageBitmap(_image, url, defaultImage);
				_image.Visibility = ViewStates.Visible;
			}

		    if (ImageRadius != null)
		    {
		        _image.Radius = ImageRadius.Value;
		    }
		}

		/// <summary>
		/// A null drawable still leaves the image visible when ShowImageHolder is set, so its
		/// placeholder space is kept.
		/// </summary>
		public void SetImage(Drawable drw)
		{
			_image.SetImageDrawable(drw);
			if(drw != null || ShowImageHolder)
			{
                _image.Visibility = ViewStates.Visible;
			}
			else
            {
                _image.Visibility = ViewStates.Gone;
            }

          

		    if (ImageRadius != null)
		    {
		        _image.Radius = ImageRadius.Value;
		    }

        }

	    /// <summary>
	    /// A value containing "&lt;img" is parsed as HTML, with this view resolving the images
	    /// through GetDrawable. Anything else is set as plain text. Each branch clears the other
	    /// form first. The getter returns the text currently shown.
	    /// </summary>
	    public string Title {
			get {
				return _text.Text;
			}
			set {
				if (!string.IsNullOrWhiteSpace(value) && value.Contains("<img"))
                {

				    _text.Text = null;
                    _text.TextFormatted = global::Android.Text.Html.FromHtml(value, this, null);
                }
                else
				{
                    _text.TextFormatted = null;
                    _text.Text = value;
                }
			}
		}

		public string Text {
			get {
				return _description.Text;
			}
			// A null or whitespace value only hides the description; the previous text stays in
			// the view.
			set {
				if (!string.IsNullOrWhiteSpace(value))
				{
				    if (value.Contains("<img"))
				    {
				        _description.Text = null;
				        _description.TextFormatted = global::Android.Text.Html.FromHtml(value, this, null);
				    }
                    else
				    {
                        _description.TextFormatted = null;
                        _description.Text = value;
				    }

					_description.Visibility = ViewStates.Visible;
				}
				else
                {
                    _description.Visibility = ViewStates.Gone;
                }
			}
		}

		public string ActionText {
			get {
				if (_actionButton == null)
				{
					return "";
				}

				return _actionButton.Text;
			}
			// A value equal to the current text returns early, so visibility is left unchanged. A
			// blank value hides the button but keeps its old text.
			set {
				if (_actionButton == null || _actionButton.Text == value)
				{
					return;
				}

				if (!string.IsNullOrWhiteSpace(value))
				{
					_actionButton.Text = value;
					IsButtonVisible = true;
				}
				else
                {
                    IsButtonVisible = false;
                }
			}
		}

		public bool IsButtonVisible {
			get {
				return _actionButton != null && _actionButton.Visibility == ViewStates.Visible;
			}
			set {
			    if (_actionButton != null)
			    {
					_actionButton.Visibility = value
						? ViewStates.Visible
						: ViewStates.Gone;
			    }
			}
		}

		public bool IsToggleButton 
		{
			get;
			set;
		}

		public virtual int Order
		{
			get;
			private set;
		}

		public bool IsExpandable
		{
			get
			{
				return _arrowImage != null && _arrowImage.Visibility == ViewStates.Visible;
			}
			set
			{
			    if (_arrowImage != null)
			    {
					_arrowImage.Visibility = value
						? ViewStates.Visible
						: ViewStates.Gone;
			    }
			}
		}

		public string Icon
		{
			get
			{
				return _icon;
			}

			// Only Refresh sets this. The equality check skips reloading the same resource. The
			// icon view is looked up on first use. A null icon makes it Gone, whereas the badge
			// and flag below turn Invisible and keep their space.
			private set
			{
				if (_icon == value)
				{
					return;
				}

				_icon = value;
				if (_icon == null)
				{
					if (_iconImage != null)
					{
						_iconImage.Visibility = ViewStates.Gone;
					}
				}
				else
				{
					if (_iconImage == null)
					{
						_iconImage = _view.FindViewById<ImageView>(Resource.Id.icon);
					}
					_iconImage.SetImageDrawable(GardariaResources.Current.GetImageSource(_icon));
					_iconImage.Visibility = ViewStates.Visible;
				}
			}
		}

		public string BadgeIcon
		{
			get
			{
				return _badgeIcon;
			}

			private set
			{
				if (_badgeIcon == value)
				{
					return;
				}

				_badgeIcon = value;
				if (_badgeIcon == null)
				{
					if (_badgeImage != null)
					{
						_badgeImage.Visibility = ViewStates.Invisible;
					}
				}
				else
				{
					if (_badgeImage == null)
					{
						_badgeImage = _view.FindViewById<ImageView>(Resource.Id.badge_image);
					}
					_badgeImage.SetImageDrawable(GardariaResources.Current.GetImageSource(_badgeIcon));
					_badgeImage.Visibility = ViewStates.Visible;
				}
			}
		}

		public string Flag
		{
			get
			{
				return _flagIcon;
			}

			private set
			{
				if (_flagIcon == value)
				{
					return;
				}

				_flagIcon = value;
				if (_flagIcon == null)
				{
					if (_flagImage != null)
					{
						_flagImage.Visibility = ViewStates.Invisible;
					}
				}
				else
				{
					if (_flagImage == null)
					{
						_flagImage = _view.FindViewById<ImageView>(Resource.Id.language_image);
					}
					_flagImage.SetImageDrawable(GardariaResources.Current.GetImageSource(_flagIcon));
					_flagImage.Visibility = ViewStates.Visible;
				}
			}
		}

		public bool ActionEnabled
		{
			get
			{
				return _actionButton != null && _actionButton.Enabled;
			}
			set
			{
				if (_actionButton != null)
				{
					_actionButton.Enabled = value;
				}
			}
		}

		public bool ToggleButtonChecked
		{
			get
			{
				return _toggleButton != null && _toggleButton.Checked;
			}
			set
			{
				if (_toggleButton != null)
				{
					_toggleButton.Checked = value;
				}
			}
		}

		public int? Number
		{
			get { return _number; }
			// Any background left by NumberIcon is cleared first. Null hides the badge (Gone), and
			// 0 keeps its space but hides it (Invisible). Any other value is shown as text; for
			// example, 5 shows "5".
			set
			{
				_number = value;
				_numberView.SetBackground(null);
				if(!_number.HasValue)
				{
					_numberView.Visibility = ViewStates.Gone;
				}
				else if(_number == 0)
				{
					_numberView.Visibility = ViewStates.Invisible;
				}
				else
				{
					_numberView.Text = _number.ToString();
					_numberView.Visibility = ViewStates.Visible;
				}
			}
		}

		public string NumberIcon
		{
			get { return _numberIcon; }
			// This mirrors Number, except that the badge text is always cleared and the icon is
			// drawn as the background. Null makes the badge Gone, and "" makes it Invisible.
			set
			{
				_numberIcon = value;
				_numberView.Text = "";
				if (_numberIcon == null)
				{
					_numberView.Visibility = ViewStates.Gone;
				}
				else if (_numberIcon == "")
				{
					_numberView.Visibility = ViewStates.Invisible;
				}
				else
				{
					_numberView.Visibility = ViewStates.Visible;
					_numberView.SetBackground(GardariaResources.Current.GetImageSource(_numberIcon));
				}
			}
		}

	    public int? ImageRadius { get; set; }

		/// <summary>
		/// One default avatar drawable is shared by all buttons. It is loaded on first use and
		/// loaded again if its Java handle has become zero, as happens after disposal.
		/// </summary>
		static Drawable GetDefaultDrawable()
		{
			if (_defaultDrawable == null)
			{
				_defaultDrawable = GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultAvatar);
			}
			else if (_defaultDrawable.Handle == IntPtr.Zero)
			{
				_defaultDrawable = GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultAvatar);
			}
			return _defaultDrawable;
		}

		/// <summary>
		/// Called by Html.FromHtml for each image in the title or description, with the source used
		/// as a resource name. If the title has not been measured yet, it is measured
		/// unconstrained. Each side is then capped at the title's height: at a height of 40, a
		/// 64×48 image gets bounds of 40×40.
		/// </summary>
		public Drawable GetDrawable(String source)
		{
			var drawable = GardariaResources.Current.GetImageSource(source);
			if (_text.MeasuredHeight == 0) _text.Measure(0, 0);
			drawable?.SetBounds(0, 0, Math.Min(_text.MeasuredHeight, drawable.IntrinsicWidth), Math.Min(_text.MeasuredHeight, drawable.IntrinsicHeight));

			return drawable;
		}
		/// <summary>
		/// The model is unbound first, so its PropertyChanged no longer calls Refresh on views
		/// about to be disposed. The child views this class holds are then disposed and nulled
		/// before the base dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			UnbindViewModel(_viewModel);
			_viewModel = null;
			Disposed = true;
			_flagImage?.Dispose();
			_flagImage = null;
			_iconImage?.Dispose();
			_iconImage = null;
			_toggleButton?.Dispose();
			_toggleButton = null;
			_actionButton?.Dispose();
			_actionButton = null;
			base.Dispose(disposing);
		}

		public bool Disposed { get; private set; }
	}
}
