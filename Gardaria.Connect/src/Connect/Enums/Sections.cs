/*
 * Section identifiers; unnumbered members count up from None = 0, so Waiting is 1, Active 2,
 * Completed 3, Challenges 4, Friends 5 and SavedGames 6.
 */
namespace Gardaria.Connect.Enums
{
    public enum Sections
	{
		None = 0,
		Waiting,
		Active,
		Completed,
		Challenges,
		Friends,
        SavedGames,
        /// <summary>
        /// These aliases share values with earlier members, so MyTurn equals Active (2), and both
        /// Random and New equal Challenges (4).
        /// </summary>
        MyTurn = Active,
        OpponentsTurn = Waiting,
        TheirTurn = Waiting,
        Games = Completed,
        Invitations = Friends,
        StoredGames = SavedGames,
        Saved = SavedGames,
        Random = Challenges,
        New = Challenges,
	}
}
