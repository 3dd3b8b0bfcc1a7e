/*
 * Keeps the signed-in player for the app: it signs in by login and password, social token or
 * stored token, restores and ends sessions, and holds the player record both in memory and in
 * Storage. Each sign-in path builds an AuthorizationStatus and hands it to SignInCompleted, which
 * sets the token on BaseConnect, registers for push if that is not yet done, and publishes
 * SignInCompletedMessage. Sign-out paths end in SignOutCompleted, which removes push registration
 * and publishes SignOutCompletedMessage. Subclasses supply the device side: social sign-in and
 * sign-out, social session restore and push tokens. Server calls go through a lazily built
 * Authorization object, whose first use also subscribes to BaseConnect.RequestCompleted.
 */
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using static Gardaria.Core.Infrastructure;
using Gardaria.Core.Messages;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TinyIoC;


namespace Gardaria.Core
{
	/// <summary>
	/// Bindings learn of CurrentPlayerInfo changes through PropertyChanged, and other code learns
	/// of them through CurrentPlayerUpdated messages on the messenger.
	/// </summary>
	public abstract class AuthorizationManager : INotifyPropertyChanged
	{
		/// <summary>
		/// The subclass gets the device push token and passes it to onComplete;
		/// RegisterPushNotification supplies a callback that sends it to the server.
		/// </summary>
		protected abstract void GetTokenForPushNotificationOnDevice (Action<string> onComplete);
		public event EventHandler<EventArgs> SignInStarted;

		private Authorization _authorization;
		protected Authorization Authorization
		{
			get
			{
				// The RequestCompleted handler is attached in the same step that creates the
				// object, so it is attached once per manager and only after the first use of
				// Authorization.
				if (_authorization == null)
				{
					_authorization = new Authorization();
					BaseConnect.RequestCompleted += BaseConnect_RequestCompleted;
				}
				return _authorization;
			}
		}

		private MyPlayerInfo _currentPlayerInfo;

		public MyPlayerInfo CurrentPlayerInfo
		{
			get
			{
				
				// Loaded on first read. A record under the old key is migrated: it is converted
				// from PlayerInfo, saved under the current key and the old key deleted, so later
				// reads take the else branch.
				if(_currentPlayerInfo == null) {
               if (Storage.HasKey(StorageKeys.OldCurrentPlayer)) {
                  _currentPlayerInfo = MyPlayerInfo.Create(Storage.Get<PlayerInfo>(StorageKeys.OldCurrentPlayer));
                  Storage.Put(StorageKeys.CurrentPlayer, _currentPlayerInfo);
                  Storage.Delete(StorageKeys.OldCurrentPlayer);
               }
               else {
                  // Can still be null when nothing is stored, in which case the next read tries
                  // Storage again.
                  _currentPlayerInfo = Storage.Get<MyPlayerInfo>(StorageKeys.CurrentPlayer);
               }
				}
				return _currentPlayerInfo;
			}
			private set
			{
				// Setting the same value again is ignored, so nothing is saved, notified or
				// published.
				if (_currentPlayerInfo == value)
					return;

				Storage.Put(StorageKeys.CurrentPlayer, value);
				_currentPlayerInfo = value;
				OnPropertyChanged();
				
				TinyIoCContainer.Messenger.PublishAsync(new CurrentPlayerUpdated(this));
			}
		}

		public abstract void SignInOnDevice (SocialNetworks socialNetwork, Func<SocialNetworks, string, Task> onCompleteHandler = null, bool forceReconnect = true);
		protected abstract void SignOutOnDevice (SocialNetworks socialNetwork);
		protected abstract void RestoreSocialSessionOnDevice (SocialNetworks socialNetwork, bool silentMode = false);

		/// <summary>
		/// Outcome passed to SignInCompleted and carried in SignInCompletedMessage. NoInternet
		/// means the server gave back no player object; Error and IsUserError come from a player
		/// whose Id is not positive; Restored marks a session brought back by RestoreActiveSession;
		/// Token is what BaseConnect is set up with, null on failure.
		/// </summary>
		public class AuthorizationStatus
		{
			public bool Success { get; set; }
			public bool Restored { get; set; }
			public bool NoInternet { get; set; }
			public string Error { get; set; }
			public bool IsUserError { get; set; }
			public string Token { get; set; }
		}

