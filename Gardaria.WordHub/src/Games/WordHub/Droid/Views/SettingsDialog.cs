/*
 * Shows the settings menu as a dialog with a scrollable column of buttons from
 * SettingsDialogViewModel. Init builds a ButtonsContainer inside a ScrollView once per instance,
 * with margins of 0.2 and 0.8 of dialog_margin. Show gives the container the view model's
 * MenuButtons each time the dialog opens and scrolls to the top. Dismiss clears the buttons again.
 */
using System;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.CommonShared;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.Games.WordHub.Droid.Views
{
    public class SettingsDialog : BaseDialog<SettingsDialogViewModel>
    {
        private ButtonsContainer _container;

        protected SettingsDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        protected SettingsDialog(Activity activity, bool cancelable, EventHandler cancelHandler) : base(activity, cancelable, cancelHandler)
        {
            Init();
        }

        public SettingsDialog(Activity activity) : base(activity)
        {
            Init();
        }

        protected SettingsDialog(Activity activity, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(activity, cancelable, cancelListener)
        {
            Init();
        }

        public SettingsDialog(Activity activity, int theme) : base(activity, theme)
        {
            Init();
        }

        /// <summary>
        /// Every constructor calls this, so the content view exists before the first Show. The
        /// container's background is removed so the dialog's own background shows through.
        /// </summary>
        private void Init()
        {
            _container = new ButtonsContainer(Context) {Background = null};

            var padX = Context.Resources.GetDimension(Resource.Dimension.dialog_margin);
            var scroll = new ScrollView(Context);
            scroll.AddView(_container, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            {
                LeftMargin = (int)(padX * 0.2f),
                RightMargin = (int)(padX * 0.2f),
            });

            var layout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layout.LeftMargin = layout.RightMargin = (int)(padX * 0.8f);
            SetContentView(scroll, layout);
        }
        
        public override void Show()
        {
            base.Show();
            // Buttons are assigned after base.Show on every opening, so they reflect the current
            // MenuButtons.
            _container.Buttons = ViewModel.MenuButtons;
            (_container.Parent as ScrollView)?.ScrollTo(0, 0);
        }

        /// <summary>
        /// Because the buttons are cleared after base.Dismiss, Show must set them again, which it
        /// does.
        /// </summary>
        public override void Dismiss()
        {
            base.Dismiss();
            _container.Buttons = null; //don't clog up viewmodel's references
        }
    }
}
