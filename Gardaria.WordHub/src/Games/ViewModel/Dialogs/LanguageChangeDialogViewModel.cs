/*
 * Lists the available languages for a dialog and applies the chosen one while the view manager
 * shows its loading state.
 */
using Gardaria.Core;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Dialogs
{
    public class LanguageChangeDialogViewModel : BaseDialogViewModel
    {
        public IList<Tuple<string, string>> Languages { get; } = new List<Tuple<string, string>>();

        /// <summary>
        /// Built once at construction: each tuple pairs a language code with its display name, in
        /// AvailableLanguages order.
        /// </summary>
        public LanguageChangeDialogViewModel()
        {
            foreach (var availableLanguage in AppEnvironment.AvailableLanguages)
            {
                Languages.Add(new Tuple<string, string>(availableLanguage, GardariaResources.Current.GetLanguageName(availableLanguage)));
            }
        }

        public override void OnShow()
        {
        }

        protected override void OnDismissedInternal()
        {
        }

        /// <summary>
        /// IsLoading is reset whether or not the language change succeeds.
        /// </summary>
        public async Task SelectLanguage(string lang)
        {
            // Resolves the WordHubGameFlow instance registered at startup to reach the shared view
            // manager.
            var viewManager = TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ViewManager;
            viewManager.IsLoading = true;
            try
            {
                // Any exception from the change passes to the caller after the finally block
                // clears the flag.
                await AppEnvironment.PlayerData.ChangePrefferedGameLang(lang);
            }
            finally
            {
                viewManager.IsLoading = false;
            }
        }
    }
}
