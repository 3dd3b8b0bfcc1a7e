/*
 * Drives the main menu: login buttons, a register action and the two offline play modes. Each
 * handler resolves the WordHubGameFlow from the container and hands the action over to it. The
 * login button set is created once in the constructor, with its native entry hidden.
 */
using System;
using Gardaria.Connect;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Buttons;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub.Common;
using TinyIoC;
using Gardaria.WordHub;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class MainMenuViewModel : BaseNavigatingViewModel
    {
        public enum LoginButtons
        {
            Facebook,
            Twitter,
            Google,
            Yahoo,
            Tfd,
            RegisterTfd
        }

        public enum GameButtons
        {
            PlayTimed,
            PlayUntimed
        }

        public MainMenuViewModel()
        {
            LoginButtonsViewModel = new SocialButtonsViewModel(OnLoginButtonClicked)
            {
                NativeVisible = false
            };
        }

        public SocialButtonsViewModel LoginButtonsViewModel { get; }

        public int GetLoginCount()
        {
            // Counts the LoginButtons members, currently six.
            return Enum.GetValues(typeof(LoginButtons)).Length;
        }

        public void OnLoginButtonClicked(SocialNetworks socialNetwork)
        {
            // The Tfd network opens the login screen in login mode; the others go straight to
            // SignIn.
            if (socialNetwork == SocialNetworks.Tfd)
            {
                TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<LoginTfdViewModel>(vm => vm.LoginMode = true);
                return;
            }
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().SignIn(socialNetwork);
        }

        public void OnRegisterButtonClicked()
        {
            // The same screen as the Tfd login, with LoginMode false.
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<LoginTfdViewModel>(vm => vm.LoginMode = false);
        }

        public void OnPlayButtonClicked(bool isUntimed)
        {
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(isUntimed, null);
        }

        /// <summary>
        /// Returns null for any value besides the two play modes.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetImage(GameButtons gameButton)
        {
            switch (gameButton)
            {
                case GameButtons.PlayTimed:
                    return GardariaResources.Current.GetImageSource(GardariaResources.Images.TimedGameIcon);
                case GameButtons.PlayUntimed:
                    return GardariaResources.Current.GetImageSource(GardariaResources.Images.UntimedGameIcon);
            }
            return null;
        }
    }
}
