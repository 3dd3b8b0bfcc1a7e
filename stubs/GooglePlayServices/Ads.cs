// Stand-in for Google Play Services Ads (Android.Gms.Ads): the banner view and the interstitial. No ad network is
// reachable, so requests load nothing: the banner stays empty and the interstitial never becomes loaded, so it
// never opens or closes.
using Android.Content;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdListener : Java.Lang.Object
    {
        public virtual void OnAdClosed() { }
        public virtual void OnAdOpened() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
    }

    public sealed class AdSize : Java.Lang.Object
    {
        AdSize(int width, int height) { Width = width; Height = height; }
        public static AdSize Banner { get; } = new AdSize(320, 50);
        public static AdSize Leaderboard { get; } = new AdSize(728, 90);
        public int Width { get; }
        public int Height { get; }
    }

    public sealed class AdRequest : Java.Lang.Object
    {
        AdRequest() { }
        public sealed class Builder : Java.Lang.Object { public AdRequest Build() => new AdRequest(); }
    }

    public class AdView : View
    {
        public AdView(Context context) : base(context) { }
        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }
        public void LoadAd(AdRequest request) { }
    }

    public class InterstitialAd : Java.Lang.Object
    {
        public InterstitialAd(Context context) { }
        public string AdUnitId { get; set; }
        public AdListener AdListener { get; set; }
        public bool IsLoaded => false;
        public bool IsLoading => false;
        public void LoadAd(AdRequest request) { }
        public void Show() { }
    }
}

namespace Android.Gms.Ads.Purchase
{
    // The app imports this namespace but calls nothing in it.
    internal static class Unused { }
}