		public class NewAchievementsEventArgs : EventArgs
		{
			public NewAchievementsEventArgs (Achievements achievements)
			{
				this.Achievements = achievements;
			}
			public Achievements Achievements
			{
				get; private set;
			}
		}
		public event EventHandler<NewAchievementsEventArgs> NewAchievementsReceived;

		/// <summary>
		/// Merges a newer player record into the current one. New achievements are the flags set in
		/// the incoming record but not in the old one, e.g. old 0101 and new 0111 give 0010; they
		/// are worked out before CurrentPlayerInfo.Update overwrites the old flags, and the event
		/// fires only after the merged record is saved and published. Nothing happens when either
		/// record is null, which covers a failed GetUser call.
		/// </summary>
		public void Update(MyPlayerInfo playerInfo)
		{
			if (CurrentPlayerInfo == null || playerInfo == null)
				return;

			// Stays None when the old record has no Statistics, so the first statistics to arrive
			// raise no event.
			Achievements newAchievements = Achievements.None;

			if (CurrentPlayerInfo.Statistics != null)
			{
				Achievements oldAchievements = CurrentPlayerInfo.Statistics.Achievements;
				if (playerInfo.Statistics != null && playerInfo.Statistics.Achievements != oldAchievements)
					newAchievements = playerInfo.Statistics.Achievements & ~oldAchievements;
			}
			CurrentPlayerInfo.Update(playerInfo);
			Storage.Put(StorageKeys.CurrentPlayer, CurrentPlayerInfo);
			TinyIoCContainer.Messenger.PublishAsync(new CurrentPlayerUpdated(this));

			//check for new achievements
			if (newAchievements != Achievements.None && NewAchievementsReceived != null)
				NewAchievementsReceived(this, new NewAchievementsEventArgs(newAchievements));
		}

		/// <summary>
		/// Runs after each BaseConnect request once Authorization exists. A server-forced logout
		/// signs out first; then, whenever a response arrived, a token whose logout failed during
		/// SignOut is sent again, and its key is cleared only when that logout succeeds.
		/// </summary>
		private async void BaseConnect_RequestCompleted(object sender, Gardaria.Connect.Connect.RequestCompletedEventArgs e)
		{
			if (e.ForceLogout)
				await SignOut(forceLogout: true);

			if(e.HasResponse && Storage.HasKey("Token_To_Logout")) {
				if(await ForceLogout(Storage.Get("Token_To_Logout"))) {
					Storage.Delete("Token_To_Logout");
				}
			}
		}

		/// <summary>
		/// Announces the start, then lets the subclass do the social sign-in; SignInSocialNetwork
		/// is the callback that trades the social token for a server session.
		/// </summary>
		public void SignIn(SocialNetworks socialNetwork) {
			if (SignInStarted != null)
				SignInStarted(this, EventArgs.Empty);

			SignInOnDevice(socialNetwork, SignInSocialNetwork);
		}

		public async Task SignInSocialNetwork(SocialNetworks socialNetwork, string token)
		{
			AuthorizationStatus status = null;

			// A blank token means the social sign-in gave nothing, reported as a plain failure
			// without NoInternet.
			if(!string.IsNullOrWhiteSpace(token)) {
				status = await SignIn(socialNetwork, socialToken: token);
				status = status ?? new AuthorizationStatus { Success = false, NoInternet = true } ;
			}
			else {
				status = new AuthorizationStatus { Success = false };
			}

			SignInCompleted(status);
		}

      public async Task<bool> SignIn(string login, string password)
      {
         if (SignInStarted != null)
            SignInStarted(this, EventArgs.Empty);

         AuthorizationStatus status = await SignIn(SocialNetworks.None, login, password);
         SignInCompleted(status);
         return status.Success;
      }

		/// <summary>
		/// Signs in with a token the app already holds. GetUser checks it; on success the token and
		/// network are written into the player before it becomes current. Success is judged by
		/// whether any player is current afterwards, and a non-blank error passed in is reported as
		/// a user error.
		/// </summary>
		public async Task SignInByToken(SocialNetworks socialNetwork, string token, string error)
		{
			if (SignInStarted != null)
				SignInStarted(this, EventArgs.Empty);
			
			if(!string.IsNullOrWhiteSpace(token)) {
				MyPlayerInfo playerInfo = await Authorization.GetUser(token);
				if (playerInfo != null) {
					playerInfo.Token = token;
					playerInfo.SocialNetwork = socialNetwork;
					SendLevelStat(token);
					CurrentPlayerInfo = playerInfo;

					if (!Storage.GetBool("Push_Registered", false))
						RegisterPushNotification();
				}
			}

			AuthorizationStatus status = new AuthorizationStatus { Success = this.CurrentPlayerInfo != null, Error = error, IsUserError = !string.IsNullOrWhiteSpace(error), Token = CurrentPlayerInfo?.Token };
			SignInCompleted(status);
		}

