// Stand-in for the Android platform (Mono.Android): Android.Views - View and ViewGroup trees, the layout inflater
// that builds them from the app's Resources/layout/*.xml, Window, menus, input events; Android.Views.Animations,
// Android.Views.InputMethods and Android.Animation (animations end at once and call their listeners; long value
// animators, i.e. clocks, run in real time).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;
using AndroidHost;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum GravityFlags { NoGravity = 0, Top = 48, Bottom = 80, Left = 3, Right = 5, Start = 8388611, End = 8388613, CenterVertical = 16, CenterHorizontal = 1, Center = 17, FillVertical = 112, FillHorizontal = 7, Fill = 119 }
    public enum LayerType { None = 0, Software = 1, Hardware = 2 }
    public enum Keycode { Unknown = 0, Home = 3, Back = 4, DpadCenter = 23, Menu = 82, Search = 84, Enter = 66, Del = 67 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
    [Flags] public enum WindowManagerFlags { DimBehind = 2, NotFocusable = 8, NotTouchModal = 32, KeepScreenOn = 128, LayoutNoLimits = 512, Fullscreen = 1024, ForceNotFullscreen = 2048, TranslucentStatus = 67108864 }
    public enum WindowFeatures { NoTitle = 1, Progress = 2, IndeterminateProgress = 5, ActionBar = 8, ActionBarOverlay = 9, ActionModeOverlay = 10 }
    [Flags] public enum SoftInput { StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, AdjustResize = 16, AdjustPan = 32, AdjustNothing = 48 }
    [Flags] public enum ShowAsAction { Never = 0, IfRoom = 1, Always = 2, WithText = 4, CollapseActionView = 8 }
    public enum ActionModeType { Primary = 0, Floating = 1 }

    public class InflateException : Exception { public InflateException(string message) : base(message) { } }

    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        ActionMode StartActionModeForChild(View originalView, ActionMode.ICallback callback);
        void RequestDisallowInterceptTouchEvent(bool disallow);
    }

    public class View : Java.Lang.Object
    {
        public const int NoId = -1;
        static readonly Android.OS.Binder s_token = new Android.OS.Binder();
        Dictionary<int, Java.Lang.Object> _tags;
        IOnClickListener _click;
        IOnLongClickListener _longClick;
        IOnTouchListener _touch;
        bool _focused;
        internal bool Attached;
        ViewTreeObserver _observer;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { if (attrs is AttributeSet a) ReadAttrs(a); }
        public View(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
        public View(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Context = (Context)Platform.TopActivity ?? Application.Context; }

        void ReadAttrs(AttributeSet a)
        {
            if (a.Android("id") is string id) Id = Platform.Res.IdFor(id.Substring(id.IndexOf('/') + 1));
            if (a.Android("visibility") is string v) Visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
            if (a.Android("enabled") == "false") Enabled = false;
            if (a.Android("tag") is string tag) Tag = tag;
            if (a.Android("contentDescription") is string cd) ContentDescription = cd;
            if (a.Android("clickable") is string c) Clickable = c == "true";
            if (a.Android("background") is string bg) Background = new ColorDrawable { Name = bg };
        }

        public Context Context { get; }
        public int Id { get; set; } = NoId;
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Clickable { get; set; }
        public bool LongClickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public virtual bool Selected { get; set; }
        public bool Activated { get; set; }
        public bool Pressed { get; set; }
        public bool HapticFeedbackEnabled { get; set; }
        public bool SoundEffectsEnabled { get; set; }
        public bool HorizontalScrollBarEnabled { get; set; }
        public bool VerticalScrollBarEnabled { get; set; }
        public string ContentDescription { get; set; }
        public Java.Lang.Object Tag { get; set; }
        public Drawable Background { get; set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Resources Resources => Context.Resources;
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Right => Left + Width;
        public int Bottom => Top + Height;
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public float Alpha { get; set; } = 1f;
        public float TranslationX { get; set; }
        public float TranslationY { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;
        public float Rotation { get; set; }
        public float PivotX { get; set; }
        public float PivotY { get; set; }
        public float Elevation { get; set; }
        public int ScrollX { get; set; }
        public int ScrollY { get; set; }
        public float X { get => Left + TranslationX; set => TranslationX = value - Left; }
        public float Y { get => Top + TranslationY; set => TranslationY = value - Top; }
        public float GetX() => X;
        public float GetY() => Y;
        public void SetX(float x) => X = x;
        public void SetY(float y) => Y = y;
        public IViewParent Parent { get; internal set; }
        public View RootView { get { var v = this; while (v.Parent is View p) v = p; return v; } }
        public IBinder WindowToken => Attached ? s_token : null;
        public bool IsAttachedToWindow => Attached;
        public bool IsShown { get { for (View v = this; v != null; v = v.Parent as View) if (v.Visibility != ViewStates.Visible) return false; return Attached; } }
        public bool IsFocused => _focused;
        public bool HasFocus => FindFocus() != null;
        public Android.Views.Animations.Animation Animation { get; private set; }
        /// <summary>
        /// Each read makes a new Handler, even while the view is detached. Android returns the
        /// window's handler, or null before the view is attached.
        /// </summary>
        public Handler Handler => new Handler();
        public ViewTreeObserver ViewTreeObserver => _observer ?? (_observer = new ViewTreeObserver());
        public Java.Lang.Object GetTag(int key) => _tags != null && _tags.TryGetValue(key, out var t) ? t : null;
        public void SetTag(int key, Java.Lang.Object tag) => (_tags ?? (_tags = new Dictionary<int, Java.Lang.Object>()))[key] = tag;

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;
        public event EventHandler<ViewDetachedFromWindowEventArgs> ViewDetachedFromWindow;
        public void SetOnClickListener(IOnClickListener l) { _click = l; Clickable = true; }
        public void SetOnLongClickListener(IOnLongClickListener l) { _longClick = l; LongClickable = true; }
        public void SetOnTouchListener(IOnTouchListener l) => _touch = l;
        internal virtual bool HandlesClick => Click != null || _click != null;
        internal bool HandlesLongClick => LongClick != null || _longClick != null;
        public virtual bool PerformClick()
        {
            if (!HandlesClick) return false;
            Click?.Invoke(this, EventArgs.Empty);
            _click?.OnClick(this);
            return true;
        }
        public bool CallOnClick() => PerformClick();
        public bool PerformLongClick()
        {
            var e = new LongClickEventArgs(true);
            LongClick?.Invoke(this, e);
            return (_longClick?.OnLongClick(this) ?? false) || LongClick != null;
        }
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (_touch != null && _touch.OnTouch(this, e)) return true;
            var args = new TouchEventArgs(true, e);
            if (Touch != null) { Touch(this, args); if (args.Handled) return true; }
            return OnTouchEvent(e);
        }
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e) => false;
        internal bool DispatchKey(Keycode code)
        {
            var e = new KeyEventArgs(true, code, new KeyEvent(KeyEventActions.Down, code)) { Handled = false };
            KeyPress?.Invoke(this, e);
            return e.Handled || OnKeyDown(code, e.Event);
        }

        /// <summary>
        /// Focus is granted whatever Focusable, Enabled or visibility say, and the method always
        /// returns true. Android refuses views that cannot take focus and returns false for them.
        /// </summary>
        public virtual bool RequestFocus()
        {
            var old = RootView.FindFocus();
            if (old == this) return true;
            if (old != null) old.SetFocused(false);
            SetFocused(true);
            return true;
        }
        public bool RequestFocus(FocusSearchDirection direction) => RequestFocus();
        public virtual void ClearFocus() { if (_focused) SetFocused(false); }
        void SetFocused(bool f) { _focused = f; FocusChange?.Invoke(this, new FocusChangeEventArgs(true, f)); OnFocusChanged(f, FocusSearchDirection.Down, null); }
        protected virtual void OnFocusChanged(bool gainFocus, FocusSearchDirection direction, Rect previouslyFocusedRect) { }
        public virtual View FindFocus() => _focused ? this : null;

        public View FindViewById(int id) => id == NoId ? null : FindViewTraversal(id);
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);
        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;
        public View FindViewWithTag(Java.Lang.Object tag) => Traverse().FirstOrDefault(v => Equals(v.Tag, tag));
        internal virtual IEnumerable<View> Children => Enumerable.Empty<View>();
        internal IEnumerable<View> Traverse() { yield return this; foreach (var c in Children) foreach (var d in c.Traverse()) yield return d; }

        // Attaching to a window gives the view a size (its layout size, or its parent's when that is 0 as with a weight, or
        // match/wrap) before its children, and calls OnSizeChanged once.
        internal void DispatchAttached(bool attach)
        {
            if (Attached == attach) return;
            Attached = attach;
            if (attach)
            {
                var p = Parent as View;
                int w = Size(LayoutParameters?.Width ?? -1, p?.Width ?? Resources.App.DisplayMetrics.WidthPixels);
                int h = Size(LayoutParameters?.Height ?? -1, p?.Height ?? Resources.App.DisplayMetrics.HeightPixels);
                Platform.Guard(OnAttachedToWindow);
                ViewAttachedToWindow?.Invoke(this, new ViewAttachedToWindowEventArgs(this));
                if (w != Width || h != Height) SetFrame(w, h);
                foreach (var c in Children.ToList()) c.DispatchAttached(true);
            }
            else
            {
                foreach (var c in Children.ToList()) c.DispatchAttached(false);
                Platform.Guard(OnDetachedFromWindow);
                ViewDetachedFromWindow?.Invoke(this, new ViewDetachedFromWindowEventArgs(this));
            }
        }
        static int Size(int spec, int parent) => spec > 0 ? spec : parent;
        void SetFrame(int w, int h)
        {
            int ow = Width, oh = Height;
            Width = MeasuredWidth = w; Height = MeasuredHeight = h;
            Platform.Guard(() => OnSizeChanged(w, h, ow, oh));
            _observer?.RaiseGlobalLayout();
        }
        internal void FinishInflate() => OnFinishInflate();
        protected virtual void OnFinishInflate() { }
        protected virtual void OnAttachedToWindow() { }
        protected virtual void OnDetachedFromWindow() { }
        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
        protected virtual void OnDraw(Canvas canvas) { }
        public virtual void Draw(Canvas canvas) => OnDraw(canvas);
        /// <summary>
        /// Only the size bits of each spec are kept, whatever the mode. Android's default takes the
        /// suggested minimum size when the mode is Unspecified.
        /// </summary>
        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) => SetMeasuredDimension(MeasureSpec.GetSize(widthMeasureSpec), MeasureSpec.GetSize(heightMeasureSpec));
        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }
        protected void SetMeasuredDimension(int w, int h) { MeasuredWidth = w; MeasuredHeight = h; }
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);
        /// <summary>
        /// OnLayout always gets changed = true. Android passes whether the frame actually moved or
        /// resized.
        /// </summary>
        public void Layout(int l, int t, int r, int b) { Left = l; Top = t; if (r - l != Width || b - t != Height) SetFrame(r - l, b - t); OnLayout(true, l, t, r, b); }
        /// <summary>
        /// These calls are no-ops, and no measure, layout or draw pass is ever scheduled. Sizes
        /// change only through attachment and Layout, unlike Android, which reruns layout and
        /// redraws.
        /// </summary>
        public virtual void RequestLayout() { }
        public void Invalidate() { }
        public void PostInvalidate() { }
        public void RefreshDrawableState() { }
        public void ForceLayout() { }
        public void BringToFront() { }
        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);
        public void SetBackgroundResource(int resid) => Background = new Drawable { Name = Platform.Res.NameOf(resid) };
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetLayerType(LayerType type, Paint paint) { }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        /// <summary>
        /// Minimum sizes are ignored here. Android honours them when measuring.
        /// </summary>
        public void SetMinimumHeight(int h) { }
        public void SetMinimumWidth(int w) { }
        public bool Post(Action action) { Platform.Post(action, 0, this); return true; }
        public bool Post(Java.Lang.IRunnable action) { Platform.Post(action.Run, 0, action); return true; }
        public bool PostDelayed(Action action, long delayMillis) { Platform.Post(action, delayMillis, this); return true; }
        public bool PostDelayed(Java.Lang.IRunnable action, long delayMillis) { Platform.Post(action.Run, delayMillis, action); return true; }
        public bool RemoveCallbacks(Java.Lang.IRunnable action) { Platform.RemoveCallbacks(action); return true; }
        public void StartAnimation(Android.Views.Animations.Animation animation) { Animation = animation; animation?.Run(this); }
        public void ClearAnimation() { Animation?.Cancel(); Animation = null; }
        public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);
        public virtual ActionMode StartActionMode(ActionMode.ICallback callback) => Parent?.StartActionModeForChild(this, callback);
        public virtual ActionMode StartActionMode(ActionMode.ICallback callback, ActionModeType type) => StartActionMode(callback);
        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.FromContext(context).Inflate(resource, root);
        public bool PerformHapticFeedback(FeedbackConstants feedback) => true;
        public void PlaySoundEffect(SoundEffects effect) { }

        public interface IOnClickListener : IJavaObject { void OnClick(View v); }
        public interface IOnLongClickListener : IJavaObject { bool OnLongClick(View v); }
        public interface IOnTouchListener : IJavaObject { bool OnTouch(View v, MotionEvent e); }
        public class LongClickEventArgs : EventArgs { public LongClickEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
        public class TouchEventArgs : EventArgs { public TouchEventArgs(bool handled, MotionEvent e) { Handled = handled; Event = e; } public bool Handled { get; set; } public MotionEvent Event { get; } }
        public class FocusChangeEventArgs : EventArgs { public FocusChangeEventArgs(bool handled, bool hasFocus) { Handled = handled; HasFocus = hasFocus; } public bool Handled { get; set; } public bool HasFocus { get; } }
        public class KeyEventArgs : EventArgs { public KeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; } public bool Handled { get; set; } public Keycode KeyCode { get; } public KeyEvent Event { get; } }
        public class ViewAttachedToWindowEventArgs : EventArgs { public ViewAttachedToWindowEventArgs(View v) { AttachedView = v; } public View AttachedView { get; } }
        public class ViewDetachedFromWindowEventArgs : EventArgs { public ViewDetachedFromWindowEventArgs(View v) { DetachedView = v; } public View DetachedView { get; } }
        public static class MeasureSpec
        {
            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & 0x3fffffff) | (int)mode;
            public static int GetSize(int spec) => spec & 0x3fffffff;
            public static MeasureSpecMode GetMode(int spec) => (MeasureSpecMode)(spec & unchecked((int)0xc0000000));
        }
    }
    public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = unchecked((int)0x80000000) }
    public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
    public enum FeedbackConstants { LongPress = 0, VirtualKey = 1, KeyboardTap = 3 }
    public enum SoundEffects { Click = 0 }

    public class ViewTreeObserver : Java.Lang.Object
    {
        public event EventHandler GlobalLayout;
        /// <summary>
        /// PreDraw is never raised by this stub. Android raises it before each frame is drawn.
        /// </summary>
        public event EventHandler<PreDrawEventArgs> PreDraw;
        public bool IsAlive => true;
        internal void RaiseGlobalLayout() => GlobalLayout?.Invoke(this, EventArgs.Empty);
        public class PreDrawEventArgs : EventArgs { public bool Handled { get; set; } = true; }
    }

    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Kids = new List<View>();
        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        public ViewGroup(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        internal override IEnumerable<View> Children => Kids;
        public int ChildCount => Kids.Count;
        public View GetChildAt(int index) => index >= 0 && index < Kids.Count ? Kids[index] : null;
        public int IndexOfChild(View child) => Kids.IndexOf(child);
        public bool ClipChildren { get; set; } = true;
        public bool ClipToPadding { get; set; } = true;
        public DescendantFocusability DescendantFocusability { get; set; }
        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, LayoutParams lp) => AddView(child, -1, lp);
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, MakeParams(width, height));
        public virtual void AddView(View child, int index, LayoutParams lp)
        {
            // Android throws Java.Lang.IllegalStateException with this message. The stub throws a
            // .NET InvalidOperationException, so a handler that catches the Java type misses it.
            if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            child.LayoutParameters = lp;
            child.Parent = this;
            if (index < 0 || index > Kids.Count) Kids.Add(child); else Kids.Insert(index, child);
            if (Attached) child.DispatchAttached(true);
        }
        public virtual void RemoveView(View view) { if (Kids.Remove(view)) Detach(view); }
        public virtual void RemoveViewAt(int index) { var v = Kids[index]; Kids.RemoveAt(index); Detach(v); }
        public virtual void RemoveAllViews() { var all = Kids.ToList(); Kids.Clear(); foreach (var v in all) Detach(v); }
        public void RemoveViews(int start, int count) { for (int i = 0; i < count; i++) RemoveViewAt(start); }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        static void Detach(View v) { v.Parent = null; v.DispatchAttached(false); }
        protected virtual LayoutParams GenerateDefaultLayoutParams() => MakeParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        internal virtual LayoutParams MakeParams(int w, int h) => new MarginLayoutParams(w, h);
        internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var c in Children.ToList()) { var v = c.FindViewTraversal(id); if (v != null) return v; }
            return null;
        }
        public override View FindFocus() => base.FindFocus() ?? Children.Select(c => c.FindFocus()).FirstOrDefault(f => f != null);
        public virtual ActionMode StartActionModeForChild(View originalView, ActionMode.ICallback callback) => Parent != null ? Parent.StartActionModeForChild(originalView, callback) : ActionMode.Start(Context, callback);
        public void RequestDisallowInterceptTouchEvent(bool disallow) { }
        public virtual bool OnInterceptTouchEvent(MotionEvent e) => false;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1, FillParent = -1, WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }
        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source) { if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin); }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }
    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    public class LayoutInflater : Java.Lang.Object
    {
        protected LayoutInflater(Context context) { Context = context; }
        public Context Context { get; }
        public static LayoutInflater FromContext(Context context) => new LayoutInflater(context);
        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot) => Inflater.Inflate(Context, resource, root, attachToRoot);
        public LayoutInflater CloneInContext(Context c) => new LayoutInflater(c);
    }

    // The attributes of one layout element; values stay unresolved ("@string/x") as Android gives them.
    internal sealed class AttributeSet : Java.Lang.Object, IAttributeSet
    {
        internal const string AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly List<XAttribute> _attrs;
        public AttributeSet(XElement e) { _attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList(); }
        public int AttributeCount => _attrs.Count;
        public string GetAttributeName(int index) => _attrs[index].Name.LocalName;
        public string GetAttributeValue(int index) => _attrs[index].Value;
        public string GetAttributeValue(string ns, string name) => (ns == null ? _attrs.FirstOrDefault(a => a.Name.LocalName == name) : _attrs.FirstOrDefault(a => a.Name.LocalName == name && a.Name.NamespaceName == ns))?.Value;
        public bool GetAttributeBooleanValue(string ns, string name, bool def) => Platform.Res.Resolve(GetAttributeValue(ns, name)) is string s ? s == "true" : def;
        public int GetAttributeIntValue(string ns, string name, int def) => int.TryParse(Platform.Res.Resolve(GetAttributeValue(ns, name)), out int v) ? v : def;
        public int GetAttributeResourceValue(string ns, string name, int def) => GetAttributeValue(ns, name) is string s && s.StartsWith("@") ? Platform.Res.Lookup(null, s.Substring(1).TrimStart('+')) : def;
        public string IdAttribute => Android("id");
        internal string Raw(string name, bool framework) => _attrs.FirstOrDefault(a => a.Name.LocalName == name && (a.Name.NamespaceName == AndroidNs) == framework)?.Value ?? GetAttributeValue(null, name);
        internal string Android(string name) => _attrs.FirstOrDefault(a => a.Name.LocalName == name && (a.Name.NamespaceName == AndroidNs || a.Name.Namespace == XNamespace.None))?.Value;
        internal string Text(string name) => Platform.Res.Resolve(Android(name));
    }

    internal static class Inflater
    {
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly string[] s_packages = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
        internal static void Reset() { lock (s_types) s_types.Clear(); }

        public static View Inflate(Context ctx, int layout, ViewGroup root, bool attach)
        {
            var el = Platform.Res.Layout(layout);
            if (el.Name.LocalName == "merge")
            {
                if (root == null || !attach) throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                Children(ctx, el, root);
                return root;
            }
            var view = Create(ctx, el);
            if (root == null) return view;
            var lp = Params(root, el);
            if (attach) { root.AddView(view, lp); return root; }
            view.LayoutParameters = lp;
            return view;
        }

        static View Create(Context ctx, XElement el)
        {
            var name = el.Name.LocalName == "view" ? (string)el.Attribute("class") : el.Name.LocalName;
            var attrs = new AttributeSet(el);
            View v = name == "fragment" ? Fragment(ctx, el, attrs) : Construct(Resolve(name, el.HasElements), ctx, attrs);
            if (v is ViewGroup g) Children(ctx, el, g);
            v.FinishInflate();
            return v;
        }

        static void Children(Context ctx, XElement el, ViewGroup parent)
        {
            foreach (var c in el.Elements())
            {
                var n = c.Name.LocalName;
                // requestFocus and tag elements are skipped outright. In Android, requestFocus
                // gives focus to the enclosing view and tag sets a keyed tag on it.
                if (n == "requestFocus" || n == "tag") continue;
                if (n != "include") { parent.AddView(Create(ctx, c), Params(parent, c)); continue; }
                var layout = (string)c.Attribute("layout");
                var inc = Platform.Res.Layout(Platform.Res.Lookup(null, layout.Substring(1)));
                if (inc.Name.LocalName == "merge") { Children(ctx, inc, parent); continue; }
                var v = Create(ctx, inc);
                var over = new AttributeSet(c);
                if (over.Android("id") is string id) v.Id = Platform.Res.IdFor(id.Substring(id.IndexOf('/') + 1));
                if (over.Android("visibility") is string vis) v.Visibility = vis == "gone" ? ViewStates.Gone : vis == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
                // The include's own layout parameters win as soon as it sets layout_width. Android
                // uses them only when both layout_width and layout_height are given; otherwise it
                // falls back to those of the included root.
                parent.AddView(v, Params(parent, over.Android("layout_width") != null ? c : inc));
            }
        }

        static ViewGroup.LayoutParams Params(ViewGroup parent, XElement el)
        {
            var a = new AttributeSet(el);
            var lp = parent.MakeParams(Dim(a.Text("layout_width")), Dim(a.Text("layout_height")));
            if (lp is ViewGroup.MarginLayoutParams m)
            {
                int all = a.Text("layout_margin") is string s ? Dim(s) : 0;
                m.SetMargins(D(a, "layout_marginLeft", all), D(a, "layout_marginTop", all), D(a, "layout_marginRight", all), D(a, "layout_marginBottom", all));
            }
            if (lp is LinearLayout.LayoutParams ll && a.Text("layout_weight") is string w) ll.Weight = float.Parse(w, CultureInfo.InvariantCulture);
            return lp;
        }
        static int D(AttributeSet a, string n, int def) => a.Text(n) is string s ? Dim(s) : def;
        static int Dim(string s) => s == null || s == "match_parent" || s == "fill_parent" ? -1 : s == "wrap_content" ? -2 : (int)Resources.ParseDimension(s, Resources.App.DisplayMetrics.Density);

        static Type Resolve(string name, bool hasChildren)
        {
            lock (s_types)
            {
                if (s_types.TryGetValue(name, out var t)) return t;
                if (name.Contains('.'))
                    t = Platform.FindAppType(name) ?? typeof(View).Assembly.GetTypes().FirstOrDefault(x => string.Equals(x.FullName, name, StringComparison.OrdinalIgnoreCase));
                else
                    t = s_packages.Select(p => typeof(View).Assembly.GetType(p + name)).FirstOrDefault(x => x != null);
                // A class that cannot be found, or that is not a View, becomes a FrameLayout when
                // the element has children and a plain View otherwise. Android throws
                // InflateException instead.
                if (t == null || !typeof(View).IsAssignableFrom(t)) t = hasChildren ? typeof(FrameLayout) : typeof(View);
                return s_types[name] = t;
            }
        }

        static View Construct(Type t, Context ctx, AttributeSet attrs)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            try
            {
                var c2 = t.GetConstructor(all, null, new[] { typeof(Context), typeof(IAttributeSet) }, null);
                if (c2 != null) return (View)c2.Invoke(new object[] { ctx, attrs });
                var c3 = t.GetConstructor(all, null, new[] { typeof(Context), typeof(IAttributeSet), typeof(int) }, null);
                if (c3 != null) return (View)c3.Invoke(new object[] { ctx, attrs, 0 });
                return (View)t.GetConstructor(all, null, new[] { typeof(Context) }, null).Invoke(new object[] { ctx });
            }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        // <fragment android:name="..."/>: a container with the tag's id holding the fragment's view.
        static View Fragment(Context ctx, XElement el, AttributeSet attrs)
        {
            var holder = new FrameLayout(ctx, attrs);
            var type = Platform.FindAppType(attrs.Android("name") ?? (string)el.Attribute("class"));
            if (type != null && ctx is Android.Support.V4.App.FragmentActivity fa)
            {
                if (holder.Id == View.NoId) holder.Id = Platform.Res.IdFor("fragment_" + type.Name);
                var f = (Android.Support.V4.App.Fragment)Platform.Create(type);
                // The holder comes back empty, and the fragment is added only when the posted
                // CommitNow runs, so its view appears later. Android creates and adds the fragment
                // during inflation.
                Platform.Post(() => fa.SupportFragmentManager.BeginTransaction().Add(holder.Id, f, attrs.Android("tag")).CommitNow());
            }
            return holder;
        }
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context c)
        {
            Context = c;
            var decor = new FrameLayout(c);
            Content = new FrameLayout(c) { Id = Android.Resource.Id.Content };
            decor.AddView(Content, new ViewGroup.LayoutParams(-1, -1));
            DecorView = decor;
            decor.DispatchAttached(true);
        }
        public Context Context { get; }
        public View DecorView { get; }
        internal FrameLayout Content { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public View CurrentFocus => DecorView.FindFocus();
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetBackgroundDrawableResource(int resId) { }
        public void SetBackgroundDrawable(Drawable d) { }
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        /// <summary>
        /// RequestFeature reports success and changes nothing. The empty setters around it
        /// (background, animations, dim amount, status bar colour) also have no effect here, while
        /// Android applies them to the window.
        /// </summary>
        public bool RequestFeature(WindowFeatures feature) => true;
        public void SetWindowAnimations(int resId) { }
        public void SetDimAmount(float amount) { }
        public void SetStatusBarColor(Color c) { }
    }
    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(-1, -1) { }
        public WindowManagerFlags Flags { get; set; }
        public GravityFlags Gravity { get; set; }
        public SoftInput SoftInputMode { get; set; }
        public float DimAmount { get; set; }
        public int WindowAnimations { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
    public interface IWindowManager : IJavaObject { Display DefaultDisplay { get; } }
    public class WindowManager : Java.Lang.Object, IWindowManager { public Display DefaultDisplay { get; } = new Display(); }
    public class Display : Java.Lang.Object
    {
        public int Width => Resources.App.DisplayMetrics.WidthPixels;
        public int Height => Resources.App.DisplayMetrics.HeightPixels;
        public void GetSize(Point p) { p.X = Width; p.Y = Height; }
        public void GetMetrics(DisplayMetrics m) { m.WidthPixels = Width; m.HeightPixels = Height; m.Density = Resources.App.DisplayMetrics.Density; }
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }
    public class MotionEvent : Java.Lang.Object
    {
        MotionEvent(MotionEventActions a, float x, float y) { Action = a; _x = x; _y = y; }
        readonly float _x, _y;
        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action;
        public float GetX() => _x;
        public float GetY() => _y;
        /// <summary>
        /// RawX and RawY equal GetX and GetY here. Android gives raw screen coordinates from RawX
        /// and RawY and view-relative ones from GetX and GetY.
        /// </summary>
        public float RawX => _x;
        public float RawY => _y;
        /// <summary>
        /// Only the action and position are kept; the times and meta state are dropped. Android
        /// records them in the event.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);
    }
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener _l;
        public GestureDetector(Context context, IOnGestureListener listener) { _l = listener; }
        public GestureDetector(IOnGestureListener listener) { _l = listener; }
        /// <summary>
        /// Only Down, sent to OnDown, and Up, sent to OnSingleTapUp, reach the listener. Android
        /// also detects scrolls, flings, long presses, show-press and, with a double-tap listener,
        /// double taps.
        /// </summary>
        public bool OnTouchEvent(MotionEvent e) => e.Action == MotionEventActions.Down ? _l.OnDown(e) : e.Action == MotionEventActions.Up && _l.OnSingleTapUp(e);
        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;
            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;
            public virtual void OnLongPress(MotionEvent e) { }
            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;
            public virtual void OnShowPress(MotionEvent e) { }
            public virtual bool OnSingleTapUp(MotionEvent e) => false;
            public virtual bool OnDoubleTap(MotionEvent e) => false;
            public virtual bool OnSingleTapConfirmed(MotionEvent e) => false;
        }
    }

    // ---- menus ----
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        string Title { get; }
        Java.Lang.ICharSequence TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetTitle(int titleRes);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool check);
        IMenuItem SetCheckable(bool checkable);
        IMenuItem SetActionView(View view);
        void SetShowAsAction(ShowAsAction action);
    }
    public interface IMenu : IJavaObject
    {
        IMenuItem Add(string title);
        IMenuItem Add(int titleRes);
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(int groupId, int itemId, int order, int titleRes);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        void Clear();
        void RemoveItem(int id);
        bool HasVisibleItems { get; }
    }
    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        internal MenuItem(int group, int id, string title) { GroupId = group; ItemId = id; Title = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public string Title { get; private set; }
        public Java.Lang.ICharSequence TitleFormatted => Title == null ? null : new Java.Lang.String(Title);
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public View ActionView { get; private set; }
        public IMenuItem SetTitle(string title) { Title = title; return this; }
        public IMenuItem SetTitle(int titleRes) => SetTitle(Application.Context.GetString(titleRes));
        /// <summary>
        /// Icons are ignored by this stub, as are checkability and show-as-action below. Android
        /// keeps them for display.
        /// </summary>
        public IMenuItem SetIcon(int iconRes) => this;
        public IMenuItem SetIcon(Drawable icon) => this;
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool check) { IsChecked = check; return this; }
        public IMenuItem SetCheckable(bool checkable) => this;
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public void SetShowAsAction(ShowAsAction action) { }
    }
    public class Menu : Java.Lang.Object, IMenu
    {
        readonly Context _c;
        internal readonly List<MenuItem> Items = new List<MenuItem>();
        internal Menu(Context c) { _c = c; }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem Add(int titleRes) => Add(0, 0, 0, _c.GetString(titleRes));
        public IMenuItem Add(int groupId, int itemId, int order, int titleRes) => Add(groupId, itemId, order, _c.GetString(titleRes));
        /// <summary>
        /// The order argument is dropped and items stay in insertion order. Android sorts menu
        /// items by their order.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(groupId, itemId, title); Items.Add(i); return i; }
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public void Clear() => Items.Clear();
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
        public bool HasVisibleItems => Items.Any(i => i.IsVisible);
    }
    public class MenuInflater : Java.Lang.Object
    {
        readonly Context _c;
        public MenuInflater(Context c) { _c = c; }
        // Reads Resources/menu/<name>.xml: each <item> gives id, title and visibility.
        public void Inflate(int menuRes, IMenu menu)
        {
            var root = Platform.Res.XmlOf(menuRes);
            if (root == null) return;
            // Items nested in submenus are found too and are added flat to the given menu with
            // group 0. Android builds a submenu for them and reads their group.
            foreach (var e in root.Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var a = new AttributeSet(e);
                var id = a.Android("id");
                var item = menu.Add(0, id == null ? 0 : Platform.Res.IdFor(id.Substring(id.IndexOf('/') + 1)), 0, a.Text("title"));
                if (a.Android("visible") == "false") item.SetVisible(false);
            }
        }
    }
    public abstract class ActionMode : Java.Lang.Object
    {
        public IMenu Menu { get; protected set; }
        public string Title { get; set; }
        public abstract void Finish();
        public virtual void Invalidate() { }
        internal static ActionMode Start(Context c, ICallback cb)
        {
            var m = new Mode(cb) { Menu = new Menu(c) };
            if (!cb.OnCreateActionMode(m, m.Menu)) return null;
            cb.OnPrepareActionMode(m, m.Menu);
            Current = m;
            return m;
        }
        internal static Mode Current;
        internal sealed class Mode : ActionMode
        {
            internal readonly ICallback Callback;
            public Mode(ICallback cb) { Callback = cb; }
            public override void Finish() { if (Current == this) Current = null; Callback.OnDestroyActionMode(this); }
        }
        public interface ICallback : IJavaObject
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }
    }

    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _v;
        readonly List<Action> _set = new List<Action>();
        Action _end;
        Android.Views.Animations.Animation.IAnimatorListenerProxy _listener;
        internal ViewPropertyAnimator(View v) { _v = v; }
        ViewPropertyAnimator Set(Action a) { _set.Add(a); return this; }
        public ViewPropertyAnimator Alpha(float v) => Set(() => _v.Alpha = v);
        public ViewPropertyAnimator TranslationX(float v) => Set(() => _v.TranslationX = v);
        public ViewPropertyAnimator TranslationY(float v) => Set(() => _v.TranslationY = v);
        public ViewPropertyAnimator ScaleX(float v) => Set(() => _v.ScaleX = v);
        public ViewPropertyAnimator ScaleY(float v) => Set(() => _v.ScaleY = v);
        public ViewPropertyAnimator Rotation(float v) => Set(() => _v.Rotation = v);
        public ViewPropertyAnimator X(float v) => Set(() => _v.X = v);
        public ViewPropertyAnimator Y(float v) => Set(() => _v.Y = v);
        public ViewPropertyAnimator SetDuration(long ms) => this;
        public ViewPropertyAnimator SetStartDelay(long ms) => this;
        public ViewPropertyAnimator SetInterpolator(Android.Animation.ITimeInterpolator i) => this;
        public ViewPropertyAnimator SetListener(Android.Animation.Animator.IAnimatorListener l) { _listener = new Android.Views.Animations.Animation.IAnimatorListenerProxy(l); return this; }
        public ViewPropertyAnimator WithEndAction(Action a) { _end = a; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable r) { _end = r.Run; return this; }
        /// <summary>
        /// Property changes happen only when Start is called, all at once in the posted callback,
        /// and the listener receives null as its animator. Android starts a ViewPropertyAnimator on
        /// its own, animates over the duration and passes the animator.
        /// </summary>
        public void Start() => Platform.Post(() => { _listener?.Start(); foreach (var a in _set) a(); _listener?.End(); _end?.Invoke(); });
        /// <summary>
        /// Cancel does nothing here, so a posted Start still applies its values and ends. Android
        /// stops the running animation.
        /// </summary>
        public void Cancel() { }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }
    /// <summary>
    /// Every interpolator here returns its input unchanged, including the accelerating,
    /// decelerating, overshoot and bounce ones, and constructor factors are ignored. Android's
    /// interpolators follow their own curves.
    /// </summary>
    public class LinearInterpolator : Java.Lang.Object, IInterpolator { public float GetInterpolation(float input) => input; }
    public class AccelerateDecelerateInterpolator : LinearInterpolator { }
    public class AccelerateInterpolator : LinearInterpolator { public AccelerateInterpolator() { } public AccelerateInterpolator(float f) { } }
    public class DecelerateInterpolator : LinearInterpolator { public DecelerateInterpolator() { } public DecelerateInterpolator(float f) { } }
    public class OvershootInterpolator : LinearInterpolator { }
    public class BounceInterpolator : LinearInterpolator { }

    public class Animation : Java.Lang.Object
    {
        IAnimationListener _listener;
        bool _cancelled;
        public long Duration { get; set; }
        public long StartOffset { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; }
        public int RepeatCount { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;
        public void SetAnimationListener(IAnimationListener l) => _listener = l;
        public void SetInterpolator(IInterpolator i) => Interpolator = i;
        public void SetInterpolator(Context c, int resId) { }
        public void Cancel() { _cancelled = true; }
        public void Reset() { HasStarted = HasEnded = _cancelled = false; }
        public void Start() { }
        // Runs at once on the UI queue: start, then end (an endless repeat never ends).
        internal void Run(View v)
        {
            Reset();
            Platform.Post(() =>
            {
                if (_cancelled) return;
                HasStarted = true;
                AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
                _listener?.OnAnimationStart(this);
                // A positive RepeatCount is not repeated, and AnimationRepeat and
                // OnAnimationRepeat are never raised. Android repeats the animation that many
                // times and reports each repeat.
                if (RepeatCount < 0 || _cancelled) return;
                HasEnded = true;
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
                _listener?.OnAnimationEnd(this);
            });
        }
        public interface IAnimationListener : IJavaObject { void OnAnimationEnd(Animation a); void OnAnimationRepeat(Animation a); void OnAnimationStart(Animation a); }
        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        internal sealed class IAnimatorListenerProxy
        {
            readonly Android.Animation.Animator.IAnimatorListener _l;
            public IAnimatorListenerProxy(Android.Animation.Animator.IAnimatorListener l) { _l = l; }
            public void Start() => _l?.OnAnimationStart(null);
            public void End() => _l?.OnAnimationEnd(null);
        }
    }
    public enum RepeatMode { Restart = 1, Reverse = 2 }
    /// <summary>
    /// These constructors drop their values, and no transformation is ever applied to the view.
    /// AnimationSet.AddAnimation also drops the child. Android transforms the view and runs the
    /// children.
    /// </summary>
    public class AlphaAnimation : Animation { public AlphaAnimation(float from, float to) { } }
    public class TranslateAnimation : Animation { public TranslateAnimation(float fromX, float toX, float fromY, float toY) { } }
    public class ScaleAnimation : Animation { public ScaleAnimation(float fromX, float toX, float fromY, float toY) { } }
    public class RotateAnimation : Animation { public RotateAnimation(float from, float to) { } public RotateAnimation(float from, float to, Dimension px, float pivotX, Dimension py, float pivotY) { } }
    public enum Dimension { Absolute = 0, RelativeToSelf = 1, RelativeToParent = 2 }
    public class AnimationSet : Animation { public AnimationSet(bool shareInterpolator) { } public void AddAnimation(Animation a) { } }
    public static class AnimationUtils
    {
        /// <summary>
        /// Whatever the XML declares, a plain Animation comes back, with only its repeat count
        /// taken from the file. Android builds the declared alpha, translate, scale, rotate or set
        /// animation with its values.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation { RepeatCount = Platform.Res.XmlOf(id)?.DescendantsAndSelf().Any(e => e.Attributes().Any(a => a.Name.LocalName == "repeatCount" && a.Value == "infinite" || a.Value == "-1")) == true ? -1 : 0 };
        public static long CurrentAnimationTimeMillis() => Platform.Now;
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }
    [Flags] public enum ShowFlags { Implicit = 1, Forced = 2 }
    public enum ImeAction { ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }
    public class InputMethodManager : Java.Lang.Object
    {
        public bool IsActive => true;
        /// <summary>
        /// Soft keyboard requests do nothing here and report success. Android shows or hides the
        /// keyboard and reports whether the request was handled.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }

    public class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
        internal bool Endless;
        public Java.Lang.Object Target { get; private set; }
        public long Duration { get; set; }
        public long StartDelay { get; set; }
        public bool IsRunning { get; private set; }
        public bool IsStarted => IsRunning;
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public event EventHandler AnimationRepeat;
        public virtual void SetTarget(Java.Lang.Object target) => Target = target;
        public virtual Animator SetDuration(long ms) { Duration = ms; return this; }
        /// <summary>
        /// The interpolator is ignored, and long ValueAnimators still step linearly. Android
        /// applies the given curve.
        /// </summary>
        public virtual void SetInterpolator(ITimeInterpolator i) { }
        public void AddListener(IAnimatorListener l) => _listeners.Add(l);
        public void RemoveAllListeners() => _listeners.Clear();
        // Starts at once on the UI queue: start, then Run (final values, end; an endless repeat stays running).
        public virtual void Start()
        {
            IsRunning = true;
            Platform.Post(() =>
            {
                if (!IsRunning) return;
                AnimationStart?.Invoke(this, EventArgs.Empty);
                foreach (var l in _listeners.ToList()) l.OnAnimationStart(this);
                Run();
            });
        }
        internal virtual void Run() { Apply(); if (!Endless) Finish(); }
        internal virtual void Apply() { }
        void Finish() { if (!IsRunning) return; IsRunning = false; AnimationEnd?.Invoke(this, EventArgs.Empty); foreach (var l in _listeners.ToList()) l.OnAnimationEnd(this); }
        public virtual void Cancel() { if (!IsRunning) return; AnimationCancel?.Invoke(this, EventArgs.Empty); foreach (var l in _listeners.ToList()) l.OnAnimationCancel(this); Finish(); }
        public virtual void End() { if (IsRunning) { Apply(); Finish(); } }
        public interface IAnimatorListener : IJavaObject { void OnAnimationCancel(Animator a); void OnAnimationEnd(Animator a); void OnAnimationRepeat(Animator a); void OnAnimationStart(Animator a); }
    }

    public class AnimatorListenerAdapter : Java.Lang.Object, Animator.IAnimatorListener
    {
        public virtual void OnAnimationCancel(Animator a) { }
        public virtual void OnAnimationEnd(Animator a) { }
        public virtual void OnAnimationRepeat(Animator a) { }
        public virtual void OnAnimationStart(Animator a) { }
    }

    public class ValueAnimator : Animator
    {
        internal object[] Values;
        public const int Infinite = -1;
        public Java.Lang.Object AnimatedValue { get; private set; }
        /// <summary>
        /// Any count of zero or more reads back as 0 and is never repeated. Android repeats a
        /// ValueAnimator that many more times.
        /// </summary>
        public int RepeatCount { get => Endless ? -1 : 0; set => Endless = value < 0; }
        /// <summary>
        /// RepeatMode is kept but has no effect, since nothing repeats. In Android, Reverse plays
        /// alternate repeats backwards.
        /// </summary>
        public int RepeatMode { get; set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        readonly List<IAnimatorUpdateListener> _updates = new List<IAnimatorUpdateListener>();
        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { Values = values.Cast<object>().ToArray() };
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { Values = values.Cast<object>().ToArray() };
        public new ValueAnimator SetDuration(long ms) { Duration = ms; return this; }
        public void AddUpdateListener(IAnimatorUpdateListener l) => _updates.Add(l);
        public void RemoveAllUpdateListeners() { _updates.Clear(); Update = null; }
        // One of RealTimeMs or longer (a clock, such as a round's countdown) runs in real time on the UI queue after its
        // start delay: linear updates every TickMs, the end at its duration; Cancel/End stop it. Shorter ones end at once.
        const long RealTimeMs = 5000, TickMs = 100;
        int _run;
        internal override void Run()
        {
            if (Endless || Duration < RealTimeMs || Values == null || Values.Length == 0) { base.Run(); return; }
            int run = ++_run;
            long start = Platform.Now + StartDelay;
            Action tick = null;
            tick = () =>
            {
                if (!IsRunning || run != _run) return;
                float f = (Platform.Now - start) / (float)Duration;
                if (f >= 1) { End(); return; }
                Set(ValueAt(Math.Max(0, f)));
                Platform.Post(tick, TickMs, this);
            };
            Platform.Post(tick, StartDelay, this);
        }
        object ValueAt(float f)
        {
            int n = Values.Length - 1, i = Math.Min(Math.Max(n - 1, 0), (int)(f * n));
            if (n == 0) return Values[0];
            float a = Convert.ToSingle(Values[i]), v = a + (Convert.ToSingle(Values[i + 1]) - a) * (f * n - i);
            return Values[0] is int ? (object)(int)Math.Round(v) : v;
        }
        internal override void Apply() { if (Values != null && Values.Length > 0) Set(Values[Values.Length - 1]); }
        void Set(object value)
        {
            AnimatedValue = Java.Lang.Object.Wrap(value);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
            foreach (var l in _updates.ToList()) l.OnAnimationUpdate(this);
        }
        public class AnimatorUpdateEventArgs : EventArgs { public AnimatorUpdateEventArgs(ValueAnimator a) { Animation = a; } public ValueAnimator Animation { get; } }
        public interface IAnimatorUpdateListener : IJavaObject { void OnAnimationUpdate(ValueAnimator animation); }
    }

    public class ObjectAnimator : ValueAnimator
    {
        public string PropertyName { get; set; }
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string property, params float[] values) { var a = new ObjectAnimator { PropertyName = property, Values = values.Cast<object>().ToArray() }; a.SetTarget(target); return a; }
        /// <summary>
        /// Only the last value is written to the target, and only at the end. In the real-time path
        /// the ticks raise updates but leave the target property alone, whereas Android sets the
        /// property on every frame.
        /// </summary>
        internal override void Apply()
        {
            base.Apply();
            if (Target == null || PropertyName == null || Values == null || Values.Length == 0) return;
            var p = Target.GetType().GetProperty(char.ToUpperInvariant(PropertyName[0]) + PropertyName.Substring(1));
            if (p != null && p.CanWrite) p.SetValue(Target, Convert.ChangeType(Values[Values.Length - 1], p.PropertyType, CultureInfo.InvariantCulture));
        }
    }

    public class AnimatorSet : Animator
    {
        readonly List<Animator> _all = new List<Animator>();
        public void PlayTogether(params Animator[] items) => _all.AddRange(items);
        /// <summary>
        /// PlaySequentially starts all its animators at once, just like PlayTogether. Android runs
        /// them one after another.
        /// </summary>
        public void PlaySequentially(params Animator[] items) => _all.AddRange(items);
        public override void Start() { foreach (var a in _all) a.Start(); base.Start(); }
        public override void Cancel() { foreach (var a in _all) a.Cancel(); base.Cancel(); }
    }

    public static class AnimatorInflater
    {
        // Reads the animator XML (propertyName, valueTo, repeatCount) when the app ships it.
        public static Animator LoadAnimator(Context context, int id)
        {
            var e = Platform.Res.XmlOf(id)?.DescendantsAndSelf().FirstOrDefault(x => x.Name.LocalName == "objectAnimator");
            var a = new ObjectAnimator();
            // With no objectAnimator element, an empty ObjectAnimator with no property or values
            // comes back. When one is found, valueFrom, duration and startOffset are still
            // ignored, while Android builds the animator the XML declares with all its values.
            if (e == null) return a;
            var attrs = new Android.Views.AttributeSet(e);
            a.PropertyName = attrs.Android("propertyName");
            if (float.TryParse(attrs.Text("valueTo"), NumberStyles.Float, CultureInfo.InvariantCulture, out float to)) a.Values = new object[] { to };
            a.RepeatCount = attrs.Android("repeatCount") is string r && (r == "infinite" || r == "-1") ? -1 : 0;
            return a;
        }
    }
}
