namespace Gardaria.MobiDic.ResourceProvider
{
    /// <summary>
    /// Links into the app: a free edition's scheme (none: this is the full edition, so deep
    /// linking stays off) and the web pages whose links open here.
    /// </summary>
    public static class Constants
    {
        public const string FREE_APP_NAME = "";
        public const string FreeAppScheme = "ardict";
        public const string DEEP_LINK_URI_SCHEME = "http";
        public const string DEEP_LINK_HOST_NAME = "lexicon-portal.example";
    }
}
