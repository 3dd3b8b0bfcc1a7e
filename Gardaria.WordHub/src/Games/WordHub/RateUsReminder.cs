/*
 * Decides when to ask the player to rate the app, and records the answer. GameOver runs after each
 * game: it loads the stored RateUsReminderData, starts a fresh record when the app version
 * changed, counts the game, saves, and then applies the checks that decide whether to prompt.
 * ShowReminder shows a four-button message and writes the answer back under the same storage key.
 * It then opens the rating or feedback flow when one of those was picked. Both methods read and
 * write the same stored record, so it carries state between games and app runs.
 */
using System;
using System.Runtime.Serialization;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.CommonShared;
using Gardaria.WordHub;
using Gardaria.WordHub.Common;
using TinyIoC;

namespace Gardaria.Games.WordHub
{
    public class RateUsReminder
    {
        /// <summary>
        /// With zero days, the date check in GameOver passes as soon as the postponement is
        /// recorded, so only the game count delays the next prompt.
        /// </summary>
        private const int PostponeDays = 0;
        private const int PostponeGames = 5;
        private const string DataKey = "RateUsReminderData";
        private const char TrialSuffix = 'D';
        /// <summary>
        /// Answer codes stored in LatestAnswer and compared with the message result in
        /// ShowReminder.
        /// </summary>
        private const int Cancel = 0;
        private const int Postpone = 1;
        private const int GoToRate = 2;
        private const int GoToFeedback = 3;
        /// <summary>
        /// Resolved from the container on every access, not cached.
        /// </summary>
        WordHubGameFlow GameFlow
        {
            get { return TinyIoCContainer.Current.Resolve<WordHubGameFlow>(); }
        }

        public RateUsReminder()
        {
        }

        /// <summary>
        /// Async void, so callers cannot await it or see its exceptions; the save and the prompt
        /// happen after the caller has moved on.
        /// </summary>
        public async void GameOver(bool won, bool offline)
        {
            // The default is null, so a first run yields null and is replaced by a new record.
            var data = await Storage.GetAsync<RateUsReminderData>(DataKey, null);
            // TrimEnd drops every trailing 'D', so "2.1D" and "2.1" count as the same version.
            var latestVersion = AppEnvironment.Current.AppVersion.TrimEnd(TrialSuffix);
            // A fresh record clears LatestDate, Canceled and PostponeDate, so an earlier answer
            // stops blocking the prompt once the version changes.
            if (string.IsNullOrWhiteSpace(data?.LatestVersion) || data.LatestVersion != latestVersion)
            {
                //a new version was used. regardless of other states, we should show message if required
                data = new RateUsReminderData { LatestVersion = latestVersion };
            }
            if (offline)
                data.OfflineGamesPlayed++;
            else
                data.OnlineGamesPlayed++;
            // Saved before the win check, so lost games still count toward the thresholds.
            await Storage.PutAsync(DataKey, data);
            if(!won)//game over always at least one person loses
                return;
            // ShowReminder sets LatestDate for every answer except Postpone, so an answer given in
            // this version ends the prompts.
            if (data.LatestDate != null)
                return;
            if (data.Canceled)
                return;
            // First prompt, with no postponement: it needs at least one online game or two offline
            // games in this version, and the player must have won.
            if(data.PostponeDate == null && data.OnlineGamesPlayed < 1 && data.OfflineGamesPlayed < 2)
                return;
            // After a postponement the winner is asked again once PostponeGames games were
            // played since the answer and PostponeDays days have passed.
            if (data.PostponeDate != null)
            {
                // Counts reset to zero when the answer was stored, so this is the number of games
                // since the postponement; after four games it returns, and a win on the fifth
                // shows the prompt.
                var games = data.OfflineGamesPlayed + data.OnlineGamesPlayed;
                if (games < PostponeGames || data.PostponeDate.Value.AddDays(PostponeDays) > DateTime.UtcNow)
                    return;
            }
            // Posted to the UI thread because it runs after awaited storage calls.
            DeviceHelper.RunOnUiThread(ShowReminder);
        }

        public void ShowReminder()
        {
            // The result is compared with Cancel, Postpone, GoToRate and GoToFeedback (0 to 3),
            // matching the order in which the four button labels are passed.
            GameFlow.ViewManager.ShowMessage(
                null,
                GardariaResources.Current.GetString("reminder_message"),
                GardariaResources.Current.GetString("reminder_cancel"),
                GardariaResources.Current.GetString("reminder_postpone"),
                GardariaResources.Current.GetString("reminder_rateus"),
                GardariaResources.Current.GetString("reminder_feedback"),
                async result =>
                {
                    // A null result stores nothing, so the next qualifying win prompts again.
                    if (result == null)
                        return;
                    // Re-read rather than captured, because storage may have changed while the
                    // message was open; a missing record becomes a new one.
                    var data = await Storage.GetAsync(DataKey, new RateUsReminderData());
                    data.LatestDate = DateTime.UtcNow;
                    data.PostponeDate = null;
                    data.LatestVersion = AppEnvironment.Current.AppVersion.TrimEnd(TrialSuffix);
                    data.LatestAnswer = result.Value;
                    // Counters restart so the postponement threshold in GameOver counts only games
                    // after this answer.
                    data.OnlineGamesPlayed = 0;
                    data.OfflineGamesPlayed = 0;
                    if (result.Value == Cancel)
                        data.Canceled = true;
                    else if (result.Value == Postpone)
                    {
                        // Postpone keeps LatestDate null so GameOver's LatestDate check does not
                        // block future prompts, and PostponeDate starts the wait.
                        data.LatestDate = null;
                        data.PostponeDate = DateTime.UtcNow;
                    }
                    // Stored before navigating away to rating or feedback.
                    await Storage.PutAsync(DataKey, data);
                    if (result.Value == GoToRate)
                    {
                        DeviceHelper.RunOnUiThread(() => 
                            GameFlow.OpenApp(Gardaria.Common.Enums.AppEnum.RateApp));
                    }
                    else if (result.Value == GoToFeedback)
                    {
                        DeviceHelper.RunOnUiThread(() => GameFlow.SendFeedback());
                    }
                });
        }

        private static string GetEventLabel(int value)
        {
            switch (value)
            {
                case 1:
                    return "Rated";
                case 2:
                    return "Feedback";
                case 3:
                    return "Postpone";
            }
            return "Canceled";
        }

        /// <summary>
        /// Persisted under DataKey; the DataMember properties are the stored fields.
        /// </summary>
        [DataContract(Namespace = "Gardaria.Games")]
        class RateUsReminderData
        {
            [DataMember]
            public string LatestVersion { get; set; }
            [DataMember]
            public int LatestAnswer { get; set; }
            [DataMember]
            public DateTime? LatestDate { get; set; }
            [DataMember]
            public DateTime? PostponeDate { get; set; }
            [DataMember]
            public bool Canceled { get; set; }
            [DataMember]
            public int OfflineGamesPlayed { get; set; }
            [DataMember]
            public int OnlineGamesPlayed { get; set; }
        }
    }

}
