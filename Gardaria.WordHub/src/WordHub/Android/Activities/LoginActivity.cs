/*
 * Declares an Android activity that only runs the platform's creation step and sets no content
 * view, so it shows an empty screen.
 */
using System;
using Android.OS;
using Android.Runtime;

using Android.Graphics;
using Android.Animation;
using Android.Views.Animations;
using Gardaria.WordHub.Android.Helpers;
using Gardaria.WordHub.Android.Views;
using Gardaria.Games.WordHub.ViewModel;

namespace Gardaria.WordHub.Android.Activities
{
    /// <summary>
    /// The attribute registers the class in the generated Android manifest, with the given label as
    /// its title.
    /// </summary>
    [global::Android.App.Activity(Label = "LoginActivity")]
    public class LoginActivity : global::Android.App.Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            // Android throws if an activity's OnCreate override does not call the base method.
            base.OnCreate(bundle);
            
        }

        /// <summary>
        /// The runtime uses this constructor to wrap an existing Java instance.
        /// </summary>
        protected LoginActivity(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Android uses this parameterless constructor when it starts the activity itself, for
        /// example from an intent.
        /// </summary>
        public LoginActivity()
        {
        }
    }
}
