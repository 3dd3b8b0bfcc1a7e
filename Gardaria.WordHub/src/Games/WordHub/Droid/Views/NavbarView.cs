/*
 * Drives the navigation bar at the top of an activity: title, image, settings, done and back
 * buttons, the coins display, and whether the system status bar shows. The constructor caches the
 * bar's sub-views and creates a binding for this object. OnStart resolves NavbarViewModel from the
 * TinyIoC container, hooks the click handlers and binds each property to the view model, and
 * OnStop undoes both. Clicks are forwarded to the view model, while the property setters apply
 * incoming values to the views. Dispose releases the cached view wrappers and the binding.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.CommonShared;
using Gardaria.Games.WordHub.ViewModel;
using TinyIoC;
using Binder = Gardaria.CommonShared.Binder;

namespace Gardaria.Games.WordHub.Droid.Views
{
    public class NavbarView : IDisposable
    {
        private readonly Window _window;
        /// <summary>
        /// Mirrors the window's fullscreen state. It starts true when the Fullscreen flag, which
        /// hides the status bar, is absent at construction.
        /// </summary>
        private bool _statusbarVisible;
        private Drawable _navbarImageDrawable;
        private ImageView _navbarImage;
        private View _menuLayoutTitle;
        private TextView _navbarTitle;
        private Color _foreground;
        private Button _doneButton;
        private Button _settingsButton;
        private Button _backButton;
        private TextView _coinsText;
        private ImageView _coinsIcon;
        private View _coinsLayout;
        private IBinding<NavbarView> _navBarBinding;
        /// <summary>
        /// Null until OnStart, which is why the click handlers use null-conditional calls.
        /// </summary>
        private NavbarViewModel _navBarViewModel;

        public NavbarView(Activity activity)
        {
            _window = activity.Window;
            _statusbarVisible = (_window.Attributes.Flags & WindowManagerFlags.Fullscreen) != WindowManagerFlags.Fullscreen;
            
            _menuLayoutTitle = activity.FindViewById<View>(Resource.Id.menuLayoutTitle);
            _navbarImage = _menuLayoutTitle.FindViewById<ImageView>(Resource.Id.imageViewTitle);
            _navbarTitle = _menuLayoutTitle.FindViewById<TextView>(Resource.Id.textViewTitle);
            _doneButton = _menuLayoutTitle.FindViewById<Button>(Resource.Id.btnDone);
            _doneButton.SetButtonStyle(ViewModel.ActionButtonViewModel.ActionButtonType.Dark);
            _backButton = _menuLayoutTitle.FindViewById<Button>(Resource.Id.btnBack);
            _settingsButton = _menuLayoutTitle.FindViewById<Button>(Resource.Id.btnSettings);
            _coinsText = _menuLayoutTitle.FindViewById<TextView>(Resource.Id.textCoins);
            _coinsIcon = _menuLayoutTitle.FindViewById<ImageView>(Resource.Id.imageViewCoins);
            _coinsLayout = _menuLayoutTitle.FindViewById<View>(Resource.Id.layoutCoins);
            // The binding is created here but receives its property pairs only in OnStart.
            _navBarBinding = Binder.CreateBinding(this);
        }
        
        /// <summary>
        /// Acts only on a change. Showing the status bar clears Fullscreen and adds
        /// ForceNotFullscreen; hiding it adds Fullscreen and clears ForceNotFullscreen. Each flag
        /// is touched only if it is not already in the wanted state.
        /// </summary>
        public bool StatusbarVisible
        {
            get { return _statusbarVisible; }
            set
            {
                if (_statusbarVisible != value)
                {
                    _statusbarVisible = value;
                    var flags = _window.Attributes.Flags;
                    if (_statusbarVisible)
                    {
                        if ((flags & WindowManagerFlags.Fullscreen) == WindowManagerFlags.Fullscreen)
                        {
                            _window.ClearFlags(WindowManagerFlags.Fullscreen);
                        }
                        if ((flags & WindowManagerFlags.ForceNotFullscreen) != WindowManagerFlags.ForceNotFullscreen)
                        {
                            _window.AddFlags(WindowManagerFlags.ForceNotFullscreen);
                        }
                    }
                    else
                    {
                        if ((flags & WindowManagerFlags.Fullscreen) != WindowManagerFlags.Fullscreen)
                        {
                            _window.AddFlags(WindowManagerFlags.Fullscreen);
                        }
                        if ((flags & WindowManagerFlags.ForceNotFullscreen) == WindowManagerFlags.ForceNotFullscreen)
                        {
                            _window.ClearFlags(WindowManagerFlags.ForceNotFullscreen);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Visibility is updated on every set, even with the same drawable. Null hides the image
        /// with Invisible, which keeps its layout space, and the drawable is reassigned only when
        /// it differs.
        /// </summary>
        public Drawable NavbarImage
        {
            get { return _navbarImageDrawable; }
            set
            {
                _navbarImage.Visibility = value == null ? ViewStates.Invisible : ViewStates.Visible;
                if (_navbarImageDrawable != value)
                {
                    _navbarImageDrawable = value;
                    _navbarImage.SetImageDrawable(_navbarImageDrawable);
                }
            }
        }

        public Color Foreground
        {
            get { return _foreground; }
            set
            {
                // The text colour is reset only when the value changes, starting from the default
                // Color value.
                if (_foreground != value)
                {
                    _navbarTitle.SetTextColor(value);
                    _foreground = value;
                }
            }
        }

        /// <summary>
        /// A blank or whitespace title hides the view with Invisible and keeps the previous text. A
        /// non-blank title is limited to a single line.
        /// </summary>
        public string Title
        {
            get { return _navbarTitle.Text; }
            set
            {
                if (!string.IsNullOrWhiteSpace(value))
                {
                    _navbarTitle.SetMaxLines(1);
                    _navbarTitle.Text = value;
                    _navbarTitle.Visibility = ViewStates.Visible;
                }
                else
                {
                    _navbarTitle.Visibility = ViewStates.Invisible;
                }
            }
        }

        /// <summary>
        /// These three button setters use Invisible rather than Gone, so a hidden button keeps its
        /// space in the layout.
        /// </summary>
        public bool IsSettingsButtonVisible
        {
            get { return _settingsButton.Visibility == ViewStates.Visible; }
            set
            {
                _settingsButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public bool IsDoneButtonVisible
        {
            get { return _doneButton.Visibility == ViewStates.Visible; }
            set
            {
                _doneButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public bool IsBackButtonVisible
        {
            get { return _backButton.Visibility == ViewStates.Visible; }
            set
            {
                _backButton.Visibility = value ? ViewStates.Visible : ViewStates.Invisible;
            }
        }

        public string Coins
        {
            get { return _coinsText.Text; }
            set { _coinsText.Text = value; }
        }

        /// <summary>
        /// Must run before the buttons respond, since the handlers forward to the view model
        /// resolved here. The coins layout and its text are both hooked to the same handler. Each
        /// Add pairs a property of this view with a NavbarViewModel property, and Apply follows the
        /// chain.
        /// </summary>
        public void OnStart()
        {
            _navBarViewModel = TinyIoCContainer.Current.Resolve<NavbarViewModel>();
            _doneButton.Click += DoneButton_Click;
            _backButton.Click += BackButton_Click;
            _settingsButton.Click += SettingsButton_Click;
            _coinsLayout.Click += CoinsLayout_Click;
            _coinsText.Click += CoinsLayout_Click;
            _navBarBinding.Add(() => StatusbarVisible, () => _navBarViewModel.IsStatusbarVisible)
                          .Add(() => IsSettingsButtonVisible, () => _navBarViewModel.IsSettingsButtonVisible)
                          .Add(() => IsDoneButtonVisible, () => _navBarViewModel.IsDoneButtonVisible)
                          .Add(() => IsBackButtonVisible, () => _navBarViewModel.IsBackButtonVisible)
                          .Add(() => Coins, () => _navBarViewModel.Coins)
                          .Add(() => NavbarImage, () => _navBarViewModel.ImageSource)
                          .Add(() => Foreground, () => _navBarViewModel.Foreground)
                          .Add(() => Title, () => _navBarViewModel.Title)
                          .Apply();
        }

        private void CoinsLayout_Click(object sender, EventArgs e)
        {
            _navBarViewModel?.CoinsButton_Clicked();
        }

        private void SettingsButton_Click(object sender, EventArgs e)
        {
            _navBarViewModel?.SettingsButton_Clicked();
        }

        private void BackButton_Click(object sender, EventArgs e)
        {
            _navBarViewModel?.BackButton_Clicked();
        }

        private void DoneButton_Click(object sender, EventArgs e)
        {
            _navBarViewModel?.DoneButton_Clicked();
        }

        /// <summary>
        /// Only unbinds; the click handlers are removed in OnStop.
        /// </summary>
        public void OnDestroy()
        {
            _navBarBinding?.Unbind();
        }

        /// <summary>
        /// Removes every handler OnStart added and unbinds. A later OnStart can then hook and bind
        /// again without duplicate handlers.
        /// </summary>
        public void OnStop()
        {
            _doneButton.Click -= DoneButton_Click;
            _backButton.Click -= BackButton_Click;
            _settingsButton.Click -= SettingsButton_Click;
            _coinsLayout.Click -= CoinsLayout_Click;
            _coinsText.Click -= CoinsLayout_Click;
            _navBarBinding?.Unbind();
        }

        /// <summary>
        /// Disposes the cached view wrappers and the binding, then nulls the fields; the window
        /// reference is kept.
        /// </summary>
        public void Dispose()
        {
            _menuLayoutTitle?.Dispose();
            _navbarImage?.Dispose();
            _navbarTitle?.Dispose();
            _doneButton?.Dispose();
            _backButton?.Dispose();
            _settingsButton?.Dispose();
            _coinsText?.Dispose();
            _coinsIcon?.Dispose();
            _coinsLayout?.Dispose();
            _navBarBinding?.Dispose();

            _menuLayoutTitle = null;
            _navbarImage = null;
            _navbarTitle = null;
            _doneButton = null;
            _backButton = null;
            _settingsButton = null;
            _coinsText = null;
            _coinsIcon = null;
            _coinsLayout = null;
            _navBarBinding = null;
        }
    }
}
