/*
 * Exposes a TextView through IInputField using explicit interface members, so the interface's Text
 * and Click map straight onto the TextView's own Text and Click. Because the members are explicit,
 * they are reachable only through an IInputField reference.
 */
using System;
using Android.Content;
using Gardaria.WordHub.Interfaces;
using Android.Util;
using Android.Widget;

namespace Gardaria.WordHub.Android.Views
{
    public class InputField : TextView, IInputField
    {
        protected InputField(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public InputField(Context context) : base(context)
        {
        }

        public InputField(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public InputField(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        #region IInputField implementation

        /// <summary>
        /// Forwards to base.Text, so code using IInputField sees exactly what the TextView shows.
        /// </summary>
        string IInputField.Text
        {
            get
            {
                return base.Text;
            }

            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Adding or removing a handler on the interface event adds or removes it on the TextView's
        /// Click.
        /// </summary>
        event EventHandler IInputField.Click
        {
            add
            {
                base.Click += value;
            }

            remove
            {
                base.Click -= value;
            }
        }

        #endregion


    }
}
