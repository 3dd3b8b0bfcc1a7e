/*
 * Per-level-pack counts of games played and answers found in timed and untimed modes, compared by
 * value.
 */
using Newtonsoft.Json;

namespace Gardaria.Connect.Responses
{
    public class LevelStat
    {
        [JsonProperty("levelPack")]
        public int LevelPack { get; set; }

        [JsonProperty("untimedGamesPlayed")]
        public int UntimedGamesPlayed { get; set; }

        [JsonProperty("untimedAnswersFound")]
        public int UntimedAnswersFound { get; set; }

        [JsonProperty("timedGamesPlayed")]
        public int TimedGamesPlayed { get; set; }

        [JsonProperty("timedAnswersFound")]
        public int TimedAnswersFound { get; set; }

        #region object Overrides

        public override bool Equals(object obj)
        {
            // Equal only to an object of exactly the same runtime type whose five counters all
            // match.
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }
            var p = (LevelStat)obj;
            return (p.LevelPack == LevelPack) && (p.UntimedAnswersFound == UntimedAnswersFound) && (p.UntimedGamesPlayed == UntimedGamesPlayed) && (p.TimedAnswersFound == TimedAnswersFound) && (p.TimedGamesPlayed == TimedGamesPlayed);
        }

        public override int GetHashCode()
        {
            // XOR of the five counters, which is consistent with Equals; different stats can
            // collide, for example UntimedGamesPlayed 2 with TimedGamesPlayed 3 hashes the same as
            // 3 with 2.
            return LevelPack.GetHashCode() ^ UntimedAnswersFound.GetHashCode() ^ UntimedGamesPlayed.GetHashCode() ^ TimedAnswersFound.GetHashCode() ^ TimedGamesPlayed.GetHashCode();
        }
        #endregion
    }
}
