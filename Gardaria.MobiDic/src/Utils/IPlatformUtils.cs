namespace Gardaria.MobiDic.Utils
{
    /// <summary>
    /// Defines common platform-specific utils
    /// </summary>
    public interface IPlatformUtils
    {
        /// <summary>
        /// Removes diacritics from a string
        /// </summary>
        /// <param name="text">A text to process</param>
        /// <returns>Processed text</returns>
        string RemoveDiacritics(string text);
    }
}
