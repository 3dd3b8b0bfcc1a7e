/*
 * Abstract hook that platform code implements to play audio from a URL.
 */
namespace Gardaria.Core
{
    public abstract class SoundManager
    {
        public abstract void Play(string url);
    }
}
