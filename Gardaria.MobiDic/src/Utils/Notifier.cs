/*
 * Lets subclasses supply the platform toast display, while ShowToast marshals each request onto
 * the main UI thread.
 */
using Gardaria.Commons.Log;
using Gardaria.Core;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Utils
{
    public abstract class Notifier : IBaseNotifier
    {
        protected abstract void ShowToastMessage(string message);

        public void ShowToast(string message)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ShowToastMessage(message);
            });
        }
    }
}
