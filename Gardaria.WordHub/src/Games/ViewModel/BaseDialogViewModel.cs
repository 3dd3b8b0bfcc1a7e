/*
 * Base for dialog view models: subclasses fill in OnShow and clear their own state in
 * OnDismissedInternal.
 */
using System;
using Gardaria.CommonShared;
using System.Runtime.CompilerServices;
using Gardaria.Connect.Responses;
using TinyMessenger;
using TinyIoC;

namespace Gardaria.Games.ViewModel
{
    public abstract class BaseDialogViewModel : BaseViewModel
    {
        public event EventHandler<EventArgs> Dismissed;

        public abstract void OnShow();

        protected abstract void OnDismissedInternal();
        /// <summary>
        /// Runs the subclass cleanup before raising Dismissed, so listeners see the cleared state.
        /// </summary>
        public void OnDismissed()
        {
            OnDismissedInternal();
            Dismissed?.Invoke(this, EventArgs.Empty);
        }
    }
}