      /// <summary>
      /// Shared by the credential sign-ins. A network not listed in the switch leaves playerInfo
      /// null and is reported as NoInternet. An Id above zero counts as success; a null player
      /// means no response, and a non-positive Id carries the server's error message.
      /// </summary>
      private async Task<AuthorizationStatus> SignIn(SocialNetworks socialNetwork, string login = null, string password = null, string socialToken = null)
		{
			MyPlayerInfo playerInfo = null;
			AuthorizationStatus status = new AuthorizationStatus();

			switch (socialNetwork)
			{
			case SocialNetworks.Facebook:
				playerInfo = await Authorization.FacebookLogin(socialToken);
				break;
			case SocialNetworks.GooglePlus:
				playerInfo = await Authorization.GoogleLogin(socialToken);
				break;
			case SocialNetworks.None:
				playerInfo = await Authorization.Login(login, password);
				break;
			}

			if (playerInfo != null && playerInfo.Id > 0)
			{
				playerInfo.SocialNetwork = socialNetwork;
				SendLevelStat(playerInfo.Token);
				CurrentPlayerInfo = playerInfo;
				status.Token = playerInfo.Token;
				status.Success = true;
			}
			else
			{
				status.Success = false;
				if (playerInfo == null) {
					status.NoInternet = true;
				}
				else {
					status.Error = playerInfo.ErrorMessage;
					status.IsUserError = playerInfo.IsUserError;
				}
			}

			return status;
		}

      /// <summary>
      /// Null means no response, an Id at or below zero carries the server error, otherwise the new
      /// player becomes current. The return value is whether any player is current after the call,
      /// not status.Success.
      /// </summary>
      public async Task<bool> RegisterAsync(string name, string login, string password)
		{
			AuthorizationStatus status = new AuthorizationStatus();

			if (SignInStarted != null)
				SignInStarted(this, EventArgs.Empty);

			MyPlayerInfo playerInfo = await Authorization.Register(login, password, name);
			if(playerInfo == null) {
				status.Success = false;
				status.NoInternet = true;
			}
			else if(playerInfo.Id <= 0) {
				status.Success = false;
				status.Error = playerInfo.ErrorMessage;
				status.IsUserError = playerInfo.IsUserError;
			}
			else {
				status.Success = true;
				status.Token = playerInfo.Token;
				SendLevelStat(playerInfo.Token);
				CurrentPlayerInfo = playerInfo;
			}

			SignInCompleted(status);
         return CurrentPlayerInfo != null;
		}

		/// <summary>
		/// Does nothing on devices that cannot register. The token is sent only when it differs
		/// from the last one stored; on success the flag and token are saved, so later sign-ins
		/// skip registration and SignOutCompleted knows to unregister.
		/// </summary>
		public void RegisterPushNotification()
		{
			if (!CanRegisterPushNotificationOnDevice)
				return;

			GetTokenForPushNotificationOnDevice(async token =>
				{
					if (token != null && token != Storage.Get("Push_Token"))
					{
						bool success = await Authorization.RegisterPushNotification(token);
						if (success)
						{
							Storage.PutBool("Push_Registered", true);
							Storage.Put("Push_Token", token);
						}
						else {
							Storage.Delete("LatestPushRegistredVersion");
						}

						AppEnvironment.Current.ApplicationSettings.PushRegistered = success;
					}
				});
		}

		public string FacebookToken { get; set; }
		public string GooglePlusToken { get; set; }

