/*
 * Converts between a local Bookmark and the JSON form exchanged with the server, where the page
 * source travels as a short tab code. The Source property decodes that code and the Bookmark
 * constructor encodes it, and the two switches cover the same eight code pairs, so a known source
 * survives the round trip.
 */
using System;
using Newtonsoft.Json;

namespace Gardaria.Connect
{
    public sealed class OnlineBookmark
    {
        [JsonProperty("Lang")]
        public string Language { get; set; }

        [JsonProperty("Tab")]
        public string Tab { get; set; }

        [JsonProperty("Word")]
        public string Word { get; set; }

        [JsonProperty("IsDeleted")]
        public bool IsDeleted { get; set; }

        [JsonProperty("Created")]
        public DateTime Created { get; set; }

        public PageSource Source
        {
            get
            {
                // Any tab code not listed below, including null, yields None; matching is
                // case-sensitive, so "main" also gives None.
                var source = PageSource.None;
                switch (Tab)
                {
                    case "Main":
                        source = PageSource.Dictionary;
                        break;
                    case "Med":
                        source = PageSource.Medical;
                        break;
                    case "Legal":
                        source = PageSource.Legal;
                        break;
                    case "Fin":
                        source = PageSource.Financial;
                        break;
                    case "Acr":
                        source = PageSource.Acronym;
                        break;
                    case "Idioms":
                        source = PageSource.Idioms;
                        break;
                    case "Enc":
                        source = PageSource.Encyclopedia;
                        break;
                    case "Wiki":
                        source = PageSource.Wikipedia;
                        break;
                }
                return source;
            }
        }
        public OnlineBookmark(){}
        /// <summary>
        /// Takes language, word and time from the bookmark but not its sync state, and IsDeleted
        /// stays false.
        /// </summary>
        public OnlineBookmark(Bookmark bookmark)
        {
            Language = bookmark.PageInfo.Language;
            Word = bookmark.PageInfo.Word;
            Created = bookmark.AddedDateTime;
            // A source with no code here, such as None, leaves Tab null, which Source then reads
            // back as None.
            switch (bookmark.PageInfo.Source)
            {
                case PageSource.Dictionary: Tab = "Main"; break;
                case PageSource.Encyclopedia: Tab = "Enc"; break;
                case PageSource.Wikipedia: Tab = "Wiki"; break;
                case PageSource.Medical: Tab = "Med"; break;
                case PageSource.Legal: Tab = "Legal"; break;
                case PageSource.Financial: Tab = "Fin"; break;
                case PageSource.Acronym: Tab = "Acr"; break;
                case PageSource.Idioms: Tab = "Idioms"; break;
            }
        }
    }
}
