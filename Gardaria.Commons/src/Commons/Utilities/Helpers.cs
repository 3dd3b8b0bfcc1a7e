/*
 * Splits the text after the last '?' (or all of it when there is none) into name/value pairs on
 * '&' and '='.
 */
using System.Collections.Generic;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using Gardaria.Commons.Storage;

namespace Gardaria.Commons.Utilities
{
    public static class Helpers {
        public static Dictionary<string, string> ParseQueryString(string uri) 
        {
            var qString = uri.Substring(uri.LastIndexOf('?') == -1 ? 0 : uri.LastIndexOf('?') + 1);
            var parts = qString.Split('&');
            Dictionary<string, string> dict = new Dictionary<string , string>();
            foreach (var part in parts)
            {
                var nameValue = part.Split('=');
                // Each part needs an '=', and names must be distinct, since Dictionary.Add throws
                // on a repeated key.
                dict.Add(nameValue[0], nameValue[1]);
            }
            return dict;
        }
    }
}