		/// <summary>
		/// Refreshes the saved player when it has a token; if GetUser fails, the saved data is
		/// still made current. Social sessions are restored for the network the player used and, in
		/// silent mode, for any other network marked authorized in Storage. Ends as a sign-out when
		/// no player remains, otherwise as a restored sign-in.
		/// </summary>
		public async Task RestoreActiveSession(MyPlayerInfo playerInfo)
		{
			if (playerInfo?.Token != null)
			{
				MyPlayerInfo info = await Authorization.GetUser(playerInfo.Token);
				if(info != null)
					playerInfo.Update(info);

				CurrentPlayerInfo = playerInfo;
			}

			if (CurrentPlayerInfo != null)
			{
				if (CurrentPlayerInfo?.SocialNetwork == SocialNetworks.Facebook || Storage.GetBool("FacebookAuthorized", false))
					RestoreSocialSessionOnDevice(SocialNetworks.Facebook, CurrentPlayerInfo?.SocialNetwork != SocialNetworks.Facebook);

				if (CurrentPlayerInfo?.SocialNetwork == SocialNetworks.GooglePlus || Storage.GetBool("GooglePlusAuthorized", false))
					RestoreSocialSessionOnDevice(SocialNetworks.GooglePlus, CurrentPlayerInfo?.SocialNetwork != SocialNetworks.GooglePlus);
			}
			if (CurrentPlayerInfo == null)
				SignOutCompleted();
			else
			{
				AuthorizationStatus status = new AuthorizationStatus { Success = true, Restored = true, Token = CurrentPlayerInfo.Token };
				SignInCompleted(status);
			}
		}

		/// <summary>
		/// Falls back to the token BaseConnect currently holds.
		/// </summary>
		public Task<bool> ForceLogout(string token = null) {
			return Authorization.Logout(token ?? BaseConnect.UserToken);
		}

		/// <summary>
		/// The server logout comes first; if it fails the token is stored so the RequestCompleted
		/// handler retries it after a later response. Device sign-out uses the player's network
		/// before the player is cleared. The finally block makes sure the sign-out message is
		/// published even if a step throws.
		/// </summary>
		public async Task SignOut(bool forceLogout = false)
		{
         try {
            if(!string.IsNullOrWhiteSpace(BaseConnect.UserToken)) {
               if(!await ForceLogout()) {
                  Storage.Put("Token_To_Logout", BaseConnect.UserToken);
               }
            }

            if (CurrentPlayerInfo != null)
               SignOutOnDevice(CurrentPlayerInfo.SocialNetwork);

            CurrentPlayerInfo = null;
            BaseConnect.Setup(null);
         }
         finally {
            SignOutCompleted(forceLogout);
         }
		}

		/// <summary>
		/// Runs for failures too, in which case BaseConnect is set up with a null token. Setup
		/// comes before any server call made here. For restored sessions the user is fetched once
		/// more and merged through Update before the message goes out.
		/// </summary>
		private async void SignInCompleted (AuthorizationStatus status)
		{
			BaseConnect.Setup(status.Token);

			if (!Storage.GetBool("Push_Registered", false))
				RegisterPushNotification();

			if (status.Restored)
				Update(await Authorization.GetUser(null));

			TinyIoCContainer.Messenger.Publish(new SignInCompletedMessage(this, status));
		}

		/// <summary>
		/// forceLogout stays null when the call comes from a restore that found no player, which
		/// lets listeners tell it apart from SignOut. Language-specific data is deleted for every
		/// available language.
		/// </summary>
		private void SignOutCompleted(bool? forceLogout = null) {
			if (Storage.GetBool("Push_Registered", false))
			{
				RemovePushNotifications();
				Storage.PutBool("Push_Registered", false);
				Storage.Delete("Push_Token");
			}

			foreach(var lang in AppEnvironment.AvailableLanguages) {
				Storage.Delete(StorageKeys.LanguageSpecific(lang, false));
			}

			TinyIoCContainer.Messenger.Publish(new SignOutCompletedMessage(this, forceLogout));
		}
      
      /// <summary>
      /// submits the InAppPurchase
      /// </summary>
      /// <returns>the updated player info, or null on failure</returns>
      public async Task<MyPlayerInfo> SubmitInAppPurchase(Purchases.InAppReceipt inAppReceipt)
      {
         // Only a result without an error is returned; CurrentPlayerInfo is left unchanged here.
         MyPlayerInfo info = await Authorization.SubmitInAppPurchases(inAppReceipt.Sku, AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang, inAppReceipt.Receipt, inAppReceipt.Data);
         if (info != null && !info.IsError) {
            return info;
         }
         return null;
      }

		public async void RegisterSharing(SocialNetworks socialNetwork)
		{
			MyPlayerInfo.ShareStatuses? shareStatuses = await Authorization.RegisterSharing(socialNetwork);
			// The new share status is saved through Update before the server record is fetched.
			if (CurrentPlayerInfo != null && shareStatuses.HasValue)
			{
				CurrentPlayerInfo.ShareStatus = shareStatuses.Value;
				Update(CurrentPlayerInfo);
				// A first share earns coins on the server, so the balance is fetched again.
				Update(await Authorization.GetUser(null));
			}
		}

