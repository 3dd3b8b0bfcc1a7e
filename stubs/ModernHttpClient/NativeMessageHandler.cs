// Stand-in for ModernHttpClient: its native handler becomes the plain .NET HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
    }
}
