/*
 * Builds the layout once in Init and wires the two language buttons. Each button runs the matching
 * view-model button's command and then closes the dialog. OnViewModelChanged is called by the base
 * class when the dialog is shown and on each model change while it shows. It copies the
 * description, both button setups and the avatar into the views.
 */
using System;
using Android.App;
using Android.Runtime;
using Android.Widget;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub.Android;
using Gardaria.WordHub.Android.Helpers;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Asks in which language to challenge an opponent: the player's own or the opponent's.
    /// </summary>
    public class ChallengeLanguageDialog : BaseDialog<ChallengeLanguageDialogViewModel>
    {
        private ImageView _avatar;
        private TextView _description;
        private Button _language1, _language2;

        protected ChallengeLanguageDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // Both constructors call Init, so the views exist however the dialog is created.
            Init();
        }

        public ChallengeLanguageDialog(Activity activity) : base(activity)
        {
            Init();
        }

        private void Init()
        {
            SetContentView(Resource.Layout.challengelanguagedialog);
            _avatar = FindViewById<ImageView>(Resource.Id.challenge_avatar);
            _description = FindViewById<TextView>(Resource.Id.challenge_description);
            _language1 = FindViewById<Button>(Resource.Id.challenge_language1);
            _language2 = FindViewById<Button>(Resource.Id.challenge_language2);
            // The button model is read at click time, so the current ButtonLanguage1 or
            // ButtonLanguage2 is used; with no model or no command, Choose only dismisses.
            _language1.Click += (s, e) => Choose(ViewModel?.ButtonLanguage1);
            _language2.Click += (s, e) => Choose(ViewModel?.ButtonLanguage2);
        }

        /// <summary>
        /// Runs the button's command before dismissing, since dismissing clears the opponent.
        /// </summary>
        private void Choose(ActionButtonViewModel button)
        {
            button?.ClickCommand?.Invoke();
            Dismiss();
        }

        protected override void OnViewModelChanged()
        {
            var vm = ViewModel;
            // Nothing is drawn while no view model is set.
            if (vm == null) return;
            _description.Text = vm.Description;
            _language1.Configure(vm.ButtonLanguage1);
            _language2.Configure(vm.ButtonLanguage2);
            _avatar.SetImageBitmap(vm.AvatarUrl, vm.DefaultAvatar);
        }
    }
}
