
/*
 * Tile kinds for a main page, stored as a short; each one except Empty is labelled with display
 * text through StringValue.
 */
namespace Gardaria.Connect
{
    public enum MainPageTileType : short
    {
        Empty = 0,

        [StringValue("Word of the Day")]
        WorldOfTheDay = 1,

        [StringValue("Article of the Day")]
        ArticleOfTheDay = 2,

        [StringValue("Quote of the Day")]
        QuoteOfTheDay = 3,

        [StringValue("This Day in History")]
        ThisDayInHistory = 4,

        [StringValue("Today's Birthday")]
        TodaysBirthday = 5,

        /// <summary>
        /// TodaysHoliday is 13 even though it is listed before InTheNews (6), so values do not
        /// follow declaration order; convert by value, never by position.
        /// </summary>
        [StringValue("Today's Holiday")]
        TodaysHoliday = 13,

        [StringValue("In the News")]
        InTheNews = 6,

        [StringValue("Weather")]
        Weather = 7,

        [StringValue("Horoscope")]
        Horoscope = 8,

        [StringValue("Match Up")]
        Matchup = 9,

        [StringValue("Words Within Words")]
        WordsWithinWords = 10,

        [StringValue("Hangman")]
        Hangman = 11,

        [StringValue("Spelling Bee")]
        SpellingBee = 12,

        /// <summary>
        /// Profile is 14, the highest value, and each value from 1 to 14 is used exactly once.
        /// </summary>
        [StringValue("Profile")]
        Profile = 14,
    }
}
