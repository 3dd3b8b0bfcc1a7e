/*
 * Keeps game and player state for the client in step with the game server. Every player object
 * that comes back from a server call goes through AttachPlayerInfo. That method merges it into one
 * shared instance per id, either the signed-in player or a cached entry, and sets its game flags
 * from the three opponent maps that UpdateGames rebuilds. A player's flags therefore reflect the
 * game list as it stood when that player was last attached. Changes to single games are announced
 * through GameUpdated and a messenger message, and full refreshes through GamesUpdated. Points,
 * achievements and lookups that could not be sent are kept in storage counters until
 * UpdateCurrentPlayer manages to sync them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gardaria.Common.Responses;
using Gardaria.Connect;
using Gardaria.Connect.Responses;
using Gardaria.Core;
using Gardaria.Core.Events;
using Gardaria.Core.Messages;
using Gardaria.Data;
using Gardaria.Games.WordHub.Connect.Connect;
using Gardaria.Games.WordHub.Connect.Responses;
using Gardaria.Games.WordHub.Connect.WordHub.Responses;
using Gardaria.WordHub;
using TinyIoC;

namespace Gardaria
{
	public class GameManager
	{
		private Gaming _gameConnect;
		private WordHubGaming _wordHubGaming;
		private CacheManager _cacheManager;
		/// <summary>
		/// Set while a refresh started by UpdateGames is running, so that further throttled
		/// refreshes are dropped until it clears.
		/// </summary>
		private bool _gameUpdating;
		/// <summary>
		/// Starts at MinValue, so the first throttled UpdateGames is never blocked by the 10 second
		/// window.
		/// </summary>
		private DateTime _lastUpdateGames = DateTime.MinValue;
		/// <summary>
		/// Holds incoming invitations only, as opponent id to language; a null language is stored
		/// as an empty string.
		/// </summary>
		private readonly Dictionary<int, string> _invititations = new Dictionary<int, string>();
		/// <summary>
		/// Maps opponent id to game id for unfinished games whose next round is not yet available;
		/// if several games share an opponent, the last one listed wins.
		/// </summary>
		private readonly Dictionary<int, int> _opponentWaitingGames = new Dictionary<int, int>();
		private readonly Dictionary<int, int> _opponentActiveGames = new Dictionary<int, int>();

		private Gaming GameConnect
		{
			get { return _gameConnect ?? (_gameConnect = new Gaming()); }
		}

		private WordHubGaming WordHubGaming
		{
			get { return _wordHubGaming ?? (_wordHubGaming = new WordHubGaming()); }
		}

		private AuthorizationManager AuthorizationManager
		{
			get { return Infrastructure.AuthorizationManager; }
		}


		public event EventHandler<UpdateGameEventArgs> GameUpdated;

		public event EventHandler<UpdateGamesEventArgs> GamesUpdated;

		/// <summary>
		/// Only the cache is created here; the server clients are created on first use, and Clear
		/// replaces the cache.
		/// </summary>
		public GameManager()
		{
			_cacheManager = new CacheManager();
		}

		public async Task<WordHubGame> StartNewGame(int? opponentId, string lang)
		{
			// A null opponent asks for a random match instead of a game against a chosen player.
			return opponentId == null ? await WordHubGaming.StartRandomGame(lang) : await WordHubGaming.StartGame(opponentId.Value, lang);
		}

		public async Task<WordHubRound> StartNewRound(int gameId)
		{
			var response = await WordHubGaming.StartRound(gameId);
			// The opponent is merged and the event raised only for a non-null response without an
			// error; an error response is still returned for the caller to inspect.
			if (response != null && !response.IsError)
			{
				response.GameInfo.Opponent = AttachPlayerInfo(response.GameInfo.Opponent);
				OnGameUpdated(response.GameInfo);
			}
			return response;
		}

		public async Task GiveUp(int gameId)
		{
			// The server result is passed on as is; OnGameUpdated accepts null, skipping the
			// message but still raising GameUpdated.
			OnGameUpdated(await WordHubGaming.GiveUp(gameId));
		}

		public async Task<bool> Invite(PlayerInfo playerInfo, string lang)
		{
			var result = await GameConnect.Invite(playerInfo.Id, lang);
			// The invited flag is set only when the server accepts the invitation.
			if (result)
				playerInfo.IsInvited = true;
			return result;
		}

		private Task<PlayerInfo> UpdatePlayerInfo(PlayerInfo currentPlayerInfo)
		{
			// Only the points and statistics of the given object are sent; the server's version of
			// the player is returned.
			return GameConnect.Update(currentPlayerInfo.Points, currentPlayerInfo.Statistics);
		}

		public async Task<bool> RenewPlayerInfo(PlayerInfo playerInfo)
		{
			var renewedPlayerInfo = await GameConnect.GetPlayerInfo(playerInfo.Id);
			if (renewedPlayerInfo != null)
			{
				// For the signed-in player the fresh data goes through AuthorizationManager; any
				// other player's data is copied onto the passed object, so callers holding it see
				// the change.
				if (playerInfo.Me && renewedPlayerInfo is MyPlayerInfo)
					Infrastructure.AuthorizationManager.Update(renewedPlayerInfo as MyPlayerInfo);
				else
					playerInfo.Update(renewedPlayerInfo);
				return true;
			}
			return false;
		}

		public async Task<PlayerInfo> GetPlayerInfoById(int id)
		{
			return AttachPlayerInfo(await GameConnect.GetPlayerInfo(id));
		}

		public PlayerInfo AttachPlayerInfo(PlayerInfo updatedInfo)
		{
			// Players without a positive id are returned untouched: they are neither cached nor
			// given game flags.
			if (updatedInfo.Id <= 0)
				return updatedInfo;
			// The signed-in player always resolves to the AuthorizationManager instance and gets
			// no game flags.
			if (AuthorizationManager.CurrentPlayerInfo?.Id == updatedInfo.Id)
			{
				AuthorizationManager.CurrentPlayerInfo.Update(updatedInfo);
				return Infrastructure.AuthorizationManager.CurrentPlayerInfo;
			}

			// The first object seen for an id becomes the cached one, and later objects are merged
			// into it, so screens holding that instance see later updates.
			var cachedPlayerInfo = _cacheManager.Get<PlayerInfo>(updatedInfo.Id);
			if (cachedPlayerInfo == null)
			{
				_cacheManager.Add(updatedInfo.Id, updatedInfo);
				cachedPlayerInfo = updatedInfo;
			}
			else
				cachedPlayerInfo.Update(updatedInfo);

			UpdatePlayersGames(cachedPlayerInfo);

			return cachedPlayerInfo;
		}

		public async Task<IList<PlayerInfo>> GetLeaderboard(LeaderboardType leaderboardType, bool onlyFriends, bool showMe, int fromIndex = int.MaxValue, int count = 25)
		{
			// The "D" format sends the enum's number, for example ByPoints24h as "2"; aliased
			// names send the same number as their base value.
			var ranks = await GameConnect.GetTop(leaderboardType.ToString("D"), onlyFriends, showMe, fromIndex, count);
			if (ranks != null && !ranks.IsError)
			{
				var results = new List<PlayerInfo>();
				foreach (var topItem in ranks)
				{
					if (leaderboardType == LeaderboardType.ByRank && onlyFriends)
					{
						// A null ListRank counts as 0, which passes the check and sets FriendRank
						// to 0.
						if ((topItem.ListRank ?? default(int)) <= 3)
							topItem.FriendRank = topItem.ListRank ?? default(int);
					}

					results.Add(AttachPlayerInfo(topItem));
				}
				return results;
			}
			// Null means the request failed, which is distinct from an empty leaderboard.
			return null;
		}

		public async Task<ICollection<PlayerInfo>> GetPreviousPlayers()
		{
			var response = await GameConnect.GetRecent();
			if (response != null && !response.IsError)
			{
				var res = new List<PlayerInfo>();
				res.AddRange(response.Select(AttachPlayerInfo));
				return res;
			}
			// Null on failure, as in the other list requests.
			return null;
		}

		public async Task<ICollection<PlayerInfo>> FindFriends(string text)
		{
			var response = await GameConnect.Find(text);
			if (response != null && !response.IsError)
			{
				var res = new List<PlayerInfo>();
				res.AddRange(response.Select(AttachPlayerInfo));
				return res;
			}
			return null;
		}

		public async Task<GameInfo> GetGame(int id)
		{
			var game = await GameConnect.GetGame(id);
			if (game != null)
			{
				if (game.Opponent != null)
				{
					game.Opponent = AttachPlayerInfo(game.Opponent);
				}
				OnGameUpdated(game);
				return game;
			}
			return null;
		}

		public async Task<bool> RenewGame(GameInfo gameInfo)
		{
			// The parameter is rebound, so the caller's object is not modified; the fresh game
			// reaches listeners only through the update events.
			gameInfo = await GameConnect.GetGame(gameInfo.Id);
			if (gameInfo != null)
			{
				if (gameInfo.Opponent != null)
				{
					gameInfo.Opponent = AttachPlayerInfo(gameInfo.Opponent);
				}
				OnGameUpdated(gameInfo);
				return true;
			}
			return false;
		}

		public async Task DeclineInvitation(int opponentId)
		{
			var games = await GameConnect.DeclineInvitation(opponentId);
			// The cached opponent's flags are cleared at once rather than waiting for the next
			// game list.
			var playerInfo = _cacheManager.Get<PlayerInfo>(opponentId);
			if (playerInfo != null)
			{
				playerInfo.HasActiveGames = false;
				playerInfo.HasOnlyWaitingGames = false;
				playerInfo.InvitationLang = null;
			}
			// The refresh is started without awaiting it, so this method can complete before
			// GamesUpdated is raised; a non-null list skips the throttle.
			UpdateGames(games);
		}

		public async Task UpdateGames(GameInfos gameInfos = null)
		{
			if (AuthorizationManager.CurrentPlayerInfo == null)
				return;

			if (gameInfos == null)
			{
				// Only refreshes without data are throttled: one that starts 7 seconds after the
				// last one finished is dropped. Passed-in data is always processed.
				if (_gameUpdating || DateTime.Now - _lastUpdateGames < TimeSpan.FromSeconds(10))
					return;
			}
			_gameUpdating = true;
			ErrorTypes errorType = ErrorTypes.NoError;
			string errorMessage = null;
			// The lambda runs at once; ContinueWith runs whether or not it threw, so the flag is
			// always reset and the event always raised, and Unwrap makes the returned task wait
			// for the continuation's async body.
			await new Func<Task>(async () =>
			{
				if (gameInfos == null)
					gameInfos = await WordHubGaming.GetGames(0, 10);
				// A null response is treated as no connection. For an error response, the message
				// is passed on only for user errors, and a forced logout gets its own error type.
				if (gameInfos == null)
					errorType = ErrorTypes.NoInternet;
				else if (gameInfos.IsError)
				{
					if (gameInfos.IsUserError)
						errorMessage = gameInfos.ErrorMessage;
					if (gameInfos.IsForceLogout)
						errorType = ErrorTypes.ForceLogout;
					else
						errorType = ErrorTypes.Error;
				}

				// The maps are cleared even on error, so flags computed afterwards reflect only
				// this response.
				_invititations.Clear();
				if (gameInfos != null && gameInfos.Invitations != null)
				{
					foreach (var invitation in gameInfos.Invitations)
					{
						if (invitation.Outgoing)
							invitation.Opponent.IsInvited = true;
						else
							_invititations.Add(invitation.Opponent.Id, invitation.Lang ?? "");
						// Opponents are attached after their entry is recorded, so
						// UpdatePlayersGames sees it. The game maps are still empty at this point,
						// but opponents who also have a game are attached again in the loop below.
						invitation.Opponent = AttachPlayerInfo(invitation.Opponent);
					}
				}

				_opponentActiveGames.Clear();
				_opponentWaitingGames.Clear();
				if (gameInfos != null && gameInfos.Games != null)
				{
					foreach (var game in gameInfos.Games)
					{
						if (game.Opponent != null)
						{
							if (!game.IsCompleted)
							{
								if (!game.NextRoundAvailable)
									_opponentWaitingGames[game.Opponent.Id] = game.Id;
								else
									_opponentActiveGames[game.Opponent.Id] = game.Id;
							}

							game.Opponent = AttachPlayerInfo(game.Opponent);
						}
					}
				}
			})().ContinueWith(async task =>
			{
				// A thrown exception becomes a plain Error only if no more specific error was
				// already recorded.
				if (task.Exception != null && errorType == ErrorTypes.NoError)
					errorType = ErrorTypes.Error;
				try
				{
					// CheckResult may swap in the stored snapshot; if it throws, gameInfos keeps
					// its earlier value and the error type becomes Error.
					gameInfos = await CheckResult(gameInfos);
				}
				catch (Exception)
				{
					errorType = ErrorTypes.Error;
				}
				// The timestamp is taken at completion, so the 10 second window runs from the end
				// of the last refresh.
				_lastUpdateGames = DateTime.Now;
				_gameUpdating = false;
				AppEnvironment.PlayerData.UpdateLevelsStat(gameInfos?.LevelsStat);
				OnGamesUpdated(gameInfos, errorType, errorMessage);
			}).Unwrap();
		}

		/// <summary>
		/// A successful response with stats is stored as the latest snapshot, triggers the offline
		/// archive upload and flushes pending offline counters. Otherwise the stored snapshot is
		/// loaded, its saved game and level stats are dropped, and any fresh games and invitations
		/// are laid over it. If no snapshot exists, the input is returned unchanged; if the
		/// snapshot deserializes to null, null is returned.
		/// </summary>
		private async Task<GameInfos> CheckResult(GameInfos gameInfos)
		{
			var gameInfosWithStat = gameInfos as GameInfosWithStat;
			if (gameInfosWithStat != null && !gameInfos.IsError)
			{
				await Infrastructure.Storage.PutAsync("LatestGameInfos", Newtonsoft.Json.JsonConvert.SerializeObject(gameInfos));
				if (GameArchive.HasOfflineGameArchive)
				{
					if (await GameArchive.SendArchive())
					{
						// The saved game is rebuilt from the server's last untimed round stat only
						// after the archive upload succeeds; a missing stat clears it.
						var lastRoundStat = await WordHubGaming.GetLastRoundStat(true, AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang);
						if (lastRoundStat != null)
						{
							gameInfosWithStat.SavedGame = new SavedGame
							{
								Created = DateTime.UtcNow,
								Total = lastRoundStat.WordsTotal,
								Found = lastRoundStat.WordsFound?.Length ?? 0
							};
						}
						else
							gameInfosWithStat.SavedGame = null;
					}
				}
				// Passing zero sends no new points but flushes any stored offline points,
				// achievements and lookups.
				await UpdateCurrentPlayer(0);
			}
			else
			{
				var latestGameInfosJson = Infrastructure.Storage.Get("LatestGameInfos");
				if (!string.IsNullOrWhiteSpace(latestGameInfosJson))
				{
					var savedGameInfos = Newtonsoft.Json.JsonConvert.DeserializeObject<GameInfosWithStat>(latestGameInfosJson, new Newtonsoft.Json.JsonSerializerSettings()
						{
							NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
						});
					if (savedGameInfos != null)
					{
						savedGameInfos.SavedGame = null;
						savedGameInfos.LevelsStat = null;
						if (gameInfos != null)
						{
							savedGameInfos.Games = gameInfos.Games;
							savedGameInfos.Invitations = gameInfos.Invitations;
						}
					}
					gameInfos = savedGameInfos;
				}
			}
			gameInfosWithStat = gameInfos as GameInfosWithStat;
			// If no saved game with a creation time came back, the locally stored one that
			// SaveGame writes for the preferred language is used.
			if (gameInfosWithStat != null && (gameInfosWithStat.SavedGame == null || gameInfosWithStat.SavedGame.Created == null))
			{
				var savedGame = await Infrastructure.Storage.GetAsync<SavedGame>(StorageKeys.SavedGames(AppEnvironment.PlayerData.CurrentLanguage.PrefferedGameLang));
				if (savedGame != null)
					gameInfosWithStat.SavedGame = savedGame;
			}

			return gameInfos;
		}

		public async Task<WordHubFriends> GetFriends(string search = null, int page = 0, int count = 20, SocialNetworks socialNetwork = SocialNetworks.None, string token = null)
		{
			// An explicit token replaces only the token of its own network; the other network
			// keeps using the stored token.
			var googlePlusToken = socialNetwork == SocialNetworks.GooglePlus ? token : AuthorizationManager.GooglePlusToken;
			var facebookToken = socialNetwork == SocialNetworks.Facebook ? token : AuthorizationManager.FacebookToken;

			var friendsList = await WordHubGaming.GetFriends(search, page, count, facebookToken, googlePlusToken);

			var challengedAvatars = Infrastructure.Storage.Get("ChallengedAvatars", "");
			if (friendsList != null)
			{
				foreach (var wordHubFriend in friendsList)
				{
					wordHubFriend.Player = AttachPlayerInfo(wordHubFriend.Player);
					// Entries are stored as "|id|", so a list holding "|ab|" does not match the id
					// "b"; a friend already marked invited stays so.
					wordHubFriend.Player.IsInvited = wordHubFriend.Player.IsInvited || challengedAvatars.Contains("|" + wordHubFriend.GetAvatarUrl() + "|");
					wordHubFriend.Player.SocialNetwork = wordHubFriend.GetSocialNetwork();
				}
			}

			return friendsList;
		}

		public async Task<GameInfos> GetFinishedGames()
		{
			const int count = 100;
			var gameInfos = await GameConnect.GetGames(0, count);
			// Level stats are updated even on failure, when null is passed.
			AppEnvironment.PlayerData.UpdateLevelsStat(gameInfos?.LevelsStat);
			// Null is returned on error and also when there are no games at all.
			if (gameInfos != null && !gameInfos.IsError && gameInfos.Games.Count > 0)
				return gameInfos;
			return null;
		}

		public void Clear()
		{
			_opponentWaitingGames.Clear();
			_opponentActiveGames.Clear();
			_invititations.Clear();
			// A new cache means player objects returned earlier are no longer updated by
			// AttachPlayerInfo. The offline counters and the latest snapshot are kept.
			_cacheManager = new CacheManager();
			Infrastructure.Storage.Delete("GameManager_Games");
			Infrastructure.Storage.Delete("GameManager_Invites");
			Infrastructure.Storage.Delete("ChallengedAvatars");
		}

		/// <summary>
		/// Only one subscriber is held; subscribing again replaces it.
		/// </summary>
		private Action<ICollection<PlayerInfo>> _updateFriends;

		public async void AddFriend(PlayerInfo playerInfo)
		{
			// The flag is set before the server call and stays set whatever the server returns;
			// the callback receives the server's list.
			playerInfo.IsFriend = true;
			var updatedPlayerInfos = await GameConnect.AddFriend(playerInfo.Id);
			_updateFriends?.Invoke(updatedPlayerInfos);
		}

		public async void RemoveFriend(PlayerInfo playerInfo)
		{
			playerInfo.IsFriend = false;
			var updatedPlayerInfos = await GameConnect.RemoveFriend(playerInfo.Id);
			_updateFriends?.Invoke(updatedPlayerInfos);
		}

		public void Block(PlayerInfo playerInfo)
		{
			GameConnect.AddToBlackList(playerInfo.Id);
			// The flag is set right after the call is issued, without checking its result.
			playerInfo.IsBlocked = true;
		}

		public void Unblock(PlayerInfo playerInfo)
		{
			GameConnect.RemoveFromBlackList(playerInfo.Id);
			playerInfo.IsBlocked = false;
		}

		private void UpdatePlayersGames(PlayerInfo playerInfo)
		{
			// A waiting game alone gives both flags true; a waiting game plus an invitation gives
			// HasActiveGames true and HasOnlyWaitingGames false.
			playerInfo.HasActiveGames = _opponentActiveGames.ContainsKey(playerInfo.Id) || _opponentWaitingGames.ContainsKey(playerInfo.Id) || _invititations.ContainsKey(playerInfo.Id);
			playerInfo.HasOnlyWaitingGames = _opponentWaitingGames.ContainsKey(playerInfo.Id) && !_opponentActiveGames.ContainsKey(playerInfo.Id) && !_invititations.ContainsKey(playerInfo.Id);
			playerInfo.InvitationLang = _invititations.ContainsKey(playerInfo.Id) ? _invititations[playerInfo.Id] : null;
		}

		public async Task<bool> UpdateCurrentPlayer(int addPoints, Achievements addAchievements = Achievements.None, Statistics statistics = null)
		{
			// When a player is signed in, the stored offline values are merged with this call's
			// values and the total is sent. When no one is signed in, points go to a separate
			// counter and the result is always true. A passed-in Statistics object is modified.
			var currentPlayerInfo = Infrastructure.AuthorizationManager.CurrentPlayerInfo;
			var storage = Infrastructure.Storage;
			if (currentPlayerInfo != null)
			{
				addPoints = storage.GetInt("Offline_Points", 0) + addPoints;
				addAchievements = (Achievements)storage.GetInt("Offline_Achievements", 0) | addAchievements;
				if (statistics == null)
					statistics = new Statistics();
				statistics.NumWordsLookedUpInTfd = storage.GetInt("Offline_NumWordsLookedUpInTfd", 0) + statistics.NumWordsLookedUpInTfd;
				if (addPoints == 0 && addAchievements == Achievements.None && statistics.NumWordsLookedUpInTfd == 0)
					return true;
				// Points not yet counted by the server are removed to get the last confirmed
				// value: 120 local points with 20 offline gives 100.
				int oldPoints = currentPlayerInfo.Points - storage.GetInt("Offline_Points", 0);
				int oldLookups = (currentPlayerInfo.Statistics?.NumWordsLookedUpInTfd ?? 0) - storage.GetInt("Offline_NumWordsLookedUpInTfd", 0);
				if (await RenewPlayerInfo(currentPlayerInfo))
				{
					// If the server reports fewer points than the confirmed value, that value is
					// kept before the new total is added: 100 plus 25 gives 125.
					if (currentPlayerInfo.Points < oldPoints)
						currentPlayerInfo.Points = oldPoints;
					currentPlayerInfo.Points += addPoints;
					currentPlayerInfo.Statistics.NumWordsLookedUpInTfd += statistics.NumWordsLookedUpInTfd;
					currentPlayerInfo.Statistics.Achievements |= addAchievements;
					var updatedPlayerInfo = await UpdatePlayerInfo(currentPlayerInfo);
					if (updatedPlayerInfo != null)
					{
						currentPlayerInfo.Update(updatedPlayerInfo);
						storage.PutInt("Offline_Points", 0);
						storage.PutInt("Offline_Achievements", 0);
						storage.PutInt("Offline_NumWordsLookedUpInTfd", 0);
						return true;
					}
				}
				// Sync failed, so the totals not yet counted locally are applied and the whole
				// accumulated amount is written back as the offline values. The next call retries
				// with everything, not just this call's part.
				currentPlayerInfo.Points = Math.Max(currentPlayerInfo.Points, oldPoints + addPoints);
				currentPlayerInfo.Statistics.NumWordsLookedUpInTfd = Math.Max(currentPlayerInfo.Statistics.NumWordsLookedUpInTfd, oldLookups + statistics.NumWordsLookedUpInTfd);
				currentPlayerInfo.Statistics.Achievements |= addAchievements;

				// With 120 local points, a confirmed value of 100 and 25 to add, the local total
				// becomes 125 and 25 is stored, so the next call again derives 100.
				storage.PutInt("Offline_Points", addPoints);
				storage.PutInt("Offline_Achievements", (int)addAchievements);
				storage.PutInt("Offline_NumWordsLookedUpInTfd", statistics.NumWordsLookedUpInTfd);
				return false;
			}
			else
			{
				// Points earned before registering are only accumulated here.
				storage.PutInt("NotRegistred_Points", storage.GetInt("NotRegistred_Points", 0) + addPoints);
			}
			return true;
		}

		public int GetGameIdByOpponentId(int id)
		{
			// An active game takes priority over a waiting one; 0 means the opponent has no game
			// in progress.
			if (_opponentActiveGames.ContainsKey(id))
				return _opponentActiveGames[id];
			return _opponentWaitingGames.ContainsKey(id) ? _opponentWaitingGames[id] : 0;
		}

		public async Task<bool> RoundOver(int gameId, RoundResult roundData)
		{
			// Without round data nothing is sent to the server.
			if (roundData == null)
				return false;

			var result = await WordHubGaming.EndRound(gameId, roundData.RoundNumber, roundData, roundData.Lang);
			// Any non-null response counts as success; the signed-in player is updated from it
			// when the response includes the player.
			if (result != null)
			{
				var gameInfo = result.GameInfo;
				if (result.Player != null)
				{
					AuthorizationManager.Update(result.Player);
				}
				OnGameUpdated(gameInfo);
				return true;
			}
			return false;
		}

		private void OnGamesUpdated(GameInfos gameInfos, ErrorTypes errorType = ErrorTypes.NoError, string errorMessage = null)
		{
			// Success is reported exactly when no error type was recorded.
			GamesUpdated?.Invoke(this, new UpdateGamesEventArgs(gameInfos, errorType == ErrorTypes.NoError, errorType, errorMessage));
		}

		private void OnGameUpdated(GameInfo gameInfo)
		{
			// The messenger message needs a game id, so it is skipped for null, while GameUpdated
			// is raised either way.
			if (gameInfo != null)
				TinyIoCContainer.Messenger.PublishAsync(new GameChangedMessage(this, gameInfo.Id, gameInfo));
			GameUpdated?.Invoke(this, new UpdateGameEventArgs(gameInfo));
		}

		public void SubscribeFriendListChanged(Action<ICollection<PlayerInfo>> updateFriends)
		{
			_updateFriends = updateFriends;
		}

		public void UnsubscribeFriendListChanged()
		{
			_updateFriends = null;
		}

		public void SaveGame(SeedWord seedWord, RoundResult roundResult, bool isUntimed, int elapsedSecond, bool finished)
		{
			// An untimed game left unfinished stores a progress snapshot for its language, which
			// CheckResult uses as a fallback; finished or untimed games are archived, and a timed
			// game left unfinished is not stored at all.
			if (isUntimed && !finished)
				Infrastructure.Storage.Put(StorageKeys.SavedGames(roundResult.Lang), new SavedGame
					{
						Created = DateTime.UtcNow,
						Found = roundResult.FoundWords.Count,
						Total = seedWord.Answers.Length
					});
			if (isUntimed || finished)
				GameArchive.Add(seedWord, roundResult.FoundWords.ToArray(), elapsedSecond, isUntimed, finished, roundResult.Lang);
		}

		public Task<RatingChanges> GetRating()
		{
			return GameConnect.GetRatingChanges();
		}

		public async Task<RoundResult> GetOfflineGame(bool isUntimed, string lang)
		{
			// Server stats are requested only for a signed-in player; otherwise the locally stored
			// result for the language is used, with a blank language set to "en".
			var offlineResult = Infrastructure.AuthorizationManager.CurrentPlayerInfo != null ? await WordHubGaming.GetLastRoundStat(isUntimed, lang) : null;
			if (offlineResult == null || offlineResult.WordsFound == null)
			{
				var storedResult = Infrastructure.Storage.Get<RoundResult>(StorageKeys.RoundResult(lang));
				if (storedResult != null && String.IsNullOrWhiteSpace(storedResult.Lang))
					storedResult.Lang = "en";
				return storedResult;
			}
			var savedSeedWord = Infrastructure.Storage.Get<SeedWord>(StorageKeys.SeedWord(lang));
			// The seed word is stored again, without answers, whenever the stored one differs from
			// the server's seed.
			if (savedSeedWord == null || savedSeedWord.Word != offlineResult.Seed)
				Infrastructure.Storage.Put(StorageKeys.SeedWord(lang), new SeedWord(offlineResult.Seed, null));
			// Found words are scored in tiers by share of the total: with 30 found out of 30, the
			// tiers are 9, 19 and 2, for a score of 9 + 38 + 6 = 53.
			var mediumScore = (int)Math.Floor(Math.Min(offlineResult.WordsFound.Length, offlineResult.WordsTotal * 0.33333));
			var longScore = (int)Math.Floor(Math.Min(offlineResult.WordsFound.Length - mediumScore, offlineResult.WordsTotal * 0.66666));
			var advancedScore = (int)Math.Floor((double)Math.Min(offlineResult.WordsFound.Length - longScore - mediumScore, offlineResult.WordsTotal));
			return new RoundResult
				{
					FoundWords = new System.Collections.ObjectModel.ObservableCollection<string>(offlineResult.WordsFound),
					RoundNumber = 0,
					Score = mediumScore + longScore * 2 + advancedScore * 3,
					Lang = offlineResult.Lang
				};
		}
		
		private OfflineGameArchive _offlineGameArchive;

		private OfflineGameArchive GameArchive
		{
			get
			{
				if (_offlineGameArchive == null)
					_offlineGameArchive = new OfflineGameArchive();
				return _offlineGameArchive;
			}
		}

		public class InviteResult
		{
			public GameInfo GameInfo { get; set; }
			public PlayerInfo PlayerInfo { get; set; }

			public bool StartNewGame { get; set; }
		}

		/// <summary>
		/// Aliases share values: Rating and Total equal ByRank, Points and Monthly equal ByPoints,
		/// Daily equals ByPoints24h and Weekly equals ByPoints14d.
		/// </summary>
		public enum LeaderboardType
		{
			ByRank,
			ByPoints,
			ByPoints24h,
			ByPoints14d,
			Rating = ByRank,
			Points = ByPoints,
			Total = ByRank,
			Daily = ByPoints24h,
			Weekly = ByPoints14d,
			Monthly = ByPoints
		}

		public void FriendInvited(string uniqueId)
		{
			var challengedAvatars = Infrastructure.Storage.Get("ChallengedAvatars", "");
			// An id is appended only once, wrapped in pipes, for GetFriends to match; Clear
			// deletes the whole list.
			if (challengedAvatars.Contains("|" + uniqueId + "|"))
				return;
			challengedAvatars += "|" + uniqueId + "|";
			Infrastructure.Storage.Put("ChallengedAvatars", challengedAvatars);
		}
	}
}