		public async Task BuyProForCoins ()
		{
			MyPlayerInfo info = await Authorization.BuyForCoins();
			if(info != null && !info.IsError) {
				Update(info);
			}
		}

		public async Task<bool> SetPrefferedLang(string lang)
		{
			if (CurrentPlayerInfo == null)
				return false;

			string langFromServer = await Authorization.SetPrefferedLang(lang);
			// Succeeds only if the server echoes the same language, ignoring case: asking for "de"
			// and getting "DE" counts.
			if (langFromServer == null || !langFromServer.Equals(lang, StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}

         CurrentPlayerInfo.PreferredGameLang = lang;
			Update(await Authorization.GetUser(null));

			return true;
		}

		/// <summary>
		/// Sends at most once an hour while the trial is on: a call at 10:00 UTC followed by one at
		/// 10:30 sends nothing the second time, but one at 11:01 sends again. With no stored time
		/// the MinValue default lets the first call through. The request is not awaited.
		/// </summary>
		public void RegTrial ()
		{
			if(AppEnvironment.PlayerData.TrialOn) {
				if(Storage.GetDateTime(StorageKeys.LastRegTrial, DateTime.MinValue) < DateTime.UtcNow.AddHours(-1)) {
					Authorization.RegTrial();
					Storage.PutDateTime(StorageKeys.LastRegTrial, DateTime.UtcNow);
				}
			}
		}

		public async Task SetTrial(bool turnOn)
		{
			MyPlayerInfo info = await Authorization.SetTrial(turnOn);
			if (info != null && !info.IsError)
			{
				Update(info);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// trigger INotifyPropertyChanged event with the property name
		/// </summary>
		/// <param name="propertyName">Property name</param>
		protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			if (this.PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		bool _commitingCoins;
		/// <summary>
		/// Sends coins spent offline, counted under a per-player key. With no player there is
		/// nothing to commit, so it returns true; an overlapping call, a zero count or a negative
		/// SpendCoins result returns false.
		/// </summary>
		public async Task<bool> CommitCoins() {
			if(Infrastructure.AuthorizationManager.CurrentPlayerInfo == null) {
				return true;
			}

			if (_commitingCoins)
				return false;
			_commitingCoins = true;

			string key = string.Format(StorageKeys.UncommittedCoins, Infrastructure.AuthorizationManager.CurrentPlayerInfo.Id);
			int unconmmittedCoins = Storage.GetInt(key);

			if(unconmmittedCoins > 0) {
				// Stamped before the request, so the attempt time is kept even when it fails.
				Storage.PutDateTime(StorageKeys.LastCoinsCommit, DateTime.UtcNow);
				var newCoins = await Authorization.SpendCoins(unconmmittedCoins);
				if(newCoins >= 0) {
					// The key is read again and only the amount sent is subtracted, so coins added
					// while the request ran stay for the next commit.
					Storage.PutInt(key, Storage.GetInt(key) - unconmmittedCoins);
					Infrastructure.AuthorizationManager.CurrentPlayerInfo.Coins = newCoins;
               this.Update(Infrastructure.AuthorizationManager.CurrentPlayerInfo);
					_commitingCoins = false;
					return true;
				}
			}
			//else don't check it, no need if we didn't spend them locally

			_commitingCoins = false;
			return false;
		}

		/// <summary>
		/// Levels is indexed from zero while CurrentLevel starts at one, and a missing level entry
		/// counts as zero games and words.
		/// </summary>
		private void SendLevelStat(string token)
		{
			PlayerData.LanguageSpecific dataLang = AppEnvironment.PlayerData.CurrentLanguage;
         int currentLevel = dataLang.CurrentLevel;
			int untimedGames = dataLang.Levels[currentLevel - 1]?.UntimedGamesPlayed ?? 0;
			int timedGames = dataLang.Levels[currentLevel - 1]?.TimedGamesPlayed ?? 0;
			int untimedWords = dataLang.Levels[currentLevel - 1]?.UntimedWordsFound ?? 0;
			int timedWords = dataLang.Levels[currentLevel - 1]?.TimedWordsFound ?? 0;
         var gameLang = dataLang.PrefferedGameLang;
			Authorization.SetLevelStat(token, gameLang, currentLevel, untimedGames, untimedWords, timedGames, timedWords);
		}

      protected abstract void RemovePushNotifications();

      public abstract bool CanRegisterPushNotificationOnDevice { get; }
	}
}
