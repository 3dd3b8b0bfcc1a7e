/*
 * Holds what a web view dialog shows: either text read from a bundled asset or a URL, never both,
 * since each loader clears the other.
 */
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using System.IO;
using TinyIoC;

namespace Gardaria.Games.ViewModel.Dialogs
{
    public class WebViewDialogViewModel : BaseDialogViewModel
    {
        public WebViewDialogViewModel()
        {
            
        }

        public override void OnShow()
        {
        }

        /// <summary>
        /// Clears only the content and the URL; ShowError, OpenLinks and UserAgent keep their
        /// values until the next load.
        /// </summary>
        protected override void OnDismissedInternal()
        {
            Url = null;
            Content = null;
        }

        /// <summary>
        /// Reads the whole file from the "texts/" asset folder, so "about.html" opens
        /// "texts/about.html"; it then sets OpenLinks and clears ShowError.
        /// </summary>
        public void LoadContent(string title, string fileName)
        {
            using (var stream = AssetManager.OpenFile("texts/" + fileName))
            using (var reader = new StreamReader(stream))
            {
                Content = reader.ReadToEnd();
            }
            Url = null;
            ShowError = false;
            OpenLinks = true;
            OnObjectChanged();
        }

        public string Content { get; private set; }
        public string Url { get; private set; }

        public string UserAgent { get; set; }

        /// <summary>
        /// URL mode turns OpenLinks off and shows errors only if asked to.
        /// </summary>
        public void LoadUrl(string url, bool showError)
        {
            Url = url;
            Content = null;
            ShowError = showError;
            OpenLinks = false;
            OnObjectChanged();
        }

        public bool ShowError { get; private set; }

        public bool OpenLinks { get; set; }

        /// <summary>
        /// Shows the "round_no_definition" title and message with a single OK button through the
        /// shared view manager.
        /// </summary>
        public void OnError()
        {
            var message = GardariaResources.Current.GetString("round_no_definition_message");
            var title = GardariaResources.Current.GetString("round_no_definition_title");
            TinyIoCContainer.Current.Resolve<WordHubGameFlow>().ViewManager.ShowMessage(title, message, "OK", null, null);
        }
    }
}
