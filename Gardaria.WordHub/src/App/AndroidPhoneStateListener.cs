/*
 * Forwards a ringing incoming call from Android telephony to the WordHubGameFlow resolved from the
 * shared container; every other call state only reaches the base listener.
 */
using Android.Telephony;
using Gardaria.Games.CommonShared;
using TinyIoC;

namespace Gardaria.App
{
    public class AndroidPhoneStateListener : PhoneStateListener
    {
        public override void OnCallStateChanged(CallState state, string incomingNumber)
        {
            base.OnCallStateChanged(state, incomingNumber);
            if (state == CallState.Ringing)
            {
                TinyIoCContainer.Current.Resolve<WordHub.WordHubGameFlow>().CallReceived();
            }
        }
    }
}
