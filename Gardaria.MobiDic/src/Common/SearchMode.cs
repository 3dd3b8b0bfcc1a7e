namespace Gardaria.MobiDic.Common
{
    /// <summary>
    /// Search mode defines how the entered text must be treated when a search is performed
    /// </summary>
    public enum SearchMode : byte
    {
        /// <summary>
        /// Entered text is processed in a regular way (e.g. Exa is an exact search)
        /// </summary>
        Regular,

        /// <summary>
        /// Entered text is used as 'pattern' symbols to be search in a search pool, so 
        /// only items starting with the text are matched.
        /// 
        /// E.g 'Exa*' means that all words starting with Exa* must be found.
        /// </summary>
        StartWith,

        /// <summary>
        /// Entered text is used as 'pattern' symbols to be search in a search pool, so 
        /// only items ending with the text are matched.
        /// 
        /// E.g '*Edition' means that all words ending with Edition must be found.
        /// </summary>
        EndWith,

        /// <summary>
        /// Entered text is used as 'pattern' symbols to be search in a search pool, so 
        /// only items containing the text are matched.
        /// 
        /// E.g '*Examp*' means that all words containing Examp are processed, 
        /// so the result can be 'Example', 'Examples', etc.
        /// </summary>
        Contain,

        /// <summary>
        /// Entered text is used as classical wild card search, where search mechanism
        /// treats specific symbols as special, e.g.
        /// Examp?e means 'Example' search
        /// Exa*  means that all words starting with 'Exa*' should be found
        /// </summary>
        Wildcard,

        /// <summary>
        /// Entered text is searched in a particular page.
        /// </summary>
        InPage,
    }
}
