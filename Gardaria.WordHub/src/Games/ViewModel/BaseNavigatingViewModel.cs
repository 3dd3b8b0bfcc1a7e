/*
 * Base for screen view models, giving empty lifecycle hooks for subclasses to override.
 */
using Gardaria.CommonShared;
using System.Runtime.CompilerServices;
using Gardaria.Connect.Responses;
using TinyMessenger;
using TinyIoC;

namespace Gardaria.Games.ViewModel
{
    public class BaseNavigatingViewModel : BaseViewModel
    {
        public virtual void ViewDidAppear()
        {

        }

        public virtual void ViewWillAppear()
        {

        }

        /// <summary>
        /// Drops every subscription made through BaseViewModel.Subscribe; overrides must call the
        /// base method to keep that behaviour.
        /// </summary>
        public virtual void ViewDidDisappear()
        {
            UnsubscribeAll();
        }

        public virtual void ViewUnloaded()
        {

        }
    }
}
