// Stand-in for SQLite.Net-PCL's platform layer (ISQLitePlatform and the Xamarin.Android platform
// class): the native SQLite here comes with sqlite-net-pcl, so the platform only marks the choice.
namespace SQLite.Net.Interop
{
    public interface ISQLitePlatform
    {
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : SQLite.Net.Interop.ISQLitePlatform
    {
    }
}
