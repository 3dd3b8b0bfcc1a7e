/*
 * Binds up to three views (avatar image, name and rating text) to one PlayerViewModel at a time.
 * Setting ViewModel moves the PropertyChanged subscription from the old model to the new one and
 * redraws. Every later property change redraws again on the UI thread. Any of the three views may
 * be null and is then skipped.
 */
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using Gardaria.CommonShared;
using Gardaria.WordHub.Android;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Shows a player's avatar, name and (optionally) rating text from a PlayerViewModel, over
    /// views that belong to the screen; tapping the avatar opens the player.
    /// </summary>
    public class AvatarView
    {
        private readonly ImageView _image;
        private readonly TextView _name;
        private readonly TextView _text;
        private PlayerViewModel _viewModel;

        /// <summary>
        /// The rating text is passed as null, so Update leaves it out.
        /// </summary>
        public AvatarView(ImageView image, TextView name) : this(image, null, name)
        {
        }

        public AvatarView(ImageView image, TextView text, TextView name)
        {
            _image = image;
            _text = text;
            _name = name;
            if (_image != null)
            {
                // Subscribed once here and reading _viewModel only at click time, so a tap reaches
                // whichever model is current and does nothing while none is set.
                _image.Click += (s, e) => _viewModel?.OnClick();
            }
        }

        public PlayerViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                // Assigning the same model again returns early, so its handler is never attached
                // twice.
                if (_viewModel == value) return;
                if (_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                _viewModel = value;
                if (_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
                Update();
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Update changes Android views, so each property change is redrawn through the UI
            // thread.
            DeviceHelper.RunOnUiThread(Update);
        }

        private void Update()
        {
            // Invisible rather than Gone keeps the views' space in the layout; a null model, or
            // ShowPlayerInfo false, hides all three.
            var visible = _viewModel != null && _viewModel.ShowPlayerInfo ? ViewStates.Visible : ViewStates.Invisible;
            if (_name != null)
            {
                _name.Text = _viewModel?.Name;
                _name.Visibility = visible;
            }
            if (_text != null)
            {
                _text.Text = _viewModel?.Text;
                _text.Visibility = visible;
            }
            if (_image != null)
            {
                _image.Visibility = visible;
                // With no model the image keeps its last bitmap and is only hidden.
                if (_viewModel != null)
                {
                    _image.SetImageBitmap(_viewModel.AvatarUrl, GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultAvatar));
                }
            }
        }
    }
}
