/*
 * Error kinds carried by update events and error messages.
 */
namespace Gardaria.Core.Events
{
    public enum ErrorTypes
    {
        Error,
        NoInternet,
        ForceLogout,
        NoError,
        StoreError
    }
}
