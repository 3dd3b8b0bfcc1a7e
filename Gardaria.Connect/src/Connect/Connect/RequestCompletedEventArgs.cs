/*
 * Plain data holder carrying an API name, response text, a forced-logout flag and a has-response
 * flag.
 */
namespace Gardaria.Connect.Connect
{
    public class RequestCompletedEventArgs
    {
        public string ApiName { get; set; }
        public string Response { get; set; }
        public bool ForceLogout { get; set; }
        public bool HasResponse { get; set; }
    }
}
