/*
 * Achievement bit flags stored as a short and combined by OR; each member after None is a distinct
 * power of two.
 */
using System;

namespace Gardaria.Connect.Responses
{
    [Flags]
    public enum Achievements : short
    {
		None = 0,
        WinGame = 1,
        FindSeedWord = 2,
        FindAllWords = 4,
        TwitterInvite = 8,
        FacebookInvite = 16,
        TfdInvite = 32,
        LookupWord = 64,
        Beginner = 128,
        Intermediate = 256,
        Master = 512,
        Expert = 1024,
        /// <summary>
        /// ReceiveCall, at 2048, is the highest bit used and still fits in a short.
        /// </summary>
        ReceiveCall = 2048,
    }
}
