// Stand-in for the Android platform (Mono.Android): Android.App - Application, Activity (lifecycle, content view,
// menus, results), Dialog and AlertDialog, notifications, PendingIntent, services and the manifest attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidHost;

namespace Android.App
{
    public class Application : ContextWrapper
    {
        internal static Application Current;
        public Application() { }
        public Application(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public static Context Context => Current ?? (Current = new Application());
        public static SynchronizationContext SynchronizationContext => Platform.Context;
        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public override Context ApplicationContext => this;
    }

    public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

    public class Activity : ContextThemeWrapper
    {
        internal const int Destroyed = -1, Initial = 0, Created = 1, Started = 2, Resumed = 3;
        internal int State;
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        Window _window;
        string _title;
        ActionBar _actionBar;
        Menu _menu;

        public Activity() { }
        public Activity(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        internal void Attach(Intent intent, Activity caller, int requestCode) { Intent = intent; Caller = caller; RequestCode = requestCode; }
        public Intent Intent { get; set; }
        public Application Application => Application.Current;
        public override Context ApplicationContext => Application.Context;
        public Window Window => _window ?? (_window = new Window(this));
        public virtual LayoutInflater LayoutInflater => LayoutInflater.FromContext(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => Window.DecorView.FindFocus();
        public Android.Media.Stream VolumeControlStream { get; set; }
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed => State == Destroyed;
        public ActionBar ActionBar => _actionBar ?? (_actionBar = new ActionBar(this));
        public string Title { get => _title ?? GetType().GetCustomAttributes(typeof(ActivityAttribute), false).OfType<ActivityAttribute>().FirstOrDefault()?.Label; set => _title = value; }
        public Java.Lang.ICharSequence TitleFormatted { get => Title == null ? null : new Java.Lang.String(Title); set => Title = value?.ToString(); }
        public ComponentName ComponentName => new ComponentName(PackageName, GetType().FullName);
        public Activity Parent => null;
        public ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        protected virtual void OnRestoreInstanceState(Bundle savedInstanceState) { }
        protected virtual void OnUserLeaveHint() { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) { }
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnMenuItemSelected(int featureId, IMenuItem item) => OnOptionsItemSelected(item);
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) { if (keyCode == Keycode.Back) { OnBackPressed(); return true; } return false; }
        public virtual void InvalidateOptionsMenu() { _menu = null; }
        public virtual void OnAttachedToWindow() { }

        // Moves the lifecycle to the target state, calling the callbacks in Android's order.
        internal void Perform(int target)
        {
            while (State != target && State != Destroyed)
            {
                int from = State;
                if (target > State)
                {
                    // OnCreate always receives a null bundle in this stub, and Perform never calls
                    // OnRestoreInstanceState. Android passes the saved state to an activity it
                    // recreates.
                    if (State == Initial) { State = Created; Platform.Guard(() => { OnCreate(null); OnPostCreate(null); }); }
                    else if (State == Created) { State = Started; Platform.Guard(OnStart); }
                    else { State = Resumed; Platform.Guard(() => { OnResume(); OnPostResume(); }); }
                }
                else
                {
                    if (State == Resumed) { State = Started; Platform.Guard(OnPause); }
                    else if (State == Started) { State = Created; Platform.Guard(() => { OnSaveInstanceState(new Bundle()); OnStop(); }); }
                    else { State = Destroyed; Platform.Guard(OnDestroy); }
                }
                Platform.Guard(DispatchState);
                if (from == State) break;
            }
        }
        internal void DispatchRestart() => Platform.Guard(OnRestart);
        internal virtual void DispatchState() { }
        internal void DispatchNewIntent(Intent intent) { Intent = Intent ?? intent; Platform.Guard(() => OnNewIntent(intent)); }
        internal void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => Platform.Guard(() => OnActivityResult(requestCode, resultCode, data));
        internal void MarkFinishing() => IsFinishing = true;

        // The options menu as the device shows it: created and prepared on demand.
        public IMenu OptionsMenu
        {
            get
            {
                if (_menu == null) { var m = new Menu(this); if (OnCreateOptionsMenu(m)) _menu = m; else return new Menu(this); }
                OnPrepareOptionsMenu(_menu);
                return _menu;
            }
        }

        public virtual void Finish() { if (IsFinishing) return; IsFinishing = true; Platform.Post(() => Platform.Finish(this)); }
        public void FinishAffinity() { foreach (var a in Platform.Stack.ToList()) a.Finish(); }
        public void SetResult(Result resultCode) { ResultCode = resultCode; }
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        /// <summary>
        /// This does nothing in this stub, so no transition plays, unlike Android.
        /// </summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) { }
        public override void StartActivity(Intent intent) => Platform.StartActivity(this, intent);
        public virtual void StartActivityForResult(Intent intent, int requestCode) => Platform.StartActivity(this, intent, requestCode);
        public void StartActivityForResult(Type type, int requestCode) => StartActivityForResult(new Intent(this, type), requestCode);
        public void StartIntentSenderForResult(IntentSender intent, int requestCode, Intent fillInIntent, ActivityFlags flagsMask, ActivityFlags flagsValues, int extraFlags)
        {
            if (intent?.Intent != null) Platform.StartActivity(this, intent.Intent, requestCode);
            else { Platform.Emit("intent", "sender"); Platform.Post(() => DispatchActivityResult(requestCode, Result.Canceled, null)); }
        }
        public void RunOnUiThread(Action action) => Platform.RunOnUi(action);
        public void RunOnUiThread(Java.Lang.IRunnable action) => Platform.RunOnUi(action.Run);
        public virtual void SetContentView(int layoutResID) { Window.Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Window.Content, true); }
        public virtual void SetContentView(View view) { Window.Content.RemoveAllViews(); Window.Content.AddView(view); }
        public virtual void SetContentView(View view, ViewGroup.LayoutParams lp) { Window.Content.RemoveAllViews(); Window.Content.AddView(view, lp); }
        public void AddContentView(View view, ViewGroup.LayoutParams lp) => Window.Content.AddView(view, lp);
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public bool RequestWindowFeature(WindowFeatures feature) => true;
        public void SetTitle(int titleId) => Title = GetString(titleId);
        public override Java.Lang.Object GetSystemService(string name) => name == LayoutInflaterService ? LayoutInflater : base.GetSystemService(name);
    }

