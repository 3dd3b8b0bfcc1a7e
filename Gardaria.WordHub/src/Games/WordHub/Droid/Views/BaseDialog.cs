using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Gardaria.CommonShared;
using Gardaria.Core.Messages;
using Gardaria.Games.ViewModel;
using Gardaria.WordHub;
using TinyIoC;
using TinyMessenger;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// A dialog bound to a dialog view model: Show calls the view model's OnShow, Dismiss its
    /// OnDismissed, and a DismissDialogMessage (sent on every screen change) closes it.
    /// </summary>
    public abstract class BaseDialog<TViewModel> : Dialog, IDialog<TViewModel> where TViewModel : BaseDialogViewModel
    {
        private TViewModel _viewModel;
        private TinyMessageSubscriptionToken _dismissToken;

        protected BaseDialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected BaseDialog(Activity activity) : base(activity)
        {
        }

        protected BaseDialog(Activity activity, int theme) : base(activity, theme)
        {
        }

        protected BaseDialog(Activity activity, bool cancelable, EventHandler cancelHandler) : base(activity, cancelable, cancelHandler)
        {
        }

        protected BaseDialog(Activity activity, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(activity, cancelable, cancelListener)
        {
        }

        /// <summary>
        /// Set by the view manager's BuildUp; the dialog follows the model's ObjectChanged while
        /// it is set.
        /// </summary>
        public TViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (ReferenceEquals(_viewModel, value))
                {
                    return;
                }
                if (_viewModel != null)
                {
                    _viewModel.ObjectChanged -= ViewModel_ObjectChanged;
                }
                _viewModel = value;
                if (_viewModel != null)
                {
                    _viewModel.ObjectChanged += ViewModel_ObjectChanged;
                }
            }
        }

        private void ViewModel_ObjectChanged(object sender, EventArgs e)
        {
            if (IsShowing)
            {
                OnViewModelChanged();
            }
        }

        /// <summary>
        /// Called on the UI thread when the view model reports a change while the dialog shows.
        /// </summary>
        protected virtual void OnViewModelChanged()
        {
        }

        public override void Show()
        {
            var wasShowing = IsShowing;
            base.Show();
            if (wasShowing)
            {
                return;
            }
            _dismissToken?.Dispose();
            _dismissToken = TinyIoCContainer.Messenger.Subscribe<DismissDialogMessage>(_ => DeviceHelper.RunOnUiThread(Dismiss));
            ViewModel?.OnShow();
            OnViewModelChanged();
        }

        public override void Dismiss()
        {
            var wasShowing = IsShowing;
            base.Dismiss();
            _dismissToken?.Dispose();
            _dismissToken = null;
            if (wasShowing)
            {
                ViewModel?.OnDismissed();
            }
        }

        protected override void Dispose(bool disposing)
        {
            _dismissToken?.Dispose();
            _dismissToken = null;
            ViewModel = null;
            base.Dispose(disposing);
        }
    }
}
