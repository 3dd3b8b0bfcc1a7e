/*
 * Messenger message whose string content is the language value passed as lang.
 */
using TinyMessenger;

namespace Gardaria.Core.Messages
{
    public class PrefferedLangChangedMessage : GenericTinyMessage<string>
    {
        public PrefferedLangChangedMessage(object sender, string lang)
            : base(sender, lang)
        { }
    }
}