    public class ActionBar : Java.Lang.Object
    {
        readonly Activity _a;
        internal ActionBar(Activity a) { _a = a; }
        public string Title { get => _a.Title; set => _a.Title = value; }
        public string Subtitle { get; set; }
        public bool IsShowing { get; private set; } = true;
        public void SetHomeButtonEnabled(bool enabled) { }
        public void SetDisplayHomeAsUpEnabled(bool enabled) { }
        public void SetDisplayShowHomeEnabled(bool enabled) { }
        public void SetIcon(int resId) { }
        public void SetIcon(Drawable icon) { }
        public void SetBackgroundDrawable(Drawable d) { }
        public void Show() => IsShowing = true;
        public void Hide() => IsShowing = false;
    }

    public interface IDialogInterface : IJavaObject { void Cancel(); void Dismiss(); }

    public class DialogClickEventArgs : EventArgs { public DialogClickEventArgs(int which) { Which = which; } public int Which { get; } }

    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window _window;
        bool _created;
        EventHandler _cancelHandler;
        IDialogInterfaceOnCancelListener _cancelListener;
        IDialogInterfaceOnShowListener _showListener;
        IDialogInterfaceOnDismissListener _dismissListener;
        public Dialog(Context context) { Context = context; OwnerActivity = context as Activity; }
        public Dialog(Context context, int themeResId) : this(context) { }
        public Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context) { Cancelable = cancelable; _cancelHandler = cancelHandler; }
        public Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context) { Cancelable = cancelable; _cancelListener = cancelListener; }
        public Dialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Context = Platform.TopActivity ?? Application.Context; OwnerActivity = Context as Activity; }
        public Context Context { get; }
        public Activity OwnerActivity { get; set; }
        public Window Window => _window ?? (_window = new Window(Context));
        public LayoutInflater LayoutInflater => LayoutInflater.FromContext(Context);
        public bool IsShowing => Platform.Dialogs.Contains(this);
        internal bool Cancelable = true;
        internal string TitleText;
        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed() { if (Cancelable) Cancel(); }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }
        public virtual void Show()
        {
            if (!_created) { _created = true; OnCreate(null); }
            if (IsShowing) return;
            Platform.Dialogs.Add(this);
            OnStart();
            ShowEvent?.Invoke(this, EventArgs.Empty);
            _showListener?.OnShow(this);
        }
        public virtual void Dismiss()
        {
            if (!Platform.Dialogs.Remove(this)) return;
            OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
            _dismissListener?.OnDismiss(this);
        }
        /// <summary>
        /// This stub runs the cancel events and listeners on every call, even when the dialog is
        /// not showing. Android notifies its cancel listener only once per dialog.
        /// </summary>
        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _cancelHandler?.Invoke(this, EventArgs.Empty);
            _cancelListener?.OnCancel(this);
            Dismiss();
        }
        /// <summary>
        /// Hide removes the dialog from the shown list in this stub, so a later Dismiss returns
        /// early without OnStop or the dismiss listeners. On Android, dismissing a hidden dialog
        /// still runs them.
        /// </summary>
        public void Hide() => Platform.Dialogs.Remove(this);
        public bool RequestWindowFeature(int featureId) => true;
        public virtual void SetContentView(int layoutResID) { Window.Content.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Window.Content, true); }
        public virtual void SetContentView(View view) { Window.Content.RemoveAllViews(); Window.Content.AddView(view); }
        public virtual void SetContentView(View view, ViewGroup.LayoutParams lp) { Window.Content.RemoveAllViews(); Window.Content.AddView(view, lp); }
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.DecorView.FindViewById<T>(id);
        public virtual void SetTitle(string title) => TitleText = title;
        public virtual void SetTitle(int titleId) => TitleText = Context.GetString(titleId);
        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Ignored in this stub. Android dismisses the dialog on a touch outside it when this is
        /// set.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public void SetOnShowListener(IDialogInterfaceOnShowListener l) => _showListener = l;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener l) => _cancelListener = l;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener l) => _dismissListener = l;
        internal string Title => TitleText;
    }

    public class DialogKeyEventArgs : EventArgs { public Keycode KeyCode { get; set; } public KeyEvent Event { get; set; } public bool Handled { get; set; } }

    public enum DialogButtonType { Positive = -1, Negative = -2, Neutral = -3 }

    public class AlertDialog : Dialog
    {
        internal string Message;
        internal View CustomView;
        internal readonly List<(int Which, string Text, Action<Dialog, int> Click)> Buttons = new List<(int, string, Action<Dialog, int>)>();
        internal string[] Items;
        internal Action<Dialog, int> ItemClick;
        internal int CheckedItem = -1;
        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int theme) : base(context) { }
        public AlertDialog(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public void SetMessage(string message) { Message = message; Build(); }
        public override void SetTitle(string title) { base.SetTitle(title); Build(); }
        public void SetView(View view) { CustomView = view; Build(); }
        public void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler) { SetButtonInternal(which, text, handler); Build(); }
        public Button GetButton(int which) => FindViewById<Button>(which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3);
        internal void SetButtonInternal(int which, string text, EventHandler<DialogClickEventArgs> handler)
        {
            Buttons.RemoveAll(b => b.Which == which);
            Buttons.Add((which, text, (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w))));
        }
        public override void Show() { if (Window.Content.ChildCount == 0) Build(); base.Show(); }

        // The dialog's views: title, message, items, the custom view and the buttons (android:id/button1..3).
        internal void Build()
        {
            var root = new LinearLayout(Context) { Orientation = Orientation.Vertical };
            if (Title != null) root.AddView(new TextView(Context) { Id = Android.Resource.Id.Title, Text = Title });
            if (Message != null) root.AddView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = Message });
            if (Items != null)
            {
                var list = new LinearLayout(Context) { Id = Android.Resource.Id.List, Orientation = Orientation.Vertical };
                for (int i = 0; i < Items.Length; i++)
                {
                    int which = i;
                    View item = CheckedItem >= 0 ? new RadioButton(Context) { Text = Items[i], Checked = i == CheckedItem } : new TextView(Context) { Text = Items[i] };
                    item.Click += (s, e) => { ItemClick?.Invoke(this, which); if (CheckedItem < 0) Dismiss(); else CheckedItem = which; };
                    list.AddView(item);
                }
                root.AddView(list);
            }
            if (CustomView != null) { (CustomView.Parent as ViewGroup)?.RemoveView(CustomView); root.AddView(CustomView); }
            foreach (var b in Buttons.OrderBy(b => -b.Which))
            {
                var (which, text, click) = b;
                var button = new Button(Context) { Id = which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3, Text = text };
                button.Click += (s, e) => { click?.Invoke(this, which); Dismiss(); };
                root.AddView(button);
            }
            SetContentView(root);
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context _context;
            string _title, _message;
            View _view;
            bool _cancelable = true;
            string[] _items;
            int _checked = -1;
            Action<Dialog, int> _itemClick;
            IDialogInterfaceOnCancelListener _cancel;
            IDialogInterfaceOnDismissListener _dismiss;
            EventHandler _cancelEvent;
            readonly List<(int, string, EventHandler<DialogClickEventArgs>)> _buttons = new List<(int, string, EventHandler<DialogClickEventArgs>)>();
            public Builder(Context context) { _context = context; }
            public Builder(Context context, int theme) { _context = context; }
            public Context Context => _context;
            string S(int id) => _context.GetString(id);
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetTitle(int id) { _title = S(id); return this; }
            public Builder SetTitle(Java.Lang.ICharSequence title) { _title = title?.ToString(); return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetMessage(int id) { _message = S(id); return this; }
            public Builder SetMessage(Java.Lang.ICharSequence message) { _message = message?.ToString(); return this; }
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetView(int layoutResId) { _view = LayoutInflater.FromContext(_context).Inflate(layoutResId, null); return this; }
            /// <summary>
            /// Icons are ignored in this stub, and no icon is shown on the dialog.
            /// </summary>
            public Builder SetIcon(int iconId) => this;
            public Builder SetIcon(Drawable icon) => this;
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-1, text, handler)); return this; }
            public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(S(textId), handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-2, text, handler)); return this; }
            public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(S(textId), handler);
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons.Add((-3, text, handler)); return this; }
            public Builder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(S(textId), handler);
            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener l) => SetPositiveButton(text, (s, e) => l?.OnClick((IDialogInterface)s, e.Which));
            public Builder SetNegativeButton(string text, IDialogInterfaceOnClickListener l) => SetNegativeButton(text, (s, e) => l?.OnClick((IDialogInterface)s, e.Which));
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _items = items; _itemClick = (d, w) => handler?.Invoke(d, new DialogClickEventArgs(w)); return this; }
            public Builder SetItems(int itemsId, EventHandler<DialogClickEventArgs> handler) => SetItems(Platform.Res.Array(itemsId)?.ToArray() ?? new string[0], handler);
            /// <summary>
            /// A checkedItem of -1 becomes 0 here, so the first item starts checked. On Android, -1
            /// means no item is checked.
            /// </summary>
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler) { SetItems(items, handler); _checked = Math.Max(0, checkedItem); return this; }
            public Builder SetOnCancelListener(IDialogInterfaceOnCancelListener l) { _cancel = l; return this; }
            public Builder SetOnDismissListener(IDialogInterfaceOnDismissListener l) { _dismiss = l; return this; }
            public Builder SetOnCancelListener(EventHandler h) { _cancelEvent = h; return this; }
            public AlertDialog Create()
            {
                var d = new AlertDialog(_context, _cancelable, _cancelEvent, _cancel) { Message = _message, CustomView = _view, Items = _items, ItemClick = _itemClick, CheckedItem = _checked };
                d.TitleText = _title;
                foreach (var (w, t, h) in _buttons) d.SetButtonInternal(w, t, h);
                if (_dismiss != null) d.SetOnDismissListener(_dismiss);
                d.Build();
                return d;
            }
            public AlertDialog Show() { var d = Create(); d.Show(); return d; }
        }
        AlertDialog(Context c, bool cancelable, EventHandler cancelEvent, IDialogInterfaceOnCancelListener l) : base(c, cancelable, l) { if (cancelEvent != null) CancelEvent += cancelEvent; }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        /// <summary>
        /// The style is ignored here, so no progress bar is ever built; the dialog shows only its
        /// title and message.
        /// </summary>
        public void SetProgressStyle(ProgressDialogStyle style) { }
        public static ProgressDialog Show(Context context, string title, string message) { var d = new ProgressDialog(context); d.TitleText = title; d.Message = message; d.Show(); return d; }
    }
    public enum ProgressDialogStyle { Spinner = 0, Horizontal = 1 }

    // ---- notifications ----
    [Flags] public enum NotificationDefaults { Sound = 1, Vibrate = 2, Lights = 4, All = -1 }
    [Flags] public enum NotificationFlags { AutoCancel = 16 }
    public class Notification : Java.Lang.Object
    {
        public string ContentTitle, ContentText;
        public PendingIntent ContentIntent;
        public Bundle Extras;
        public NotificationDefaults Defaults;
        public NotificationFlags Flags;
        public int Icon;
        public class Builder : Java.Lang.Object
        {
            readonly Notification _n = new Notification();
            public Builder(Context context) { }
            public Builder SetContentTitle(string s) { _n.ContentTitle = s; return this; }
            public Builder SetContentText(string s) { _n.ContentText = s; return this; }
            public Builder SetContentTitle(Java.Lang.ICharSequence s) { _n.ContentTitle = s?.ToString(); return this; }
            public Builder SetContentText(Java.Lang.ICharSequence s) { _n.ContentText = s?.ToString(); return this; }
            public Builder SetSmallIcon(int icon) { _n.Icon = icon; return this; }
            public Builder SetAutoCancel(bool b) { if (b) _n.Flags |= NotificationFlags.AutoCancel; return this; }
            public Builder SetContentIntent(PendingIntent p) { _n.ContentIntent = p; return this; }
            public Builder SetDefaults(int d) { _n.Defaults = (NotificationDefaults)d; return this; }
            public Builder SetExtras(Bundle b) { _n.Extras = b; return this; }
            public Notification Build() => _n;
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        internal readonly Dictionary<int, Notification> Shown = new Dictionary<int, Notification>();
        public static NotificationManager FromContext(Context c) => Instance;
        /// <summary>
        /// In this stub the notification is only recorded and written to the output. Nothing is
        /// posted to a status bar, and tapping it can only be imitated through ContentIntent.
        /// </summary>
        public void Notify(int id, Notification n) { Shown[id] = n; Platform.Emit("notification", n.ContentTitle + " " + n.ContentText); }
        public void Notify(string tag, int id, Notification n) => Notify(id, n);
        public void Cancel(int id) => Shown.Remove(id);
        public void CancelAll() => Shown.Clear();
    }

    [Flags] public enum PendingIntentFlags { OneShot = 0x40000000, NoCreate = 0x20000000, CancelCurrent = 0x10000000, UpdateCurrent = 0x08000000, Immutable = 0x04000000 }
    public sealed class PendingIntent : Java.Lang.Object, IParcelable
    {
        readonly Context _ctx;
        readonly int _kind;
        PendingIntent(Context c, Intent i, int kind) { _ctx = c; Intent = i; _kind = kind; }
        public Intent Intent { get; }
        public IntentSender IntentSender => new IntentSender(Intent);
        /// <summary>
        /// requestCode and flags are ignored, so each call makes a new PendingIntent. On Android
        /// these match or update an existing one, and NoCreate gives null when none exists.
        /// </summary>
        public static PendingIntent GetActivity(Context c, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(c, intent, 0);
        public static PendingIntent GetBroadcast(Context c, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(c, intent, 1);
        public static PendingIntent GetService(Context c, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(c, intent, 2);
        public void Send()
        {
            if (_kind == 0) Platform.StartActivity(_ctx, Intent);
            else if (_kind == 1) _ctx.SendBroadcast(Intent);
            else _ctx.StartService(Intent);
        }
        /// <summary>
        /// Does nothing here; a later Send still works, unlike on Android.
        /// </summary>
        public void Cancel() { }
    }

    // ---- services ----
    public enum StartCommandResult { NotSticky = 2, Sticky = 1, RedeliverIntent = 3 }
    [Flags] public enum StartCommandFlags { None = 0, Redelivery = 1, Retry = 2 }
    public abstract class Service : ContextWrapper
    {
        protected Service() { }
        protected Service(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Application Application => Application.Current;
        public override Context ApplicationContext => Application.Context;
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
        public abstract IBinder OnBind(Intent intent);
        /// <summary>
        /// Neither overload stops the service or calls OnDestroy in this stub, unlike Android.
        /// </summary>
        public void StopSelf() { }
        public void StopSelf(int startId) { }
    }
    public abstract class IntentService : Service
    {
        protected IntentService() { }
        protected IntentService(string name) { }
        protected IntentService(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        protected abstract void OnHandleIntent(Intent intent);
        /// <summary>
        /// OnHandleIntent runs on the thread that calls HandleIntent, with OnDestroy posted
        /// afterwards. Android's IntentService handles intents on its own worker thread.
        /// </summary>
        internal void HandleIntent(Intent intent) { OnHandleIntent(intent); Platform.Post(OnDestroy); }
        public override IBinder OnBind(Intent intent) => null;
    }

    // ---- manifest attributes ----
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public bool ExcludeFromRecents { get; set; }
        public bool HardwareAccelerated { get; set; }
        public bool NoHistory { get; set; }
        public bool Exported { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public string ParentActivity { get; set; }
        public string TaskAffinity { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool Debuggable { get; set; }
        public bool AllowBackup { get; set; }
        public bool LargeHeap { get; set; }
        public bool HardwareAccelerated { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions ?? new string[0]; }
        public string[] Actions { get; }
        public string[] Categories { get; set; }
        public string DataScheme { get; set; }
        public string DataHost { get; set; }
        public string DataPath { get; set; }
        public string DataPathPrefix { get; set; }
        public string DataMimeType { get; set; }
        public string[] DataSchemes { get; set; }
        public string Label { get; set; }
        public string Icon { get; set; }
        public int Priority { get; set; }
        public bool AutoVerify { get; set; }
        internal bool Matches(Intent i)
        {
            // Categories and the intent's MIME type are not checked in this match, while Android
            // also requires each of the intent's categories to appear in the filter.
            if (!Actions.Contains(i.Action)) return false;
            var schemes = (DataSchemes ?? new string[0]).Concat(DataScheme != null ? new[] { DataScheme } : new string[0]).ToList();
            if (schemes.Count == 0) return i.Data == null || DataMimeType != null;
            if (i.Data == null || !schemes.Any(s => string.Equals(s, i.Data.Scheme, StringComparison.OrdinalIgnoreCase))) return false;
            if (DataHost != null && DataHost != "*" && !string.Equals(DataHost, i.Data.Host, StringComparison.OrdinalIgnoreCase)) return false;
            if (DataPathPrefix != null && !(i.Data.Path ?? "").StartsWith(DataPathPrefix)) return false;
            return DataPath == null || i.Data.Path == DataPath;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Exported { get; set; }
        public bool Enabled { get; set; }
        public string Permission { get; set; }
        public string Process { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class MetaDataAttribute : Attribute
    {
        public MetaDataAttribute(string name) { Name = name; }
        public string Name { get; }
        public string Value { get; set; }
        public string Resource { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class UsesPermissionAttribute : Attribute { public UsesPermissionAttribute() { } public UsesPermissionAttribute(string name) { Name = name; } public string Name { get; set; } }
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PermissionAttribute : Attribute { public string Name { get; set; } public Protection ProtectionLevel { get; set; } }
    public enum Protection { Normal = 0, Dangerous = 1, Signature = 2 }
}
