/*
 * Contract for a response that reports error text, an error flag and a forced-logout flag.
 */
namespace Gardaria.Connect.Responses
{
    public interface IResponse
    {
        string Error { get; }
        string ErrorMessage { get; }
        bool IsError { get; }
        bool IsForceLogout { get; }
    }
}
