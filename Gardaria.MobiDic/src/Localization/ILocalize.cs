namespace Gardaria.MobiDic.Localization
{
    /// <summary>
    /// Defines interface for having an access to the native (platform spesific) services
    /// for localization (globalization) support
    /// </summary>
    public interface ILocalize
    {
        /// <summary>
        /// Gets the current culture's name
        /// </summary>
        /// <returns>Culture name</returns>
        string GetCurrentCultureName();

        /// <summary>
        /// Sets a current localization locale for the application
        /// </summary>
        void SetLocale();
    }
}
