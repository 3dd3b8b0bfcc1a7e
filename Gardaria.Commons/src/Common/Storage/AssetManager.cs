/*
 * Subclasses open streams by name; OpenFileAsync runs their OpenFile on the thread pool, and its
 * exceptions surface through the returned task.
 */
using System.IO;
using System.Threading.Tasks;
namespace Gardaria.Common.Storage
{
    public abstract class AssetManager
    {
        public abstract Stream OpenFile(string filename);

        public Task<Stream> OpenFileAsync(string filename)
        {
            return Task.Run(() =>
            {
                return OpenFile(filename);
            });
        }
    }
}
