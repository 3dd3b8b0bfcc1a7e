namespace Gardaria.MobiDic.Utils
{
    /// <summary>
    /// Defines a service to provide a platform-specific link to the app in the market place
    /// </summary>
    public interface IMarketLink
    {
        /// <summary>
        /// Gets the app link for market places
        /// </summary>
        /// <returns>A link for the app</returns>
        string GetAppInAppStoreLink();
    }
}
