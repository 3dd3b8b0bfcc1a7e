/*
 * Backs the new-game menu, which has fixed multiplayer and single-player buttons plus a searchable
 * friend list loaded in pages. FindFriends reloads from page 0 when the search text changed or a
 * friend-list change was reported. Load fetches one page, skips friends already listed by uid,
 * sets the empty-list text, and shows the load-more footer after a full page of 20.
 * ShareButtonClicked first signs in on the device for Facebook or Google+, reloads friends from
 * that network with the returned token, and then shares. Other networks share at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Common;
using Gardaria.Connect;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using static Gardaria.Core.Infrastructure;
using Gardaria.Games.WordHub.Connect.WordHub.Responses;
using Gardaria.Games.WordHub.ViewModel;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using TinyIoC;
using Gardaria.Core;
using Gardaria.Core.Messages;

namespace Gardaria.Games.ViewModel.Screens
{
    public class NewGameMenuViewModel : BaseNavigatingViewModel, IPlayerListViewModel
    {
        /// <summary>
        /// These fixed menu entries are filled once in the constructor and exposed as
        /// MultiPlayerButtons and SinglePlayerButtons.
        /// </summary>
        private readonly ObservableCollection<IButton> _multiPlayerButtons = new ObservableHashSet<IButton>();
        private readonly ObservableCollection<IButton> _singlePlayerButtons = new ObservableHashSet<IButton>();

        /// <summary>
        /// The next page for Load to request. FindFriends and ViewUnloaded reset it to 0, and each
        /// non-null Load result advances it.
        /// </summary>
        private int _page;
        private string _searchString;
        private string _friendsFooterText;
        /// <summary>
        /// Set by the game manager's friend-list-changed callback. It forces the next FindFriends
        /// to reload even when the search text is the same. Any completed Load request clears it.
        /// </summary>
        private bool _friendsChanged;

        public ActionButtonViewModel HeaderRightButton { get; }
        public ActionButtonViewModel FooterLeftButton { get; private set; }
        public ActionButtonViewModel FooterRightButton { get; }
        public ActionButtonViewModel AdditionalButton { get; }
        public bool ShowHeader { get; }
        public bool ShowFooter { get; private set; }

        public string Text
        {
            get { return _friendsFooterText; }
            private set
            {
                if (_friendsFooterText == value) return;
                _friendsFooterText = value;
                OnPropertyChanged("Text");
            }
        }

        public NewGameMenuViewModel()
        {
            var resources = GardariaResources.Current;
            List = new ObservableCollection<IButton>();

            // Pressing this loads page _page. Its visibility is then set from Load's return value.
            FooterLeftButton = ActionButtonViewModel.Create(resources.GetString("newGame_ScrollDownButton"), ActionButtonViewModel.ActionButtonType.Secondary, async () => FooterLeftButton.IsVisible = await Load(_page));
            FooterLeftButton.IsVisible = false;

            _multiPlayerButtons.Add(new MenuButtonViewModel(resources.GetString("newGame_Random"), null, resources.GetImageSource(GardariaResources.Images.RandomIcon), false, () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().StartRandom()));
            _multiPlayerButtons.Add(new MenuButtonViewModel(resources.GetString("newGame_PreviousOpponents"), null, resources.GetImageSource(GardariaResources.Images.PreviousOpponentsIcon), false, () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().Show<PlayerListViewModel>()));

            _singlePlayerButtons.Add(new MenuButtonViewModel(resources.GetString("newGame_Timed"), null, resources.GetImageSource(GardariaResources.Images.TimedGameIcon), false, () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(false)));
            _singlePlayerButtons.Add(new MenuButtonViewModel(resources.GetString("newGame_Untimed"), null, resources.GetImageSource(GardariaResources.Images.UntimedGameIcon), false, () => TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(true)));
            
            Core.Infrastructure.GameManager.SubscribeFriendListChanged(infos => _friendsChanged = true);
        }

        public async void FindFriends(string searchString)
        {
            // When the text is the same and the friends are unchanged, nothing is reloaded, so
            // repeated calls do not add duplicate requests.
            if (_searchString != searchString || _friendsChanged)
            {
                _searchString = searchString;
                // The list is cleared first because a new search starts again from page 0.
                List.Clear();
                await FindFriends(SocialNetworks.WordHub, null);
            }
        }

        private async Task FindFriends(SocialNetworks network, string token)
        {
            // Load moves _page on to the next page itself.
            _page = 0;
            await Load(_page, network, token);
        }

        /// <summary>
        /// Raises LoadingStarted, fetches one page for the current search text, and returns false
        /// on failure or an error result.
        /// </summary>
        private async Task<bool> Load(int page, SocialNetworks network = SocialNetworks.WordHub, string token = null)
        {
            if(LoadingStarted != null)
                LoadingStarted(this, EventArgs.Empty);
            var result = await Core.Infrastructure.GameManager.GetFriends(_searchString, page, socialNetwork: network, token: token);
            _friendsChanged = false;
            if (result == null)
            {
                // A null result publishes an error message and raises LoadingCompleted. It returns
                // false without advancing _page.
                TinyIoCContainer.Messenger.PublishAsync(new ErrorMessage(this));
                if(LoadingCompleted != null)
                    LoadingCompleted(this, EventArgs.Empty);
                return false;
            }

            foreach (var wordHubFriend in result)
            {
                // Friends whose uid is already listed are skipped, so overlapping pages or a
                // reload from a social network do not add duplicate rows.
                if(List.All(x => x.Uid != MenuButtonViewModel.GetUid(wordHubFriend)))
                    List.Add(MenuButtonViewModel.CreateButtonViewModel(wordHubFriend));
            }

            if (List.Count == 0)
            {
                // An empty list with a blank search prompts the user to use the social buttons.
                // With a search term it reports no results.
                Text = GardariaResources.Current.GetString(string.IsNullOrWhiteSpace(_searchString)
                    ? "newGame_TapSocialButtons"
                    : "newGame_NoResults");
            }
            else
            {
                Text = null;
            }
            // 20 is the friend page size. Exactly 20 rows without an error means another page may
            // exist.
            FooterLeftButton.IsVisible = !result.IsError && result  .Count == 20;
            ShowFooter = FooterLeftButton.IsVisible;
            if(LoadingCompleted != null)
                LoadingCompleted(this, EventArgs.Empty);
            // Advances even for an error result, as long as it was not null.
            _page++;
            return !result.IsError;
        }

        public ObservableCollection<IButton> MultiPlayerButtons
        {
            get { return _multiPlayerButtons; }
        }

        public ObservableCollection<IButton> SinglePlayerButtons
        {
            get { return _singlePlayerButtons; }
        }

        public IList<IButton> List { get; private set; }
        public ActionButtonViewModel HeaderLeftButton { get; }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            Subscribe<PrefferedLangChangedMessage>(_ => Update());
        }

        void Update()
        {
            if (LoadingCompleted != null)
                LoadingCompleted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Clearing the search to null means the next FindFriends call with any non-null text
        /// reloads.
        /// </summary>
        public override void ViewUnloaded()
        {
            List.Clear();
            _searchString = null;
            _page = 0;
        }

        public void ShareButtonClicked(SocialNetworks socialNetwork)
        {
        	// Facebook and Google+ sign in first. When the callback returns a non-empty token, the
        	// search is cleared so the whole list from that network is loaded, and sharing happens
        	// only after that load.
        	if (socialNetwork == SocialNetworks.Facebook || socialNetwork == SocialNetworks.GooglePlus)
        	{
        		Core.Infrastructure.AuthorizationManager.SignInOnDevice(socialNetwork, async (networks, s) =>
        			{
        				if (!string.IsNullOrWhiteSpace(s))
        				{
        				    if (socialNetwork == SocialNetworks.Facebook) Storage.GetBool("FacebookAuthorized", true);
        				    if (socialNetwork == SocialNetworks.GooglePlus) Storage.GetBool("GooglePlusAuthorized", true);

        					_searchString = null;
        					await FindFriends(networks, s);
                            MessengerSharingHelper.Share(TinyIoCContainer.Messenger, this, socialNetwork);
        				}
        			});
        		return;
        	}
            // Other networks share immediately, without a sign-in or a reload.
            MessengerSharingHelper.Share(TinyIoCContainer.Messenger, this, socialNetwork);
        }

        public event EventHandler LoadingCompleted;
        public event EventHandler LoadingStarted;
    }
}
