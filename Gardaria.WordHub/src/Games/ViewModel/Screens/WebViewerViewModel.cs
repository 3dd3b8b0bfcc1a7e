/*
 * Holds what a web view screen shows: either a URL with an optional user agent, token and
 * link-opening flag, or the text of a bundled asset file under a title. Each load method resets
 * the fields of the other mode so that only one source is set. On unload, current player info is
 * renewed only if the last URL load asked for it.
 */
using System.IO;
using static Gardaria.Core.Infrastructure;
using Gardaria.WordHub.Common;

namespace Gardaria.Games.ViewModel.Screens
{
    public class WebViewerViewModel : BaseNavigatingViewModel
    {
        public string Url { get; private set; }
        public bool OpenLinks { get; private set; }
        public string UserAgent { get; private set; }
        public string Token { get; private set; }
        public string Title { get; private set; }
        public string Content { get; private set; }
        private bool _reloadCurrentPlayer;

        public void LoadUrl(string url, string userAgent = null, string token = null, bool openLinks = false, bool reloadCurrentPlayer = false)
        {
            Title = null;
            Content = null;
            Url = url;
            UserAgent = userAgent;
            Token = token;
            _reloadCurrentPlayer = reloadCurrentPlayer;
            OpenLinks = openLinks;
        }

        /// <summary>
        /// Reads "texts/" plus the file name from the assets into Content, with links allowed and
        /// player renewal off.
        /// </summary>
        public void LoadContent(string title, string filename)
        {
            Title = title;
            Content = null;
            Url = null;
            UserAgent = null;
            Token = null;
            _reloadCurrentPlayer = false;
            OpenLinks = true;
            using (var stream = AssetManager.OpenFile("texts/" + filename))
            using (TextReader reader = new StreamReader(stream))
            {
                Content = reader.ReadToEnd();
            }
        }

        /// <summary>
        /// The flag comes only from LoadUrl; LoadContent resets it, so plain text never triggers a
        /// player refresh.
        /// </summary>
        public override void ViewUnloaded()
        {
            if(_reloadCurrentPlayer)
                Core.Infrastructure.GameManager.RenewPlayerInfo(AuthorizationManager.CurrentPlayerInfo);
        }
    }
}
