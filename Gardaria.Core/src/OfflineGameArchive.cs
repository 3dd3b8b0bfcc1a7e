/*
 * Keeps games played without a server connection in Storage and uploads them later. Add merges a
 * game into the stored list under a static semaphore, then starts an upload in the background;
 * SendArchive takes the same semaphore, so adding and sending never overlap. Games are sent in
 * list order and removed as each succeeds; the first failure stops the run and leaves the rest
 * stored.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Gardaria.WordHub;
using Gardaria.Core;
using System.Runtime.Serialization;
using Gardaria.Games.WordHub.Connect;
using static Gardaria.Core.Infrastructure;
using TinyIoC;

namespace Gardaria.Core
{
	public class OfflineGameArchive
	{
		[DataContract(Namespace="Gardaria")]
		public class OfflineGame
		{
			[DataMember]
			public string SeedWord { get; set;}
			[DataMember]
			public int ElapsedTime { get; set;}
			[DataMember]
			public string[] FoundWords { get; set;}
			[DataMember]
			public bool IsUntimed { get; set;}
			[DataMember]
			public bool Finished { get; set;}
			[DataMember]
			public int Answers { get; set;}
			[DataMember]
			public string Lang { get; set; }
		}

		/// <summary>
		/// Static, so every instance shares it; Add blocks on it while SendArchive awaits it.
		/// </summary>
		private static readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);

		public OfflineGameArchive()
		{
		}

		public void Add(SeedWord seedWord, string[] foundWords, int elapsedSecond, bool isUntimed, bool finished, string lang)
		{
			sendLock.Wait();
			try
			{
				List<OfflineGame> archive = Storage.Get("OfflineGameArchive", new List<OfflineGame>());

				OfflineGame offlineGame = null;
				for (int i = 0; i < archive.Count; i++)
				{
					// An unfinished entry with the same seed word and mode is resumed, and a
					// stored null language matches "en". It moves to the front and its elapsed
					// time adds up, e.g. 120 stored plus 45 gives 165, while the found words are
					// replaced.
					if (!archive[i].Finished && archive[i].IsUntimed == isUntimed && archive[i].SeedWord == seedWord.Word)
					{
						if (archive[i].Lang == lang || (archive[i].Lang == null && lang == "en"))
						{
							offlineGame = archive[i];
							archive.RemoveAt(i);
							break;
						}
					}
				}
		
				offlineGame = offlineGame ?? new OfflineGame(){ Lang = lang };
				offlineGame.Finished = finished;
				offlineGame.IsUntimed = isUntimed;
				offlineGame.SeedWord = seedWord.Word;
				offlineGame.FoundWords = foundWords;
				offlineGame.ElapsedTime += elapsedSecond;
				offlineGame.Answers = seedWord.Answers.Length;
				offlineGame.Lang = offlineGame.Lang ?? lang;
				archive.Insert(0, offlineGame);

				Storage.Put("OfflineGameArchive", archive);
				Storage.PutBool("HasOfflineGameArchive", true);
			}
			finally
			{
				sendLock.Release();
			}

			// Not awaited, so Add returns before anything is sent.
			Task.Run(() =>
				{ return SendArchive(); });
		}

		public async Task<bool> SendArchive()
		{
			await sendLock.WaitAsync().ConfigureAwait(false);
			try
			{
				var archive = Storage.Get<List<OfflineGame>>("OfflineGameArchive", null);
				return await Task.Run(() => SendArchive(archive)).ConfigureAwait(false);
			}
			finally
			{
				sendLock.Release();
			}
		}

		private async Task<bool> SendArchive(List<OfflineGame> archive)
		{
			// Returns true only when the whole list was sent; a null or empty list returns false.
			if (archive == null || archive.Count == 0)
				return false;

			for (int i = 0; i < archive.Count; i++)
			{
				if (string.IsNullOrEmpty(archive[i].SeedWord)) {
					// Entries with no seed word are dropped unsent; the i-- keeps the index on the
					// next entry.
					archive.RemoveAt(i--);
					continue;
				}
				if (!await TinyIoCContainer.Current.Resolve<Gardaria.Games.WordHub.Connect.Connect.WordHubGaming>().EndOfflineGame(archive[i].SeedWord, TimeSpan.FromSeconds(archive[i].ElapsedTime), archive[i].FoundWords, archive[i].Answers, archive[i].IsUntimed, archive[i].Finished, archive[i].Lang ?? "en"))
				{
					// this break will save only unsent offlines
					break;
				}

				archive.RemoveAt(i--);
			}
			if (archive.Count == 0)
			{
				await Storage.DeleteAsync("OfflineGameArchive");
				Storage.PutBool("HasOfflineGameArchive", false);
				return true;
			}
			else {
				await Storage.PutAsync("OfflineGameArchive", archive);
				Storage.PutBool("HasOfflineGameArchive", true);
				return false;
			}
		}

		public bool HasOfflineGameArchive
		{
			get{
				return Storage.GetBool("HasOfflineGameArchive", false);
			}
		}
	}
}
