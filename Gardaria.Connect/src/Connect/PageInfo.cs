/*
 * Describes one looked-up page: a word, the reference source it comes from and its language, plus
 * the web link built from them. Word and Source mark the link stale when they change, and Url
 * rebuilds it on the next read unless a link was assigned directly. FromLink and DecodeUrl parse
 * such links back into word, source and language, while Serialize and Deserialize keep a page as a
 * pipe-separated string.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Gardaria.Connect
{
    /// <summary>
    /// Represents a specific source and word link.
    /// </summary>
    public class PageInfo
    {
        const string FlagPathFormat = "ms-appx:///Gardaria.Win8.Common/Assets/flags/flag_{0}.png";

        private string _lang;
        private string _url;
        private PageSource _source;
        private string _word;
        /// <summary>
        /// Set when Word or Source really changes and cleared whenever Url is built or assigned, so
        /// the getter knows the cached link is out of date.
        /// </summary>
        private bool _isChanged;

        public PageType PageType { get; set; }

        public PageSource Source
        {
            get { return _source; }
            set 
            { 
                if (_source != value) 
                { 
                    _source = value;
                    _isChanged = true;
                }
            }
        }
        public string Word 
        { 
            get { return _word; }
            set 
            {
                if (_word != value)
                {
                    _word = value;
                    _isChanged = true;
                }
            } 
        }
        public string Url 
        {
            get
            {
                // Rebuilds from the source's host prefix and the escaped word, so Word "ice cream"
                // ends the link in "ice%20cream".
                if (_isChanged || string.IsNullOrEmpty(_url))
                {
                    _isChanged = false;
                    _url = String.Format("http://{0}.lexicon.example/{1}", Source.GetHostPrefix(), Uri.EscapeUriString(Word));
                }
                return _url;
            }
            set
            {
                _url = value;
                _isChanged = false;
            }
        }
        public bool HasContent { get; set; }

        public PageInfo(string word, PageSource source, string language)
        {
            Word = Trim(word);
            Source = source;
            Language = language;
            HasContent = true;
        }

        public PageInfo(PageInfo pageInfo)
        {
            Word = pageInfo.Word;
            Source = pageInfo.Source;
            Language = pageInfo.Language;
            PageType = pageInfo.PageType;
            // Assigning Url after Word and Source keeps the copied link instead of a rebuilt one,
            // since the setter clears the change flag.
            Url = pageInfo.Url;
            HasContent = pageInfo.HasContent;
        }

        public PageInfo(string word, string language)
        {
            Word = Trim(word);
            Language = language;
            HasContent = true;
        }

        public PageInfo(string word, PageType type, string language)
        {
            Word = Trim(word);
            PageType = type;
            Language = language;
            HasContent = true;
        }

        private PageInfo()
        {
            HasContent = true;
        }

        /// <summary>
        /// Only the ends are trimmed: " ice cream\n" becomes "ice cream"; a null word throws.
        /// </summary>
        static string Trim(string word)
        {
            return word.Trim(' ', '\t', '\n', '\r', '\u200C'); //zero-width non-joiner
        }

        public string Language 
        { 
            // Longer English or Chinese codes shorten to two letters ("en-GB" gives "en",
            // "zh-Hant" gives "zh"); anything else is only lowercased, so "fr-FR" gives "fr-fr".
            // Reading before a value is set throws, since _lang is null.
            get
            {
                if (_lang.Length > 2)
                {
                    if (_lang.StartsWith("en"))
                        return "en";
                    if (_lang.StartsWith("zh"))
                        return "zh";
                }
                return _lang.ToLower();
            }
            set 
            {
                _lang = value;
            }
        }
        public string FlagPath 
        {
            get { return String.Format(FlagPathFormat, Language); }
        }

        static bool DecodeUrl(string link, out PageSource dict, out string lang, out string word)
        {
            dict = PageSource.Dictionary;
            lang = "en";
            word = null;
            if (link == null)
            {
                return false;
            }
            var uriRegex = new Regex("^http://(.{2,})\\.lexicon\\.example/([^\\?]+)");
            var match = uriRegex.Match(link);
            if (!match.Success)
            {
                return false;
            }
            // '+' becomes a space after percent-decoding, so "ice+cream" yields "ice cream".
            var unescapedWord = Uri.UnescapeDataString(match.Groups[2].Value).Replace("+", " ");
            word = UnescapeUrl(unescapedWord);

            var hostDictOrLang = match.Groups[1].Value;
            if (hostDictOrLang.Length == 2)
            {
                lang = hostDictOrLang;
            }
            else
            {
                dict = hostDictOrLang.GetFromString();
            }
            return true;
        }
        /// <summary>
        /// Decodes any %XX left after the first unescape, one byte at a time as a Windows-1252
        /// character, until none remain; a doubly escaped "%25E9" arrives as "%E9" and becomes "é".
        /// </summary>
        static string UnescapeUrl(string unescaped)
        {
            Regex reEncoding;

            while ((reEncoding = new Regex("\\%[A-Fa-f0-9]{2}")).IsMatch(unescaped))
            {
                var m = reEncoding.Match(unescaped);
                var byteValue = Byte.Parse(m.Value.Substring(1), NumberStyles.HexNumber);
                var bytes = new[] { byteValue };
                var repl = Encoding.GetEncoding("Windows-1252").GetString(bytes, 0, bytes.Length);
                unescaped = unescaped.Substring(0, m.Index) + repl + unescaped.Substring(m.Index + m.Length);
            }
            return unescaped;
        }

        public string WordFromUrl
        {
            get
            {
                if (string.IsNullOrEmpty(Url)) return null;
                string lang;
                string word;
                PageSource source;
                // An empty string, not null, means the link doesn't match the pattern DecodeUrl
                // expects.
                return DecodeUrl(Url, out source, out lang, out word) ? word : string.Empty;
            }
        }

        public static PageInfo FromLink(string link)
        {
            if (link == null)
            {
                return null;
            }
            if (link.Contains("dict.aspx"))
            {
                var sb = new StringBuilder(link);
                sb.Replace("_/dict.aspx", string.Empty);
                sb.Replace("?h=1&word=", string.Empty);
                sb.Replace("&h=1", string.Empty);
                sb.Replace("?word=", string.Empty);
                link = sb.ToString();
            }

            PageSource source;
            string lang;
            string word;
            if (!DecodeUrl(link, out source, out lang, out word))
            {
                return null;
            }

            // Url is set last so the given link is kept rather than rebuilt from Word and Source.
            return new PageInfo
                {
                    Word = word,
                    Source = source,
                    Language = lang,
                    Url = link
                };
        }

        public string Serialize()
        {
            // Keeps the normalized Language and the enums as numbers; Url is not stored, so a
            // deserialized page rebuilds its link on first read.
            return String.Format("{0}|{1}|{2}|{3}", Word, (Int16)Source, Language, (Int16)PageType);
        }

        public static PageInfo Deserialize(string data)
        {
            // Needs exactly four fields, so a word containing '|' gives null; a non-numeric number
            // field throws from Int32.Parse.
            string[] parts = data.Split('|');
            if (parts.Length == 4)
                return new PageInfo { Word = parts[0], Source = (PageSource)(Int16)Int32.Parse(parts[1]), Language = parts[2], PageType = (PageType)(Int16)Int32.Parse(parts[3]) };
            return null;
        }

        public override bool Equals(object obj)
        {
            var other = obj as PageInfo;
            // Languages compare after normalization, so "en-US" and "en" count as equal.
            return other != null && Word.Equals(other.Word) && Language.Equals(other.Language) && Source == other.Source;
        }

        public override int GetHashCode()
        {
            // Leaves out Source, which still agrees with Equals because equal pages always share
            // Word and Language.
            return (Word + Language).GetHashCode();
        }
    }
}
