/*
 * Turns Google Play services and Facebook SDK callbacks into calls on one
 * AndroidAuthorizationManager. A Google API connection triggers Google+ authorization, and both
 * connection-failure interfaces report through the same manager method. Facebook success, cancel
 * and error become login-success or login-failure calls. Deriving from Java.Lang.Object lets one
 * instance be handed to the Java-side SDKs as all of these listeners.
 */
using Android.Content;
using Android.Gms.Common.Apis;
using Android.OS;
using Java.Lang;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;
using Android.Gms.Common;

namespace Gardaria.Common.Devices {
    public class AndroidGameCoreEventListener : Object, IGoogleApiClientConnectionCallbacks, IGoogleApiClientOnConnectionFailedListener, IGooglePlayServicesClientOnConnectionFailedListener, ICallbackManager, IFacebookCallback {
        private AndroidAuthorizationManager _authorizationManager;
        
        public AndroidGameCoreEventListener(AndroidAuthorizationManager authorizationManager) {
            _authorizationManager = authorizationManager;
        }

        #region GooglePlay
        public void OnConnected(Bundle connectionHint) {
            _authorizationManager.AuthorizeGooglePlus();
        }

        /// <summary>
        /// A suspended connection is ignored and changes no authorization state.
        /// </summary>
        public void OnConnectionSuspended(int cause) {
        }

        /// <summary>
        /// Both failure interfaces declare OnConnectionFailed, so each is implemented explicitly
        /// and both route to the same manager method.
        /// </summary>
        void IGooglePlayServicesClientOnConnectionFailedListener.OnConnectionFailed(ConnectionResult result) {
            _authorizationManager.OnConnectionFailed(result);
        }

        void IGoogleApiClientOnConnectionFailedListener.OnConnectionFailed(ConnectionResult result) {
            _authorizationManager.OnConnectionFailed(result);
        }
        #endregion

        #region Facebook

        /// <summary>
        /// Returning false reports the activity result as not handled by this callback manager.
        /// </summary>
        public bool OnActivityResult(int p0, int p1, Intent p2) {
            return false;
        }

        public void OnCancel() {
            // A cancelled login is reported as a failure with no exception.
            _authorizationManager.OnFacebookLoginFailed(null);
        }

        public void OnError(FacebookException error) {
            _authorizationManager.OnFacebookLoginFailed(error);
        }

        public void OnSuccess(Object result) {
            // A result that is null or of any type other than LoginResult is reported as a failure
            // with no exception.
            var loginResult = result as LoginResult;
            if (loginResult != null) {
                _authorizationManager.OnFacebookLoginSuccess(loginResult);
            } else {
                _authorizationManager.OnFacebookLoginFailed(null);
            }
        }
        #endregion
    }
}
