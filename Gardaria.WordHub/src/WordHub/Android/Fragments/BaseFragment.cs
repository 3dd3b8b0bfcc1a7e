/*
 * Gives Android support-library fragments a show/hide lifecycle driven by the app instead of by
 * Android, and ties each fragment to a view model. Show marks the fragment visible and waits on a
 * background thread until the fragment is attached and visible, then runs ViewWillAppear on the UI
 * thread. OnViewShow waits for that step before running ViewDidAppear, and Hide resets both waits
 * for the next cycle. The generic subclass subscribes to its view model's change events while the
 * fragment is shown. It forwards those events only while the view counts as loaded, and
 * unsubscribes when the fragment disappears.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gardaria.CommonShared;
using Gardaria.Games.ViewModel;
using Gardaria.WordHub.Android.Activities;
using Gardaria.WordHub.Common;
using System;
using System.Threading;
using System.Threading.Tasks;
using TinyIoC;

namespace Gardaria.WordHub.Android.Fragments
{
	/// <summary>
	/// Adds view-model wiring to the base lifecycle: subscribes on appear, unsubscribes on
	/// disappear, and applies or unbinds the shared binding object at the same points.
	/// </summary>
	public abstract class BaseFragment<TViewModel> : BaseFragment, IView<TViewModel> where TViewModel : BaseNavigatingViewModel
	{
		private TViewModel _viewModel;
		/// <summary>
		/// Guards against adding the same handlers twice, since BindViewModel is called both from
		/// the setter and from every ViewDidAppear.
		/// </summary>
		private bool _subscribed;
		private IBinding<BaseFragment<TViewModel>> _binding;

		/// <summary>
		/// Created lazily on first access; ViewDidAppear and ViewDidDisappear use the field
		/// directly, so a fragment that never touches Binding skips Apply and Unbind.
		/// </summary>
		protected IBinding<BaseFragment<TViewModel>> Binding => _binding ?? (_binding = Gardaria.CommonShared.Binder.CreateBinding (this));

		protected BaseFragment ()
		{
		}

		protected BaseFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		public TViewModel ViewModel {
			get { return _viewModel; }
			set {
				if (Equals (_viewModel, value)) {
					return;
				}

				// Handlers must come off the old instance before the field changes, because
				// UnbindViewModel only acts on the current _viewModel.
				UnbindViewModel ();
				_viewModel = value;

				BindViewModel ();
			}
		}

		private void PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Events that arrive while hidden, detached or disposed are dropped, so overrides may
			// assume the fragment is on screen.
			if (IsViewLoaded) {
				ViewModel_PropertyChanged (sender, e);
			}
		}

		private void ObjectChanged (object sender, EventArgs e)
		{
			if (IsViewLoaded) {
				ViewModel_ObjectChanged (sender, e);
			}
		}

		protected virtual void ViewModel_PropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
		}

		protected virtual void ViewModel_ObjectChanged (object sender, EventArgs e)
		{
		}

        protected override void ViewWillAppear ()
		{
			ViewModel?.ViewWillAppear ();
		}

        protected override void ViewDidAppear ()
		{
			// Re-subscribes after a previous ViewDidDisappear; the _subscribed flag makes this a
			// no-op if the setter already subscribed.
			BindViewModel ();
			ViewModel?.ViewDidAppear ();
			_binding?.Apply ();
		}

		public override void ViewUnloaded ()
		{
			ViewModel?.ViewUnloaded ();
		}

        protected override void ViewDidDisappear ()
		{
			// Unsubscribes first so the view model's own disappear handling can't raise change
			// events into this view.
			UnbindViewModel ();
			_binding?.Unbind ();
			
			ViewModel?.ViewDidDisappear ();
		}

		private void BindViewModel ()
		{
			if (_viewModel != null && !_subscribed) {
				_subscribed = true;
				_viewModel.PropertyChanged += PropertyChanged;
				_viewModel.ObjectChanged += ObjectChanged;
			}
		}

		private void UnbindViewModel ()
		{
			if (_viewModel != null && _subscribed) {
				_subscribed = false;
				_viewModel.PropertyChanged -= PropertyChanged;
				_viewModel.ObjectChanged -= ObjectChanged;
			}
		}

		protected override void Dispose (bool disposing)
		{
			_binding?.Dispose ();
			base.Dispose (disposing);
		}
	}

	/// <summary>
	/// Tracks visibility through Show and Hide rather than through Android's resume and pause
	/// callbacks; the two events below order the appear calls.
	/// </summary>
	public abstract class BaseFragment : global::Android.Support.V4.App.Fragment, IView
	{
		private bool _isVisible;
		private bool _disposed;
		private bool _instanceSaved;

		public Action BackAction { get; set; }

		protected BaseFragment ()
		{
			// Only this constructor resolves GameFlow from the container; a fragment rebuilt by
			// the runtime through the JNI constructor keeps it null until set.
			this.GameFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow> ();
			Init ();
		}

		protected BaseFragment (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
			Init ();
		}

		private void Init ()
		{
		}

		public bool ShowFullScreenAd { get; set; }

		/// <summary>
		/// Blocks a pool thread until Show has run ViewWillAppear, so ViewDidAppear is never posted
		/// before that point in the current show cycle.
		/// </summary>
		public async void OnViewShow ()
        {
			await Task.Run(() => _onViewDidAppear.WaitOne());
			DeviceHelper.RunOnUiThread (ViewDidAppear);
		}

		public virtual void ViewUnloaded ()
		{
		}

        protected virtual void ViewWillAppear ()
		{
		}

        protected virtual void ViewDidAppear ()
		{
		}

        protected virtual void ViewDidDisappear ()
		{
		}

        public virtual void Pause ()
		{
		}

        public virtual void Resume ()
		{
		}

		public WordHubGameFlow GameFlow { get; set; }

        public MainActivity ParentActivity => this.Activity as MainActivity;

        /// <summary>
        /// Each event is set once per Show and cleared only by Hide, so after Hide both waits block
        /// again.
        /// </summary>
        private readonly ManualResetEvent _onViewWillAppear = new ManualResetEvent (false);
        private readonly ManualResetEvent _onViewDidAppear = new ManualResetEvent (false);

		/// <summary>
		/// Called from Show and from the attach and activity-created callbacks, so whichever comes
		/// last releases the Show wait once all IsViewLoaded conditions hold; any exception here is
		/// swallowed.
		/// </summary>
		private void PerformDelayedAction ()
        {
			try {
			if (this.IsViewLoaded) 
            {
				_onViewWillAppear.Set ();
			}
			} catch { }
		}

        public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			PerformDelayedAction ();
		}

		public override void OnAttach (global::Android.App.Activity activity)
		{
			base.OnAttach (activity);
			PerformDelayedAction ();
		}

		/// <summary>
		/// Loaded means not disposed, shown through Show, added to an activity, and with an
		/// Activity present; any one failing blocks appear calls and view-model event forwarding.
		/// </summary>
		public bool IsViewLoaded => !_disposed && _isVisible && IsAdded && this.Activity != null;

		public override void OnDetach ()
		{
			base.OnDetach ();
		}

		public override void OnHiddenChanged (bool hidden)
		{
			base.OnHiddenChanged (hidden);
			if (hidden)
			{
				ViewDidDisappear ();
			}
			// Keeps Android's visibility hint in step with the hidden state; un-hiding does not
			// call any appear method, which is left to Show.
			UserVisibleHint = !hidden;
		}

		public async void Show ()
        {
			_isVisible = true;
			PerformDelayedAction ();
			// If the fragment is not yet attached, this thread waits until OnAttach or
			// OnActivityCreated sets the event.
			await Task.Run(() => _onViewWillAppear.WaitOne());
			DeviceHelper.RunOnUiThread (ViewWillAppear);
            _onViewDidAppear.Set ();
		}

		/// <summary>
		/// Calls no disappear method; that comes from OnHiddenChanged or OnDestroyView.
		/// </summary>
		public void Hide ()
        {
			_isVisible = false;
            _onViewWillAppear.Reset();
            _onViewDidAppear.Reset();
		}

		protected override void Dispose (bool disposing)
		{
			_disposed = true;
			base.Dispose (disposing);
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			_instanceSaved = true;
		}

		public override void OnViewStateRestored (Bundle savedInstanceState)
		{
			base.OnViewStateRestored (savedInstanceState);
			_instanceSaved = false;
		}

		public override void OnDestroyView ()
		{
			// ViewDidDisappear runs only for a fragment still marked visible, so a hidden one
			// isn't notified twice before unloading.
			if (_isVisible)
			{
				ViewDidDisappear ();
			}
			ViewUnloaded ();
			
			base.OnDestroyView ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();
			// Requests a collection of generation 0 only, right after the fragment is destroyed.
			GC.Collect (0);
		}
	}
}
