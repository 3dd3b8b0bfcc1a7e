/*
 * Extension shortcut that resolves WordHubGameFlow from the given TinyIoC container.
 */
using Gardaria.WordHub;


namespace Gardaria.Games
{
    public static class IocContainerHelper
    {
        public static WordHubGameFlow GameFlow(this TinyIoC.TinyIoCContainer container)
        {
            return container.Resolve<WordHubGameFlow>();
        }
    }
}
