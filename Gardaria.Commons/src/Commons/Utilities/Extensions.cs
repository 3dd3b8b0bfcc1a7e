/*
 * Converts between DateTime and Unix time and turns elapsed time into rough English text. The
 * TimeSpan form of GetDurationText picks a unit by thresholds and rounds the count to a whole
 * number with the "##" format.
 */
using System;

namespace Gardaria.Commons.Utilities
{
    public static class Extensions
    {
        public static double GetUnixTimestamp(this DateTime date)
        {
            // The origin has Unspecified kind, but subtraction ignores Kind, so the result counts
            // seconds since the Unix epoch in UTC. ToUniversalTime treats an Unspecified date as
            // local time.
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (date.ToUniversalTime() - origin).TotalSeconds;
        }

        public static DateTime FromUnixTime(this double unixTime)
        {
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return origin.AddSeconds(unixTime);
        }

        /// <summary>
        /// Unlike the double overload, which reads seconds, this one reads milliseconds, so 1500
        /// here and 1.5 there give the same instant.
        /// </summary>
        public static DateTime FromUnixTime(this long unixTime)
        {
            var origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return origin.AddMilliseconds(unixTime);
        }

        public static string GetDurationText(this DateTime dateTime)
        {
            // Measured against DateTime.UtcNow, so dateTime should be UTC. A future time, or one
            // under 5 seconds old, gives "just now".
            var duration = (DateTime.UtcNow - dateTime).GetDurationText();
            if (!string.IsNullOrWhiteSpace(duration))
            {
                duration += " ago";
            }
            else
            {
                duration = "just now";
            }
            return duration;
        }

        public static string GetDurationText(this TimeSpan timeSpan)
        {
            if (timeSpan.TotalSeconds < 5)
            {
                return "";
            }
            if (timeSpan.TotalSeconds < 45)
            {
                return timeSpan.TotalSeconds.ToString("##") + " seconds";
            }
            if (timeSpan.TotalMinutes < 1.5)
            {
                return "1 minute";
            }
            if (timeSpan.TotalMinutes < 45)
            {
                return timeSpan.TotalMinutes.ToString("##") + " minutes";
            }
            if (timeSpan.TotalHours < 1.5)
            {
                return "1 hour";
            }
            // For 100 minutes, TotalHours is about 1.67, past the 1.5 check, so this returns "2
            // hours".
            if (timeSpan.TotalHours < 22)
            {
                return timeSpan.TotalHours.ToString("##") + " hours";
            }
            if (timeSpan.TotalDays < 2)
            {
                return "1 day";
            }
            if (timeSpan.TotalDays < 14)
            {
                return timeSpan.TotalDays.ToString("##") + " days";
            }
            // Spans under 210 days are shown as weeks. Beyond that, years are rounded, so 220 days
            // gives "1 year".
            if (timeSpan.TotalDays / 7 < 30)
            {
                return (timeSpan.TotalDays / 7).ToString("##") + " weeks";
            }
            return (timeSpan.TotalDays / 365).ToString("##") + " year";
        }

        public static string GetDurationTextOld(this TimeSpan timeSpan)
        {
            // Uses the same thresholds as GetDurationText but drops the single-unit cases, adds
            // one-letter suffixes, and returns "now" instead of an empty string.
            if (timeSpan.TotalSeconds < 5)
            {
                return "now";
            }
            if (timeSpan.TotalSeconds < 45)
            {
                return timeSpan.TotalSeconds.ToString("##") + "s";
            }
            if (timeSpan.TotalMinutes < 45)
            {
                return timeSpan.TotalMinutes.ToString("##") + "m";
            }
            if (timeSpan.TotalHours < 22)
            {
                return timeSpan.TotalHours.ToString("##") + "h";
            }
            if (timeSpan.TotalDays < 14)
            {
                return timeSpan.TotalDays.ToString("##") + "d";
            }
            if (timeSpan.TotalDays / 7 < 30)
            {
                return (timeSpan.TotalDays / 7).ToString("##") + "w";
            }
            return (timeSpan.TotalDays / 365).ToString("##") + "y";
        }

    }
}
