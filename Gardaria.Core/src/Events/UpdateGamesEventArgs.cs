/*
 * Event arguments reporting the outcome of fetching a set of games: the GameInfos, a success flag,
 * an ErrorTypes value and an optional error message.
 */
using System;
using Gardaria.Connect.Responses;

namespace Gardaria.Core.Events
{
    public class UpdateGamesEventArgs : EventArgs
    {

        /// <summary>
        /// All four properties are set here and can only be read from outside; errorMessage is null
        /// when the caller omits it.
        /// </summary>
        public UpdateGamesEventArgs(GameInfos gameInfos, bool successfull, ErrorTypes errorType, string errorMessage = null)
        {
            GameInfos = gameInfos;
            Successfull = successfull;
            ErrorMessage = errorMessage;
	        ErrorType = errorType;
        }



        public GameInfos GameInfos
        {
            get;
            private set;
        }

        public bool Successfull
	    {
		    get;
            private set;
	    }

        public string ErrorMessage
	    {
		    get;
            private set;
	    }

        public ErrorTypes ErrorType
	    {
		    get;
            private set;
	    }
    }
}
