/*
 * Holds the menu buttons of one game-list section as an observable collection that keeps itself
 * sorted by each button's Order, highest first, and capped at a per-section capacity. Every add
 * goes through InsertItem, which ignores the requested index. Two private lists shadow Items:
 * _gameButtonsOrder holds each button's Order at the same index, and _gameButtonsUid holds the
 * Uids present. The Update overloads turn games, invitations, friends or a saved game into
 * buttons, reusing existing ones, and RemoveItems then drops buttons not seen and hides repeated
 * icons.
 */
using Android.Graphics;
using Gardaria.Common.Responses;
using Gardaria.Commons.Utilities;
using Gardaria.Connect;
using Gardaria.Connect.Enums;
using Gardaria.Connect.Responses;
using Gardaria.Games.WordHub.ViewModel.Buttons;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Gardaria.Games.WordHub.ViewModel.Menu
{
    public class GameSection : ObservableCollection<IButton>, INotifyObjectChanged
    {
        /// <summary>
        /// Order given to a section kind the constructor does not handle. RemoveItems also keeps
        /// any button whose Uid is "i" followed by this value.
        /// </summary>
        public const int NotDisplayed = Int32.MinValue;

        /// <summary>
        /// Holds the Order of each item at the same index as Items. InsertItem and SetItem search
        /// it for the insert position, so it must stay in step with every add, move and remove.
        /// </summary>
        List<int> _gameButtonsOrder = new List<int>();
        HashSet<string> _gameButtonsUid = new HashSet<string>();
        /// <summary>
        /// The constructor lowers this to 10 for Completed and 3 for Friends.
        /// </summary>
        int _capacity = 1000;
        public event EventHandler ObjectChanged;
        public event EventHandler<ButtonChangedEventArgs> ItemChanged;

        public int Capacity { get { return _capacity; } }

        /// <summary>
        /// Sections sort by Order, from Friends at 0 to Completed at 5. Any other kind keeps a null
        /// header and Order NotDisplayed.
        /// </summary>
        public GameSection(Sections section)
        {
            switch (section)
            {
                case Sections.MyTurn:
                    HeaderColor = GardariaResources.Colors.GamesActive;
                    Header = GardariaResources.Current.GetString("games_yourturn");
                    Order = 2;
                    break;
                case Sections.Completed:
                    HeaderColor = GardariaResources.Colors.GamesCompleted;
                    Header = GardariaResources.Current.GetString("games_completed");
                    Order = 5;
                    _capacity = 10;
                    break;
                case Sections.Challenges:
                    HeaderColor = GardariaResources.Colors.GamesChallenges;
                    Header = GardariaResources.Current.GetString("games_challenges");
                    Order = 1;
                    break;
                case Sections.Friends:
                    Order = 0;
                    HeaderColor = GardariaResources.Colors.GamesFriends;
                    Header = GardariaResources.Current.GetString("games_friends");
                    _capacity = 3;
                    break;
                case Sections.Saved:
                    HeaderColor = GardariaResources.Colors.SavedGames;
                    Header = GardariaResources.Current.GetString("games_savedGame");
                    Order = 4;
                    break;
                case Sections.TheirTurn:
                    HeaderColor = GardariaResources.Colors.GamesWaiting;
                    Header = GardariaResources.Current.GetString("games_waiting");
                    Order = 3;
                    break;
                default:
                    Order = NotDisplayed;
                    break;
            }
        }

        private GameSection() { }

        /// <summary>
        /// Moves requested from outside are dropped, because an item's position follows from its
        /// Order; SetItem calls base.MoveItem directly.
        /// </summary>
        protected override void MoveItem(int oldIndex, int newIndex) { }

        /// <summary>
        /// Places the item before the first item whose Order is not higher, so it goes ahead of
        /// equal ones. Example: orders [5, 3, 1] and a new Order 3 stop the search at index 1,
        /// giving [5, 3, 3, 1]; with Capacity 3 the trailing 1 is then removed.
        /// </summary>
        protected override void InsertItem(int index, IButton item)
        {
            int newIndex = 0;
            for (; newIndex < _gameButtonsOrder.Count; newIndex++)
            {
                if (item.Order >= _gameButtonsOrder[newIndex])
                {
                    break;
                }
            }

            // An item that would land at or past Capacity is not added, so a full section accepts
            // only items that match or outrank an item already in it.
            if (newIndex >= Capacity)
            {
                return;
            }

            _gameButtonsUid.Add(item.Uid);
            _gameButtonsOrder.Insert(newIndex, item.Order);
            if (item is INotifyPropertyChanged)
            {
                (item as INotifyPropertyChanged).PropertyChanged += npc_PropertyChanged;
            }
            base.InsertItem(newIndex, item);

            // Removal goes through RemoveItem so the dropped tail items are unhooked and their
            // Uids released.
            while (Items.Count > Capacity)
            {
                RemoveItem(Items.Count - 1);
            }
        }

        /// <summary>
        /// The item is moved only when its Order differs from the one recorded for that slot.
        /// </summary>
        protected override void SetItem(int index, IButton item)
        {
            base.SetItem(index, item);
            
            // Only a change of Order triggers a re-sort; the new position is looked up before the
            // old entry is removed from _gameButtonsOrder, so a position past it moves up by one.
            if (_gameButtonsOrder.Count > index && _gameButtonsOrder[index] != item.Order)
            {
                int newIndex = 0;
                for (; newIndex < _gameButtonsOrder.Count; newIndex++)
                {
                    if (item.Order >= _gameButtonsOrder[newIndex])
                    {
                        break;
                    }
                }
                // Example: orders [5, 3, 1] with index 0 replaced by Order 2. The search stops at
                // 2, which becomes 1 here. Removing index 0 leaves [3, 1], and inserting at 1
                // gives [3, 2, 1], which matches the move from 0 to 1.
                if (newIndex > index)
                {
                    newIndex--;
                }

                if (Items[index] is INotifyPropertyChanged)
                {
                    (Items[index] as INotifyPropertyChanged).PropertyChanged -= npc_PropertyChanged;
                }
                _gameButtonsUid.Remove(Items[index].Uid);
                _gameButtonsOrder.RemoveAt(index);

                _gameButtonsUid.Add(item.Uid);
                _gameButtonsOrder.Insert(newIndex, item.Order);
                if (item is INotifyPropertyChanged)
                {
                    (item as INotifyPropertyChanged).PropertyChanged += npc_PropertyChanged;
                }
                base.MoveItem(index, newIndex);
            }
        }

        protected override void RemoveItem(int index)
        {
            if (Items[index] is INotifyPropertyChanged)
            {
                (Items[index] as INotifyPropertyChanged).PropertyChanged -= npc_PropertyChanged;
            }
            _gameButtonsUid.Remove(Items[index].Uid);

            base.RemoveItem(index);

            // The Order entry is dropped after the base removal, and only if the list still has an
            // entry at that index.
            if (_gameButtonsOrder.Count > index)
            {
                _gameButtonsOrder.RemoveAt(index);
            }
        }

        protected override void ClearItems()
        {
            // Every button is unhooked before the base clear, while Items can still be walked.
            foreach (var i in Items)
            {
                if (i is INotifyPropertyChanged)
                {
                    (i as INotifyPropertyChanged).PropertyChanged -= npc_PropertyChanged;
                }
            }
            _gameButtonsUid.Clear();
            base.ClearItems();
            _gameButtonsOrder.Clear();
        }
        

        public string Header { get; private set; }
        public Color HeaderColor { get; private set; }
        public int Order { get; private set; }


        /// <summary>
        /// A sender that is not an IButton is passed on as null.
        /// </summary>
        void npc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new ButtonChangedEventArgs(sender as IButton));
            }
        }

        /// <summary>
        /// Any argument left null adds nothing. uids collects each Uid met in this pass, so a
        /// repeated Uid is handled once. At the end, RemoveItems deletes every button whose Uid was
        /// not met.
        /// </summary>
        public void Update(IEnumerable<GameInfo> games = null, IEnumerable<InvitationInfo> invitations = null, IEnumerable<WordHubFriend> friends = null)
        {
            var gameManager = TinyIoC.TinyIoCContainer.Current.Resolve<GameManager>();
            var uids = new HashSet<string>();
            if (games != null)
            {
                foreach (var game in games)
                {
                    if (uids.Add(MenuButtonViewModel.GetUid(game)))
                    {
                        GameViewModel gameViewModel = null;
                        string uid = MenuButtonViewModel.GetUid(game); //gets captured
                        if (_gameButtonsUid.Contains(uid))
                        {
                            // An existing button is reused only if it is a GameViewModel. If the
                            // button with this Uid has another type, the cast yields null and a
                            // second button is added.
                            gameViewModel = Items.FirstOrDefault(x => x.Uid == uid) as GameViewModel;
                        }

                        if (gameViewModel == null)
                        {
                            gameViewModel = new GameViewModel(gameManager) { ShowIcon = true };
                            gameViewModel.SetGameInfo(game);
                            Add(gameViewModel);
                        }
                        else
                        {
                            gameViewModel.SetGameInfo(game);
                        }
                    }
                }
            }

            if (invitations != null)
            {
                foreach (var invitation in invitations)
                {
                    string uid = MenuButtonViewModel.GetUid(invitation);
                    if (uids.Add(uid))
                    {
                        ChallengesViewModel challengeViewModel = null;
                        if (_gameButtonsUid.Contains(uid))
                        {
                            challengeViewModel = Items.FirstOrDefault(x => x.Uid == uid) as ChallengesViewModel;
                        }

                        if (challengeViewModel == null)
                        {
                            challengeViewModel = ChallengesViewModel.CreateInvitation(invitation);
                            challengeViewModel.ShowIcon = true;
                            Add(challengeViewModel);
                        }
                        else
                        {
                            challengeViewModel.Update(invitation);
                        }
                    }
                }
            }

            if (friends != null)
            {
                // count runs -1, -2, -3 over the first three friends and reaches -4 on the fourth,
                // which ends the loop. A friend skipped as a duplicate still uses up one step.
                var count = 0;
                foreach (var friend in friends)
                {
                    count--;
                    if (count < -3) //only show 3 friends
                    {
                        break;
                    }
                    
                    var uid = MenuButtonViewModel.GetUid(friend);
                    // uids.Add runs first, so a friend already shown is recorded and kept by
                    // RemoveItems but is not refreshed.
                    if (uids.Add(uid) && !_gameButtonsUid.Contains(uid))
                    {
                        var button = MenuButtonViewModel.CreateButtonViewModel(friend, count);
                        Add(button);
                    }
                }
            }

            RemoveItems(uids);
        }

        /// <summary>
        /// Uses only the first entry of savedGames, which must not be null. The title gets "s"
        /// unless Found is 1, and the button's action calls PlayOffline(true).
        /// </summary>
        public void Update(IEnumerable<SavedGame> savedGames)
        {
            var savedGame = savedGames.FirstOrDefault();
            if (savedGame != null && savedGame.Created.HasValue)
            {
                var button = new MenuButtonViewModel(GardariaResources.Current.GetString("game_saved_title", savedGame.Found, savedGame.Total, savedGame.Found != 1 ? "s" : ""),
                    savedGame.Created.Value.GetDurationText(), 
                    GardariaResources.Current.GetImageSource(GardariaResources.Images.MainMenuUntimedGameIcon), true, 
                    () => { TinyIoC.TinyIoCContainer.Current.Resolve<WordHubGameFlow>().PlayOffline(true); });

                if (Items.Count == 0)
                {
                    Add(button);
                }
                else
                {
                    // An existing button is replaced at slot 0 through SetItem, so it is not added
                    // a second time.
                    this[0] = button;
                }
            }
            else
            {
                // An empty set makes RemoveItems delete every button except one whose Uid is "i"
                // followed by NotDisplayed.
                RemoveItems(new HashSet<string>());
            }
        }

        /// <summary>
        /// Steps i back after each removal so the item that slides into that index is checked too.
        /// Among kept buttons, only the first with a given non-null Icon shows it. Example: kept
        /// icons A, B, A get ShowIcon true, true, false.
        /// </summary>
        void RemoveItems(HashSet<string> ids)
        {
            HashSet<string> imageSources = new HashSet<string>();
            for (int i = 0; i < Items.Count; i++)
            {
                if (!ids.Contains(Items[i].Uid) && Items[i].Uid != "i"+NotDisplayed)
                {
                    RemoveAt(i--);
                }
                else if (Items[i].Icon != null && !imageSources.Add(Items[i].Icon))
                {
                    Items[i].ShowIcon = false;
                }
                else
                {
                    Items[i].ShowIcon = true;
                }
            }
        }

        /// <summary>
        /// No opponent means MyTurn, and this is checked before IsCompleted. Otherwise a completed
        /// game goes to Completed, one with a round available to MyTurn, and the rest to TheirTurn.
        /// </summary>
        public static Sections GetGameState(GameInfo gameInfo)
        {
            if (gameInfo.Opponent == null)
            {
                return Sections.MyTurn;
            }
            else if (gameInfo.IsCompleted)
            {
                return Sections.Completed;
            }
            else if (gameInfo.NextRoundAvailable)
            {
                return Sections.MyTurn;
            }
            else
            {
                return Sections.TheirTurn;
            }
        }

        public static Sections GetGameState(InvitationInfo invitationInfo)
        {
            // An outgoing invitation goes to TheirTurn, an incoming one to Challenges.
            if (invitationInfo.Outgoing)
            {
                return Sections.TheirTurn;
            }
            else
            {
                return Sections.Challenges;
            }
        }

        public void ForceReload()
        {
            if (ObjectChanged != null)
            {
                ObjectChanged(this, new EventArgs());
            }
        }

        public class ButtonChangedEventArgs : EventArgs
        {
            public IButton Button { get; set; }

            public ButtonChangedEventArgs(IButton button)
            {
                Button = button;
            }
        }
    }
}
