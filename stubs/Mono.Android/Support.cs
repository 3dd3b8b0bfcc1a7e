// Stand-in for the Android platform (Mono.Android): Android.Support.V4.App (support library) - Fragment,
// FragmentActivity, FragmentManager/FragmentTransaction with a back stack, DialogFragment and NotificationCompat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidHost;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        internal const int Detached = 0, Created = 1, ActivityCreated = 2, Started = 3, Resumed = 4;
        internal int State;
        internal int ContainerId;
        internal FragmentManager Manager;
        public Fragment() { }
        public Fragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public FragmentActivity Activity => Manager?.Activity;
        public Context Context => Activity;
        public Android.Content.Res.Resources Resources => (Activity ?? Application.Context).Resources;
        public bool IsAdded => Manager != null && State > Detached;
        public bool IsHidden { get; internal set; }
        public bool IsVisible => IsAdded && !IsHidden && View != null;
        public bool IsResumed => State == Resumed;
        public bool IsDetached => State == Detached;
        public bool IsRemoving { get; internal set; }
        public View View { get; internal set; }
        public bool UserVisibleHint { get; set; } = true;
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; private set; }
        public Bundle Arguments { get; set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public FragmentManager FragmentManager => Manager;
        /// <summary>
        /// ChildFragmentManager returns the same manager as FragmentManager, so child fragments
        /// join the activity's list. In Android each fragment has its own child manager.
        /// </summary>
        public FragmentManager ChildFragmentManager => Manager;
        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(Activity);
        public virtual void OnAttach(Android.App.Activity activity) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnLowMemory() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public virtual void SetMenuVisibility(bool visible) { }
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => Activity.StartActivityForResult(intent, requestCode);
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] args) => Resources.GetString(resId, args);

        // Moves the fragment to the target state in Android's order of callbacks.
        internal void MoveTo(int target)
        {
            while (State != target)
            {
                int s = State;
                if (target > State)
                {
                    // OnCreate gets a null bundle here, and so do the later state callbacks.
                    // Android passes the saved state when it recreates a fragment.
                    if (State == Detached) { State = Created; Platform.Guard(() => { OnAttach(Activity); OnCreate(null); }); }
                    else if (State == Created) { State = ActivityCreated; CreateView(); Platform.Guard(() => { OnActivityCreated(null); OnViewStateRestored(null); }); }
                    else if (State == ActivityCreated) { State = Started; Platform.Guard(OnStart); }
                    else { State = Resumed; Platform.Guard(OnResume); }
                }
                else
                {
                    if (State == Resumed) { State = Started; Platform.Guard(OnPause); }
                    else if (State == Started) { State = ActivityCreated; Platform.Guard(OnStop); }
                    else if (State == ActivityCreated) { State = Created; Platform.Guard(OnDestroyView); (View?.Parent as ViewGroup)?.RemoveView(View); View = null; }
                    else { State = Detached; Platform.Guard(() => { OnDestroy(); OnDetach(); }); }
                }
                if (s == State) break;
            }
        }

        void CreateView()
        {
            var container = ContainerId != 0 ? Activity.FindViewById<ViewGroup>(ContainerId) : null;
            Platform.Guard(() => View = OnCreateView(LayoutInflater, container, null));
            if (View == null) return;
            if (container != null && View.Parent == null) container.AddView(View);
            if (IsHidden) View.Visibility = ViewStates.Gone;
            Platform.Guard(() => OnViewCreated(View, null));
        }
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        public DialogFragment(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Dialog Dialog { get; private set; }
        public bool Cancelable { get; set; } = true;
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);
        public virtual void OnCancel(IDialogInterface dialog) { }
        public virtual void OnDismiss(IDialogInterface dialog) { }
        /// <summary>
        /// SetStyle ignores both the style and the theme here. Android applies them to the dialog
        /// it creates.
        /// </summary>
        public void SetStyle(int style, int theme) { }
        public virtual void Show(FragmentManager manager, string tag)
        {
            manager.BeginTransaction().Add(this, tag).CommitAllowingStateLoss();
            manager.ExecutePendingTransactions();
            Dialog = OnCreateDialog(null);
            if (View != null) Dialog.SetContentView(View);
            Dialog.SetCancelable(Cancelable);
            Dialog.CancelEvent += (s, e) => OnCancel(Dialog);
            Dialog.DismissEvent += (s, e) => { OnDismiss(Dialog); if (IsAdded) Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss(); };
            Dialog.Show();
        }
        public virtual void Dismiss() => Dialog?.Dismiss();
        public void DismissAllowingStateLoss() => Dismiss();
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fm;
        public FragmentActivity() { }
        public FragmentActivity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public FragmentManager SupportFragmentManager => _fm ?? (_fm = new FragmentManager(this));
        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopBackStack();
            else base.OnBackPressed();
        }
        internal override void DispatchState() => _fm?.Sync();
        public virtual void OnAttachFragment(Fragment fragment) { }
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        readonly List<FragmentTransaction> _backStack = new List<FragmentTransaction>();
        internal FragmentManager(FragmentActivity activity) { Activity = activity; }
        public IList<Fragment> Fragments => _added.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public event EventHandler BackStackChanged;
        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id);
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.Tag == tag);
        internal void Enqueue(FragmentTransaction t) { _pending.Add(t); Platform.Post(() => ExecutePendingTransactions()); }
        public bool ExecutePendingTransactions()
        {
            bool any = _pending.Count > 0;
            while (_pending.Count > 0) { var t = _pending[0]; _pending.RemoveAt(0); Run(t, false); }
            return any;
        }
        public void PopBackStack() => Platform.Post(() => PopBackStackImmediate());
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            if (_backStack.Count == 0) return false;
            var t = _backStack[_backStack.Count - 1];
            _backStack.RemoveAt(_backStack.Count - 1);
            Run(t, true);
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        int Target => Activity.State switch { Android.App.Activity.Resumed => Fragment.Resumed, Android.App.Activity.Started => Fragment.Started, Android.App.Activity.Created => Fragment.ActivityCreated, _ => Fragment.Detached };
        internal void Sync() { foreach (var f in _added.ToList()) f.MoveTo(Target); }

        void Run(FragmentTransaction t, bool reverse)
        {
            var ops = reverse ? Enumerable.Reverse(t.Ops).Select(o => (Cmd: Invert(o.Cmd), o.Fragment, o.Container, o.Tag)).ToList() : t.Ops;
            foreach (var (cmd, f, container, tag) in ops)
            {
                switch (cmd)
                {
                    case "add":
                        if (_added.Contains(f)) break;
                        f.Manager = this; f.ContainerId = container; f.Tag = tag ?? f.Tag; f.IsRemoving = false;
                        _added.Add(f);
                        Platform.Guard(() => Activity.OnAttachFragment(f));
                        f.MoveTo(Target);
                        break;
                    case "remove":
                        if (!_added.Remove(f)) break;
                        f.IsRemoving = true;
                        f.MoveTo(Fragment.Detached);
                        break;
                    case "hide": case "show":
                        bool hide = cmd == "hide";
                        if (f.IsHidden == hide) break;
                        f.IsHidden = hide;
                        if (f.View != null) f.View.Visibility = hide ? ViewStates.Gone : ViewStates.Visible;
                        Platform.Guard(() => f.OnHiddenChanged(hide));
                        break;
                }
            }
            if (!reverse && t.BackStack) { _backStack.Add(t); BackStackChanged?.Invoke(this, EventArgs.Empty); }
        }
        static string Invert(string c) => c == "add" ? "remove" : c == "remove" ? "add" : c == "hide" ? "show" : "hide";

        internal void Expand(FragmentTransaction t, int container)
        {
            foreach (var f in _added.Where(f => f.ContainerId == container).ToList()) t.Ops.Add(("remove", f, container, f.Tag));
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _fm;
        internal readonly List<(string Cmd, Fragment Fragment, int Container, string Tag)> Ops = new List<(string, Fragment, int, string)>();
        internal bool BackStack;
        internal FragmentTransaction(FragmentManager fm) { _fm = fm; }
        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { Ops.Add(("add", fragment, containerViewId, tag)); return this; }
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { _fm.Expand(this, containerViewId); return Add(containerViewId, fragment, tag); }
        public FragmentTransaction Remove(Fragment fragment) { Ops.Add(("remove", fragment, fragment.ContainerId, fragment.Tag)); return this; }
        public FragmentTransaction Hide(Fragment fragment) { Ops.Add(("hide", fragment, fragment.ContainerId, fragment.Tag)); return this; }
        public FragmentTransaction Show(Fragment fragment) { Ops.Add(("show", fragment, fragment.ContainerId, fragment.Tag)); return this; }
        /// <summary>
        /// Detach is a full Remove here, so the fragment leaves the manager and runs OnDestroy and
        /// OnDetach. Android keeps a detached fragment in the manager and only destroys its view.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => Remove(fragment);
        public FragmentTransaction Attach(Fragment fragment) => Add(fragment.ContainerId, fragment, fragment.Tag);
        /// <summary>
        /// Custom animations and transitions are ignored by this stub. Android plays them when the
        /// transaction runs.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        /// <summary>
        /// The back stack name is dropped here. Android keeps it so that a named entry can be
        /// popped.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { BackStack = true; return this; }
        /// <summary>
        /// Commit always returns 0 here. Android returns the back stack entry id when
        /// AddToBackStack was called, and a negative number otherwise.
        /// </summary>
        public int Commit() { _fm.Enqueue(this); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        public void CommitNow() { _fm.Enqueue(this); _fm.ExecutePendingTransactions(); }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public const int DefaultAll = -1, DefaultSound = 1, DefaultVibrate = 2, DefaultLights = 4;
        public class Builder : Notification.Builder
        {
            public Builder(Context context) : base(context) { }
            public new Builder SetContentTitle(string s) { base.SetContentTitle(s); return this; }
            public new Builder SetContentText(string s) { base.SetContentText(s); return this; }
            public new Builder SetSmallIcon(int icon) { base.SetSmallIcon(icon); return this; }
            public new Builder SetAutoCancel(bool b) { base.SetAutoCancel(b); return this; }
            public new Builder SetContentIntent(PendingIntent p) { base.SetContentIntent(p); return this; }
            public new Builder SetDefaults(int d) { base.SetDefaults(d); return this; }
            public new Builder SetExtras(Bundle b) { base.SetExtras(b); return this; }
            /// <summary>
            /// SetStyle here, and BigText below, ignore their arguments, so the notification never
            /// gets an expanded style. Android applies the style.
            /// </summary>
            public Builder SetStyle(Style style) => this;
        }
        public class Style : Java.Lang.Object { }
        public class BigTextStyle : Style { public BigTextStyle BigText(string s) => this; }
    }
}

