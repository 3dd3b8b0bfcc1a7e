/*
 * Maps achievements, friend ranks and social networks to localized text and image resource names.
 * Both achievement methods translate the enum value through a switch into a resource key; values
 * not listed yield an empty pair or null.
 */
using Android.Graphics.Drawables;
using Gardaria.Connect.Responses;
using Gardaria.WordHub.Common;
using System;

namespace Gardaria.WordHub
{
    public static class ResourceHelper
    {
        public static Tuple<string, string> GetNameAndDescription(Achievements achievement)
        {
            string resId;
            switch (achievement)
            {
                // Here the key does not follow the enum name; WinGame uses the Noobie resource.
                case Achievements.WinGame: resId = "achievement_Noobie"; break;
                case Achievements.FindSeedWord: resId = "achievement_FindSeedWord"; break;
                case Achievements.FindAllWords: resId = "achievement_FindAllWords"; break;
                case Achievements.TwitterInvite: resId = "achievement_TwitterInvite"; break;
                case Achievements.FacebookInvite: resId = "achievement_FacebookInvite"; break;
                case Achievements.TfdInvite: resId = "achievement_TfdInvite"; break;
                case Achievements.LookupWord: resId = "achievement_LookupWord"; break;
                case Achievements.Beginner: resId = "achievement_Beginner"; break;
                case Achievements.Intermediate: resId = "achievement_Intermediate"; break;
                case Achievements.Master: resId = "achievement_Master"; break;
                case Achievements.Expert: resId = "achievement_Expert"; break;
                case Achievements.ReceiveCall: resId = "achievement_ReceiveCall"; break;
                // Values outside the listed cases get empty name and description.
                default: return new Tuple<string, string>("", "");
            }

            // The description key is the name key plus "_Description", e.g.
            // "achievement_Beginner_Description"; with no resources loaded both parts are empty.
            return GardariaResources.Current != null ?
                new Tuple<string, string>(GardariaResources.Current.GetString(resId), GardariaResources.Current.GetString(resId + "_Description")) :
                new Tuple<string, string>("", "");


        }

        public static Drawable GetIcon(Achievements achievement, bool isActive)
        {
            string resIcon;
            switch (achievement)
            {
                case Achievements.WinGame: resIcon = "achievement_noobie"; break;
                case Achievements.FindSeedWord: resIcon = "achievement_seven"; break;
                case Achievements.FindAllWords: resIcon = "achievement_findAllWords"; break;
                case Achievements.TwitterInvite: resIcon = "achievement_challengeTwitter"; break;
                case Achievements.FacebookInvite: resIcon = "achievement_challengeFb"; break;
                case Achievements.TfdInvite: resIcon = "achievement_challengeTfd"; break;
                case Achievements.LookupWord: resIcon = "achievement_searchInTfd"; break;
                case Achievements.Beginner: resIcon = "achievement_beginner"; break;
                case Achievements.Intermediate: resIcon = "achievement_intermediate"; break;
                case Achievements.Master: resIcon = "achievement_master"; break;
                case Achievements.Expert: resIcon = "achievement_expert"; break;
                case Achievements.ReceiveCall: resIcon = "achievement_incomingcall"; break;
                // Values outside the listed cases have no icon.
                default: return null; //no badges
            }

            resIcon += isActive ? "_ACTIVE" : "_INACTIVE";
            return GardariaResources.Current.GetImageSource("res://" + resIcon);

        }

        /// <summary>
        /// Only ranks 1 to 3 get a cup; any other rank, including 0 or negative, returns null.
        /// </summary>
        public static string GetIconByFriendRank(int friendRank)
        {
            if (friendRank == 1) return GardariaResources.Images.GoldCup;
            if (friendRank == 2) return GardariaResources.Images.SilverCup;
            if (friendRank == 3) return GardariaResources.Images.BronzeCup;
            return null;
        }

        public static string GetSocialBadge(Connect.SocialNetworks socialNetwork)
        {
            // The value is a flag set; Facebook is tested first, so a value with both Facebook and
            // Google flags gets the Facebook icon.
            if (socialNetwork.HasFlag(Connect.SocialNetworks.Facebook)) return GardariaResources.Images.FacebookIcon;
            if (socialNetwork.HasFlag(Connect.SocialNetworks.Google)) return GardariaResources.Images.GoogleIcon;
            return null;
        }
    }
}
