/*
 * Messenger message carrying two level numbers, current and available, both read-only and set only
 * by the constructor.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class LevelsChangedMessage : TinyMessageBase
    {
        public int CurrentLevel { get; }

        public int AvailableLevel { get; }

        public LevelsChangedMessage(object sender, int currentLevel, int availableLevel)
            : base(sender)
        {
            CurrentLevel = currentLevel;
            AvailableLevel = availableLevel;
        }
    }
}
