namespace Gardaria.MobiDic.Modes
{
    /// <summary>
    /// Defines interface for getting access to the platform-specific
    /// network services of network status check
    /// </summary>
    public interface INetworkConnectionChecker
    {
        /// <summary>
        /// Checks if the device has an access to the internet
        /// </summary>
        /// <returns>true if connected, false otherwise</returns>
        bool IsNetworkConnected();
    }
}
