/*
 * Drives a dialog that challenges an opponent in one of two languages: the player's own preferred
 * game language or the opponent's. SetOpponent must be called before each OnShow, because OnShow
 * and both buttons read the opponent, and dismissing the dialog clears it.
 */
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Dialogs
{
    public class ChallengeLanguageDialogViewModel : BaseDialogViewModel
    {
        private PlayerInfo _opponent;

        public ActionButtonViewModel ButtonLanguage1 { get; } = new ActionButtonViewModel();

        public ActionButtonViewModel ButtonLanguage2 { get; } = new ActionButtonViewModel();

        public string Description { get; private set; }
        public ChallengeLanguageDialogViewModel()
        {
        }

        public string AvatarUrl { get; private set; }

        public Android.Graphics.Drawables.Drawable DefaultAvatar
        {
            get
            {
                return GardariaResources.Current.GetImageSource(GardariaResources.Images.DefaultLargeAvatar);
            }
        }

        public void SetOpponent(PlayerInfo playerInfo)
        {
            _opponent = playerInfo;
        }

        private void Language1_Click()
        {
            Invite(Gardaria.Core.AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang);
        }

        private void Language2_Click()
        {
            Invite(_opponent.PreferredGameLang);
        }

        /// <summary>
        /// Sends the invitation through GameManager. Only when it reports success does it show the
        /// "invitation_sent" message and report the TfdInvite achievement to the game flow. Because
        /// this is async void, the caller cannot await it.
        /// </summary>
        public async void Invite(string lang)
        {
            if (await Gardaria.Core.Infrastructure.GameManager.Invite(_opponent, lang))
            {
                var instance = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
                instance.OnMessage(GardariaResources.Current.GetString("invitation_sent"));
                instance.OnAchievement(Connect.Responses.Achievements.TfdInvite, true);
            }
        }

        public override void OnShow()
        {
            ButtonLanguage1.ClickCommand = Language1_Click;
            ButtonLanguage2.ClickCommand = Language2_Click;

            var lang1 = Gardaria.Core.AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang;

            // Button labels come from the key "language_name_" plus the language code, for example
            // "language_name_de" for "de"; each button also keeps its code.
            ButtonLanguage1.SetLanguageChallenge(GardariaResources.Current.GetString("language_name_" + lang1), lang1);
            ButtonLanguage2.SetLanguageChallenge(GardariaResources.Current.GetString("language_name_" + _opponent.PreferredGameLang), _opponent.PreferredGameLang);

            // The "challenge_language" text is formatted with the opponent's name and the display
            // name of the opponent's language.
            Description = GardariaResources.Current.GetString("challenge_language", _opponent.Name, GardariaResources.Current.GetString("language_name_" + _opponent.PreferredGameLang));
            AvatarUrl = _opponent.AvatarUrl;

            // One ObjectChanged notification covers all the properties set above.
            OnObjectChanged();
        }
        protected override void OnDismissedInternal()
        {
            _opponent = null;
        }
    }
}