namespace Android.Support.V4.Util
{
    // A least-recently-used cache bounded by the sum of SizeOf over its entries.
    public class LruCache : Java.Lang.Object
    {
        readonly LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> _order = new LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>();
        readonly Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>> _map = new Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>>();
        int _size, _max;
        public LruCache(int maxSize) { _max = maxSize; }
        protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value) => 1;
        protected virtual void EntryRemoved(bool evicted, Java.Lang.Object key, Java.Lang.Object oldValue, Java.Lang.Object newValue) { }
        public int Size() => _size;
        public int MaxSize() => _max;
        public Java.Lang.Object Get(Java.Lang.Object key)
        {
            if (!_map.TryGetValue(key, out var n)) return null;
            _order.Remove(n); _order.AddFirst(n);
            return n.Value.Value;
        }
        public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            var old = Remove(key, false, value);
            var n = _order.AddFirst(new KeyValuePair<Java.Lang.Object, Java.Lang.Object>(key, value));
            _map[key] = n; _size += SizeOf(key, value);
            while (_size > _max && _order.Last != null && _order.Last != n) Remove(_order.Last.Value.Key, true, null);
            return old;
        }
        public Java.Lang.Object Remove(Java.Lang.Object key) => Remove(key, false, null);
        Java.Lang.Object Remove(Java.Lang.Object key, bool evicted, Java.Lang.Object newValue)
        {
            if (!_map.TryGetValue(key, out var n)) return null;
            _map.Remove(key); _order.Remove(n); _size -= SizeOf(key, n.Value.Value);
            EntryRemoved(evicted, key, n.Value.Value, newValue);
            return n.Value.Value;
        }
        public void EvictAll() { foreach (var k in _map.Keys.ToList()) Remove(k, true, null); }
    }
}
