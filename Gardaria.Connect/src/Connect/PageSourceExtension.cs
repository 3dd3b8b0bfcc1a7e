namespace Gardaria.Connect
{
    public static class PageSourceExtension
    {
        /// <summary>
        /// Every listed member round-trips through GetFromString; any unlisted value gets www and
        /// reads back as Dictionary.
        /// </summary>
        public static string GetHostPrefix(this PageSource value)
        {
            switch (value)
            {
                case PageSource.Dictionary:
                    return "www";
                // encyclopedia2 belongs to Encyclopedia and the plain encyclopedia prefix to
                // Wikipedia; the reverse maps below keep the same pairing.
                case PageSource.Encyclopedia:
                    return "encyclopedia2";
                case PageSource.Wikipedia:
                    return "encyclopedia";
                case PageSource.Medical:
                    return "medical-dictionary";
                case PageSource.Legal:
                    return "legal-dictionary";
                case PageSource.Financial:
                    return "financial-dictionary";
                case PageSource.Acronym:
                    return "acronyms";
                case PageSource.Idioms:
                    return "idioms";
                default:
                    return "www";
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so WWW or Medical-Dictionary falls to the default;
        /// a null string also takes the default branch.
        /// </summary>
        public static PageSource GetFromString(this string src)
        {
            switch (src)
            {
                case "encyclopedia2":
                    return PageSource.Encyclopedia;
                case "encyclopedia":
                    return PageSource.Wikipedia;
                case "medical-dictionary":
                    return PageSource.Medical;
                case "legal-dictionary":
                    return PageSource.Legal;
                case "financial-dictionary":
                    return PageSource.Financial;
                case "acronyms":
                    return PageSource.Acronym;
                case "idioms":
                    return PageSource.Idioms;
                case "www":
                    return PageSource.Dictionary;
                default:
                    return PageSource.Dictionary;
            }
        }

        /// <summary>
        /// Not an extension method, unlike GetFromString, so it is called as
        /// PageSourceExtension.GetFromStringStrict(text).
        /// </summary>
        public static PageSource? GetFromStringStrict(string src)
        {
            switch (src)
            {
                case "encyclopedia2":
                    return PageSource.Encyclopedia;
                case "encyclopedia":
                    return PageSource.Wikipedia;
                case "medical-dictionary":
                    return PageSource.Medical;
                case "legal-dictionary":
                    return PageSource.Legal;
                case "financial-dictionary":
                    return PageSource.Financial;
                case "acronyms":
                    return PageSource.Acronym;
                case "idioms":
                    return PageSource.Idioms;
                case "www":
                    return PageSource.Dictionary;
                default:
                    return null;
            }
        }
    }
}
