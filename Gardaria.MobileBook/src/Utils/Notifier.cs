/*
 * Lets any thread ask for a toast; the message is posted to the main thread and shown by the
 * subclass's ShowToastMessage.
 */
using Xamarin.Forms;

namespace Gardaria.MobileBook.Utils
{
    public abstract class Notifier : Gardaria.Core.IBaseNotifier
    {
        protected abstract void ShowToastMessage(string message);

        public void ShowToast(string message)
        {
            Device.BeginInvokeOnMainThread(() => ShowToastMessage(message));
        }
    }
}
