/*
 * Builds the settings menu each time the dialog is shown. The menu has a checkable sound toggle,
 * buttons that open screens or dialogs through the game flow, and a sign-out button only while a
 * player is signed in. Every button except sound is made by Button, which publishes
 * DismissDialogMessage before running its action. MenuButtons is replaced with a new list on each
 * OnShow rather than changed in place.
 */
using System.Collections;
using System.Collections.Generic;
using Gardaria.Common.Enums;
using Gardaria.Core;
using Gardaria.Games.ViewModel.Screens;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Dialogs
{
    /// <summary>
    /// The settings menu: sound, game language, store, the help and privacy texts, recommended apps,
    /// rating and signing out.
    /// The buttons are rebuilt on every OnShow, so they follow the sign-in state.
    /// </summary>
    public class SettingsDialogViewModel : BaseDialogViewModel
    {
        private readonly WordHubGameFlow _gameFlow;

        public SettingsDialogViewModel(WordHubGameFlow gameFlow)
        {
            _gameFlow = gameFlow;
        }

        /// <summary>
        /// Empty until the first OnShow; each OnShow assigns a fresh list.
        /// </summary>
        public IList MenuButtons { get; private set; } = new List<MenuButtonViewModel>();

        public override void OnShow()
        {
            var resources = GardariaResources.Current;
            var settings = AppEnvironment.Current.ApplicationSettings;
            // The check state starts from the saved setting each time the menu is built.
            var sound = new MenuButtonViewModel(resources.GetString("settings_sound"), null, null, false, isCheckable: true) { IsChecked = settings.IsSoundOn };
            // Each toggle is saved at once. Switching off also stops sounds already playing;
            // switching on starts none.
            sound.OnChecked = isOn =>
            {
                settings.IsSoundOn = isOn;
                AppEnvironment.Current.SaveApplicationSettings();
                if (!isOn)
                    _gameFlow.StopSounds();
            };
            var buttons = new List<MenuButtonViewModel>
            {
                sound,
                Button("settings_language", () => _gameFlow.ShowDialog<LanguageChangeDialogViewModel>()),
                Button("settings_store", () => _gameFlow.Show<StoreViewModel>()),
                Button("settings_rules", () => _gameFlow.Show<WebViewerViewModel>(vm => vm.LoadContent(resources.GetString("settings_rules"), "rules.html"))),
                Button("settings_about", () => _gameFlow.Show<WebViewerViewModel>(vm => vm.LoadContent(resources.GetString("settings_about"), "about.html"))),
                Button("settings_privacy", () => _gameFlow.ShowDialog<WebViewDialogViewModel>().LoadContent(resources.GetString("settings_privacy"), "privacy.html")),
                Button("recommendedApp_Title", () => _gameFlow.Show<RecommendedAppsViewModel>()),
                Button("settings_rate", () => _gameFlow.OpenApp(AppEnum.RateApp)),
            };
            // Sign-in state is read only here, so signing in or out while the dialog is open
            // changes the menu at the next OnShow.
            if (Infrastructure.AuthorizationManager.CurrentPlayerInfo != null)
                buttons.Add(Button("settings_signout", async () => await Infrastructure.AuthorizationManager.SignOut()));
            MenuButtons = buttons;
        }

        /// <summary>
        /// The dialog holds nothing that needs releasing when it is dismissed.
        /// </summary>
        protected override void OnDismissedInternal()
        {
        }

        /// <summary>
        /// A tap closes the dialog first, then runs the action.
        /// </summary>
        private MenuButtonViewModel Button(string title, System.Action action)
        {
            return new MenuButtonViewModel(GardariaResources.Current.GetString(title), null, null, false, () =>
            {
                // The dismiss message goes out before the action runs, so the settings dialog is
                // asked to close before the next screen or dialog is shown.
                TinyIoCContainer.Messenger.Publish(new Core.Messages.DismissDialogMessage(this));
                action();
            });
        }
    }
}
