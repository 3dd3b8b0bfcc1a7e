// Stand-in for the Android platform (Mono.Android): Android.Widget - text views, buttons, check/radio/toggle
// buttons, layouts, lists whose adapters produce their rows, progress and seek bars, search view, Toast (printed
// "toast: <text>"); Android.Webkit - WebView keeps the URL or HTML it was given; Android.Database observers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using AndroidHost;

namespace Android.Database
{
    public class DataSetObserver : Java.Lang.Object { public virtual void OnChanged() { } public virtual void OnInvalidated() { } }
    internal sealed class ActionObserver : DataSetObserver { readonly Action _a; public ActionObserver(Action a) { _a = a; } public override void OnChanged() => _a(); public override void OnInvalidated() => _a(); }
}

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }
    public enum Orientation { Horizontal = 0, Vertical = 1 }
    [Flags] public enum ShowDividers { None = 0, Beginning = 1, Middle = 2, End = 4 }
    public enum TranscriptMode { Disabled = 0, Normal = 1, AlwaysScroll = 2 }
    public enum ChoiceMode { None = 0, Single = 1, Multiple = 2 }
    public enum LayoutRules { LeftOf = 0, RightOf = 1, Above = 2, Below = 3, AlignBaseline = 4, AlignLeft = 5, AlignTop = 6, AlignRight = 7, AlignBottom = 8, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15 }
    public enum TextViewBufferType { Normal = 0, Spannable = 1, Editable = 2 }
    public enum ImageViewScaleType { Matrix = 0, FitXy = 1, FitStart = 2, FitCenter = 3, FitEnd = 4, Center = 5, CenterCrop = 6, CenterInside = 7 }

    public class TextView : View
    {
        string _text = "";
        IOnEditorActionListener _editorListener;
        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is AttributeSet a) ReadAttrs(a); }
        public TextView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public TextView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        void ReadAttrs(AttributeSet a)
        {
            if (a.Text("text") is string t) _text = t;
            if (a.Text("hint") is string h) Hint = h;
            if (a.Android("imeOptions") is string ime) ImeOptions = ime.Contains("actionSearch") ? ImeAction.Search : ime.Contains("actionGo") ? ImeAction.Go : ime.Contains("actionNext") ? ImeAction.Next : ime.Contains("actionSend") ? ImeAction.Send : ImeAction.Done;
            if (a.Android("inputType") is string it && it.Contains("Password")) InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
        }
        public virtual string Text
        {
            get => _text;
            set
            {
                var old = _text; var v = value ?? "";
                BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(old), 0, old.Length, v.Length));
                _text = v;
                TextChanged?.Invoke(this, new TextChangedEventArgs(new Java.Lang.String(v), 0, old.Length, v.Length));
                AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(new SpannableStringBuilder(v)));
            }
        }
        /// <summary>
        /// Setting TextFormatted keeps only the sequence's plain string here, so any spans or
        /// styling are dropped. Android keeps a spanned sequence as given.
        /// </summary>
        public Java.Lang.ICharSequence TextFormatted { get => new Java.Lang.String(Text); set => Text = value?.ToString(); }
        public string Hint { get; set; }
        public Java.Lang.ICharSequence HintFormatted { get => Hint == null ? null : new Java.Lang.String(Hint); set => Hint = value?.ToString(); }
        public GravityFlags Gravity { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; } = 14f;
        public int CompoundDrawablePadding { get; set; }
        public InputTypes InputType { get; set; }
        public ImeAction ImeOptions { get; set; }
        public TextUtils.TruncateAt Ellipsize { get; set; }
        public PaintFlags PaintFlags { get; set; }
        /// <summary>
        /// LineCount here counts newline-separated pieces, so "a\nb" gives 2 and "" gives 1.
        /// Android counts laid-out lines, including wrapped ones, and gives 0 before layout.
        /// </summary>
        public int LineCount => Text.Split('\n').Length;
        public int Length() => Text.Length;
        public Color CurrentTextColor { get; private set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Method.ITransformationMethod TransformationMethod { get; set; }
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;
        public event EventHandler<EditorActionEventArgs> EditorAction;
        public void SetText(string text, TextViewBufferType type) => Text = text;
        public void SetText(Java.Lang.ICharSequence text, TextViewBufferType type) => Text = text?.ToString();
        public void SetText(int resid) => Text = Context.GetString(resid);
        public void SetText(char[] text, int start, int len) => Text = new string(text, start, len);
        public void Append(string text) => Text = Text + text;
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetTextColor(ColorStateList colors) => CurrentTextColor = new Color(colors.DefaultColor);
        public void SetHintTextColor(Color color) { }
        public void SetLinkTextColor(Color color) { }
        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = tf;
        public void SetTypeface(Typeface tf) => Typeface = tf;
        public void SetTextSize(ComplexUnitType unit, float size) => TextSize = size;
        /// <summary>
        /// Line limits, sizes, caps, shadows, appearance and compound drawables are ignored in this
        /// stub. Android applies each of them to the view.
        /// </summary>
        public void SetMaxLines(int maxLines) { }
        public void SetMinLines(int minLines) { }
        public void SetLines(int lines) { }
        public void SetSingleLine(bool singleLine) { }
        public void SetSingleLine() { }
        public void SetHeight(int pixels) { }
        public void SetWidth(int pixels) { }
        public void SetMaxWidth(int pixels) { }
        public void SetAllCaps(bool allCaps) { }
        public void SetCursorVisible(bool visible) { }
        public void SetTextAppearance(Context context, int resId) { }
        public void SetTextAppearance(int resId) { }
        public void SetShadowLayer(float radius, float dx, float dy, Color color) { }
        public void SetCompoundDrawablesRelativeWithIntrinsicBounds(Drawable start, Drawable top, Drawable end, Drawable bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public void SetCompoundDrawablesWithIntrinsicBounds(int left, int top, int right, int bottom) { }
        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom) { }
        public void SetOnEditorActionListener(IOnEditorActionListener l) => _editorListener = l;
        // The IME action key (enter): EditorAction handlers first, then the listener.
        public bool OnEditorAction(ImeAction action)
        {
            var e = new EditorActionEventArgs(false, action, new KeyEvent(KeyEventActions.Down, Keycode.Enter));
            EditorAction?.Invoke(this, e);
            if (e.Handled) return true;
            return _editorListener?.OnEditorAction(this, action, e.Event) ?? EditorAction != null;
        }
        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e) { Handled = handled; ActionId = actionId; Event = e; }
            public bool Handled { get; set; }
            public ImeAction ActionId { get; }
            public KeyEvent Event { get; }
        }
        public interface IOnEditorActionListener : IJavaObject { bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e); }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { Focusable = true; }
        public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { Focusable = true; }
        public EditText(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public int SelectionStart { get; private set; }
        public int SelectionEnd { get; private set; }
        /// <summary>
        /// Selections here are stored without any range check and are not moved when Text changes.
        /// Android's EditText throws IndexOutOfBoundsException for an index outside the text.
        /// </summary>
        public void SetSelection(int index) { SelectionStart = SelectionEnd = index; }
        public void SetSelection(int start, int stop) { SelectionStart = start; SelectionEnd = stop; }
        public void SelectAll() { SelectionStart = 0; SelectionEnd = Text.Length; }
    }
    public class AutoCompleteTextView : EditText { public AutoCompleteTextView(Context c) : base(c) { } public AutoCompleteTextView(Context c, IAttributeSet a) : base(c, a) { } }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { Clickable = true; }
        public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { Clickable = true; }
        public Button(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Clickable = true; }
    }

    public class CompoundButton : Button
    {
        bool _checked;
        IOnCheckedChangeListener _listener;
        public CompoundButton(Context context) : base(context) { }
        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is AttributeSet a && a.Android("checked") == "true") _checked = true; }
        public CompoundButton(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public CompoundButton(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                _listener?.OnCheckedChanged(this, value);
                (Parent as RadioGroup)?.ChildChecked(this, value);
            }
        }
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        public void SetOnCheckedChangeListener(IOnCheckedChangeListener l) { _listener = l; if (l == null) CheckedChange = null; }
        public virtual void Toggle() => Checked = !Checked;
        internal override bool HandlesClick => true;
        public override bool PerformClick() { Toggle(); base.PerformClick(); return true; }
        public void SetButtonDrawable(Drawable d) { }
        public void SetButtonDrawable(int resId) { }
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; } public bool IsChecked { get; } }
        public interface IOnCheckedChangeListener : IJavaObject { void OnCheckedChanged(CompoundButton buttonView, bool isChecked); }
    }
    public class CheckBox : CompoundButton { public CheckBox(Context c) : base(c) { } public CheckBox(Context c, IAttributeSet a) : base(c, a) { } public CheckBox(IntPtr h, JniHandleOwnership t) : base(h, t) { } }
    public class Switch : CompoundButton
    {
        public Switch(Context c) : base(c) { } public Switch(Context c, IAttributeSet a) : base(c, a) { } public Switch(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public string TextOn { get; set; }
        public string TextOff { get; set; }
    }
    public class ToggleButton : CompoundButton
    {
        public ToggleButton(Context c) : base(c) { Text = TextOff; } public ToggleButton(Context c, IAttributeSet a) : base(c, a) { Text = Checked ? TextOn : TextOff; } public ToggleButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        // Like Android's, the button shows "ON" or "OFF" unless told otherwise.
        public string TextOn { get; set; } = "ON";
        public string TextOff { get; set; } = "OFF";
        public override bool Checked { get => base.Checked; set { base.Checked = value; Text = value ? TextOn : TextOff; } }
    }
    public class RadioButton : CompoundButton
    {
        public RadioButton(Context c) : base(c) { } public RadioButton(Context c, IAttributeSet a) : base(c, a) { } public RadioButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public override void Toggle() { if (!Checked) Checked = true; }
    }
    public class RadioGroup : LinearLayout
    {
        bool _busy;
        public RadioGroup(Context c) : base(c) { } public RadioGroup(Context c, IAttributeSet a) : base(c, a) { } public RadioGroup(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public int CheckedRadioButtonId { get; private set; } = -1;
        public event EventHandler<CheckedChangeEventArgs> CheckedChange;
        /// <summary>
        /// Check here only acts when a RadioButton with that id is found. Android treats Check(-1)
        /// as ClearCheck and records the id as checked even when no button has it.
        /// </summary>
        public void Check(int id) { if (FindViewById(id) is RadioButton r) r.Checked = true; }
        /// <summary>
        /// ClearCheck here unchecks the buttons and resets the id without raising CheckedChange.
        /// Android reports the change with a checked id of -1.
        /// </summary>
        public void ClearCheck() { foreach (var r in Kids.OfType<RadioButton>()) r.Checked = false; CheckedRadioButtonId = -1; }
        public override void AddView(View child, int index, ViewGroup.LayoutParams lp) { base.AddView(child, index, lp); if (child is RadioButton r && r.Checked) ChildChecked(r, true); }
        internal void ChildChecked(CompoundButton b, bool isChecked)
        {
            if (_busy || !isChecked) return;
            _busy = true;
            foreach (var r in Kids.OfType<RadioButton>().Where(r => r != b)) r.Checked = false;
            _busy = false;
            CheckedRadioButtonId = b.Id;
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(b.Id));
        }
        public class CheckedChangeEventArgs : EventArgs { public CheckedChangeEventArgs(int checkedId) { CheckedId = checkedId; } public int CheckedId { get; } public RadioGroup Group { get; } }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is AttributeSet a && a.Android("src") is string s) Drawable = new Drawable { Name = s.Substring(s.IndexOf('/') + 1) }; }
        public ImageView(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public ImageView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Drawable Drawable { get; private set; }
        public ImageViewScaleType ScaleType { get => _scale; set => _scale = value; }
        ImageViewScaleType _scale;
        public void SetScaleType(ImageViewScaleType t) => _scale = t;
        public virtual void SetImageDrawable(Drawable drawable) => Drawable = drawable;
        public virtual void SetImageResource(int resId) => Drawable = new Drawable { Name = Platform.Res.NameOf(resId) };
        public virtual void SetImageURI(Android.Net.Uri uri) => Drawable = new Drawable { Name = uri?.ToString() };
        public virtual void SetImageBitmap(Bitmap bm) => Drawable = new BitmapDrawable(bm);
        public void SetColorFilter(Color color) { }
        public void SetAdjustViewBounds(bool b) { }
    }
    public class ImageButton : ImageView
    {
        public ImageButton(Context c) : base(c) { Clickable = true; } public ImageButton(Context c, IAttributeSet a) : base(c, a) { Clickable = true; } public ImageButton(IntPtr h, JniHandleOwnership t) : base(h, t) { }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        public FrameLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Drawable Foreground { get; set; }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is AttributeSet a && a.Android("orientation") == "vertical") Orientation = Orientation.Vertical; }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public LinearLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public Orientation Orientation { get; set; }
        public ShowDividers ShowDividers { get; set; }
        public float WeightSum { get; set; }
        public void SetDividerDrawable(Drawable d) { }
        public void SetHorizontalGravity(GravityFlags g) { }
        public void SetVerticalGravity(GravityFlags g) { }
        public void SetGravity(GravityFlags g) { }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public float Weight { get; set; }
            public GravityFlags Gravity { get; set; }
        }
    }
    public class TableLayout : LinearLayout
    {
        public TableLayout(Context c) : base(c) { Orientation = Orientation.Vertical; } public TableLayout(Context c, IAttributeSet a) : base(c, a) { Orientation = Orientation.Vertical; } public TableLayout(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public void SetColumnStretchable(int col, bool stretch) { }
    }
    public class TableRow : LinearLayout { public TableRow(Context c) : base(c) { } public TableRow(Context c, IAttributeSet a) : base(c, a) { } public TableRow(IntPtr h, JniHandleOwnership t) : base(h, t) { } }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        public RelativeLayout(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public void SetGravity(GravityFlags g) { }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
        public new class LayoutParams : MarginLayoutParams
        {
            readonly Dictionary<LayoutRules, int> _rules = new Dictionary<LayoutRules, int>();
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public void AddRule(LayoutRules verb) => _rules[verb] = -1;
            public void AddRule(LayoutRules verb, int anchor) => _rules[verb] = anchor;
            public void RemoveRule(LayoutRules verb) => _rules.Remove(verb);
            /// <summary>
            /// GetRules here returns only the anchors that were set, in the order they were added.
            /// Android returns an array indexed by rule verb, with 0 for rules that are not set.
            /// </summary>
            public int[] GetRules() => _rules.Values.ToArray();
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context c) : base(c) { } public ScrollView(Context c, IAttributeSet a) : base(c, a) { } public ScrollView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public bool FillViewport { get; set; }
        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }
        public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
        /// <summary>
        /// FullScroll changes neither ScrollX nor ScrollY in this stub and always gives true.
        /// Android scrolls to the top or the bottom for the given direction.
        /// </summary>
        public bool FullScroll(FocusSearchDirection direction) => true;
    }
    public class HorizontalScrollView : ScrollView { public HorizontalScrollView(Context c) : base(c) { } public HorizontalScrollView(Context c, IAttributeSet a) : base(c, a) { } }

    public class ViewStub : View
    {
        public ViewStub(Context context) : base(context) { }
        public ViewStub(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is AttributeSet a && a.Android("layout") is string l) LayoutResource = Platform.Res.Lookup(null, l.Substring(1));
            if (attrs is AttributeSet b && b.Android("inflatedId") is string i) InflatedId = Platform.Res.IdFor(i.Substring(i.IndexOf('/') + 1));
        }
        public int LayoutResource { get; set; }
        public int InflatedId { get; set; } = NoId;
        // Replaces the stub in its parent by the inflated layout.
        public View Inflate()
        {
            var parent = Parent as ViewGroup ?? throw new InvalidOperationException("ViewStub must have a non-null ViewGroup viewParent");
            // LayoutResource is not checked here, so a stub with no layout reaches the inflater
            // with 0. Android's ViewStub.Inflate throws for an invalid layout resource.
            var view = LayoutInflater.FromContext(Context).Inflate(LayoutResource, parent, false);
            if (InflatedId != NoId) view.Id = InflatedId;
            int index = parent.IndexOfChild(this);
            parent.RemoveViewAt(index);
            parent.AddView(view, index, LayoutParameters ?? view.LayoutParameters);
            return view;
        }
    }

    public class Space : View { public Space(Context c) : base(c) { } public Space(Context c, IAttributeSet a) : base(c, a) { } }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { if (attrs is AttributeSet a && a.Android("indeterminate") == "true") Indeterminate = true; }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : this(context, attrs) { }
        public ProgressBar(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int SecondaryProgress { get; set; }
        int _progress;
        public virtual int Progress { get => _progress; set => SetProgressInternal(value, false); }
        /// <summary>
        /// The value is clamped to 0..Max and stored even while Indeterminate is set. Android
        /// ignores progress changes on an indeterminate bar.
        /// </summary>
        internal virtual void SetProgressInternal(int value, bool fromUser) => _progress = Math.Max(0, Math.Min(Max, value));
        public Drawable ProgressDrawable { get; set; }
    }
    public class AbsSeekBar : ProgressBar { public AbsSeekBar(Context c) : base(c) { } public AbsSeekBar(Context c, IAttributeSet a) : base(c, a) { } }
    public class SeekBar : AbsSeekBar
    {
        IOnSeekBarChangeListener _l;
        public SeekBar(Context c) : base(c) { } public SeekBar(Context c, IAttributeSet a) : base(c, a) { } public SeekBar(IntPtr h, JniHandleOwnership t) : base(null) { }
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<StartTrackingTouchEventArgs> StartTrackingTouch;
        public event EventHandler<StopTrackingTouchEventArgs> StopTrackingTouch;
        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _l = l;
        internal override void SetProgressInternal(int value, bool fromUser)
        {
            int old = Progress;
            base.SetProgressInternal(value, fromUser);
            // Here a user drag to the current value still raises ProgressChanged with fromUser
            // true. Android reports no progress change when the clamped value equals the current
            // one, whoever sets it.
            if (old == Progress && !fromUser) return;
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            _l?.OnProgressChanged(this, Progress, fromUser);
        }
        // A user drag to the value: start tracking, change, stop tracking.
        internal void Drag(int value)
        {
            StartTrackingTouch?.Invoke(this, new StartTrackingTouchEventArgs(this)); _l?.OnStartTrackingTouch(this);
            SetProgressInternal(value, true);
            StopTrackingTouch?.Invoke(this, new StopTrackingTouchEventArgs(this)); _l?.OnStopTrackingTouch(this);
        }
        public interface IOnSeekBarChangeListener : IJavaObject { void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser); void OnStartTrackingTouch(SeekBar seekBar); void OnStopTrackingTouch(SeekBar seekBar); }
        public class ProgressChangedEventArgs : EventArgs { public ProgressChangedEventArgs(SeekBar s, int p, bool u) { SeekBar = s; Progress = p; FromUser = u; } public SeekBar SeekBar { get; } public int Progress { get; } public bool FromUser { get; } }
        public class StartTrackingTouchEventArgs : EventArgs { public StartTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
        public class StopTrackingTouchEventArgs : EventArgs { public StopTrackingTouchEventArgs(SeekBar s) { SeekBar = s; } public SeekBar SeekBar { get; } }
    }
    public class RatingBar : AbsSeekBar { public RatingBar(Context c) : base(c) { } public float Rating { get; set; } }

    public class DatePicker : FrameLayout
    {
        public DatePicker(Context c) : base(c) { } public DatePicker(Context c, IAttributeSet a) : base(c, a) { }
        public bool CalendarViewShown { get; set; }
        public bool SpinnersShown { get; set; }
        public DateTime DateTime { get; set; } = DateTime.Today;
        public int Year => DateTime.Year;
        public int Month => DateTime.Month - 1;
        public int DayOfMonth => DateTime.Day;
        public void UpdateDate(int year, int month, int dayOfMonth) => DateTime = new DateTime(year, month + 1, dayOfMonth);
    }

    public class SearchView : LinearLayout
    {
        readonly EditText _edit;
        bool _quiet;
        public SearchView(Context context) : this(context, null) { }
        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _edit = new EditText(context) { Id = Platform.Res.IdFor("android:id/search_src_text"), ImeOptions = ImeAction.Search };
            AddView(_edit);
            _edit.TextChanged += (s, e) => { if (_quiet) return; var a = new QueryTextChangeEventArgs(false, Query); QueryTextChange?.Invoke(this, a); if (!a.Handled) _l?.OnQueryTextChange(Query); };
            _edit.EditorAction += (s, e) => { e.Handled = true; Submit(); };
        }
        public string Query => _edit.Text;
        public string QueryHint { get => _edit.Hint; set => _edit.Hint = value; }
        public Java.Lang.ICharSequence QueryHintFormatted { get => _edit.HintFormatted; set => _edit.HintFormatted = value; }
        public bool Iconified { get; set; }
        public bool SubmitButtonEnabled { get; set; }
        public ImeAction ImeOptions { get => _edit.ImeOptions; set => _edit.ImeOptions = value; }
        public InputTypes InputType { get => _edit.InputType; set => _edit.InputType = value; }
        IOnQueryTextListener _l;
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<CloseEventArgs> Close;
        public void SetOnQueryTextListener(IOnQueryTextListener l) => _l = l;
        public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;
        public void SetQuery(string query, bool submit) { _edit.Text = query; if (submit) Submit(); }
        public void SetQuery(Java.Lang.ICharSequence query, bool submit) => SetQuery(query?.ToString(), submit);
        public override void ClearFocus() => _edit.ClearFocus();
        internal void Submit()
        {
            var a = new QueryTextSubmitEventArgs(false, Query);
            QueryTextSubmit?.Invoke(this, a);
            if (!a.Handled) _l?.OnQueryTextSubmit(Query);
        }
        internal void DoClose() { _quiet = true; _edit.Text = ""; _quiet = false; Close?.Invoke(this, new CloseEventArgs(false)); }
        public interface IOnQueryTextListener : IJavaObject { bool OnQueryTextChange(string newText); bool OnQueryTextSubmit(string query); }
        public class QueryTextChangeEventArgs : EventArgs { public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; } public bool Handled { get; set; } public string NewText { get; } }
        public class QueryTextSubmitEventArgs : EventArgs { public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; } public bool Handled { get; set; } public string Query { get; } }
        public class CloseEventArgs : EventArgs { public CloseEventArgs(bool handled) { Handled = handled; } public bool Handled { get; set; } }
    }

    // ---- adapters and lists ----
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        int ViewTypeCount { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }
    public interface IListAdapter : IAdapter { bool AreAllItemsEnabled(); bool IsEnabled(int position); }
    public interface ISpinnerAdapter : IAdapter { View GetDropDownView(int position, View convertView, ViewGroup parent); }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual int GetItemViewType(int position) => 0;
        public virtual int ViewTypeCount => 1;
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public void RegisterDataSetObserver(DataSetObserver o) => _observers.Add(o);
        public void UnregisterDataSetObserver(DataSetObserver o) => _observers.Remove(o);
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.OnChanged(); }
        public virtual void NotifyDataSetInvalidated() { foreach (var o in _observers.ToList()) o.OnInvalidated(); }
    }
    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => Java.Lang.Object.Wrap(this[position]);
    }
    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        readonly List<T> _items;
        public ArrayAdapter(Context context, int resource, IList<T> items) { _items = items.ToList(); }
        public ArrayAdapter(Context context, int resource, T[] items) { _items = items.ToList(); }
        public override T this[int position] => _items[position];
        public override int Count => _items.Count;
        public override long GetItemId(int position) => position;
        /// <summary>
        /// The resource passed to the constructor and convertView are ignored. Each row here is a
        /// new bare TextView holding Convert.ToString of the item. Android inflates the given
        /// layout resource for each row.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent) => new TextView(parent.Context) { Text = Convert.ToString(_items[position]) };
        public void Add(T item) { _items.Add(item); NotifyDataSetChanged(); }
        public void Clear() { _items.Clear(); NotifyDataSetChanged(); }
    }

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public IOnItemClickListener OnItemClickListener { get; set; }
        public int SelectedItemPosition { get; protected set; } = -1;
        /// <summary>
        /// FirstVisiblePosition is fixed at 0 in this stub. Android reports the position of the
        /// first row on screen, which changes as the list scrolls.
        /// </summary>
        public int FirstVisiblePosition => 0;
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null && OnItemClickListener == null) return false;
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, view, position, id));
            OnItemClickListener?.OnItemClick(this, view, position, id);
            return true;
        }
        internal bool PerformItemLongClick(View view, int position, long id) { var e = new ItemLongClickEventArgs(true, this, view, position, id); ItemLongClick?.Invoke(this, e); return ItemLongClick != null; }
        internal void SelectItem(View view, int position, long id) { SelectedItemPosition = position; ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, id)); }
        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; } public View View { get; } public int Position { get; } public long Id { get; }
        }
        public class ItemLongClickEventArgs : ItemClickEventArgs { public ItemLongClickEventArgs(bool handled, AdapterView p, View v, int pos, long id) : base(p, v, pos, id) { Handled = handled; } public bool Handled { get; set; } }
        public class ItemSelectedEventArgs : ItemClickEventArgs { public ItemSelectedEventArgs(AdapterView p, View v, int pos, long id) : base(p, v, pos, id) { } }
        public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
    }

    // A list makes its rows by calling the adapter's GetView for every position (at most MaxRows), after any change.
    public abstract class AbsListView : AdapterView
    {
        internal const int MaxRows = 200;
        readonly List<View> _headers = new List<View>(), _footers = new List<View>();
        List<View> _rows = new List<View>();
        IListAdapter _adapter;
        bool _dirty;
        readonly DataSetObserver _observer;
        protected AbsListView(Context context) : base(context) { _observer = new ActionObserver(() => _dirty = true); }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new ActionObserver(() => _dirty = true); }
        protected AbsListView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { _observer = new ActionObserver(() => _dirty = true); }
        public virtual IListAdapter Adapter
        {
            get => _adapter;
            set { _adapter?.UnregisterDataSetObserver(_observer); _adapter = value; _adapter?.RegisterDataSetObserver(_observer); _dirty = true; }
        }
        public int Count => (_adapter?.Count ?? 0) + _headers.Count + _footers.Count;
        public ChoiceMode ChoiceMode { get; set; }
        public TranscriptMode TranscriptMode { get; set; }
        public bool StackFromBottom { get; set; }
        public bool FastScrollEnabled { get; set; }
        public bool SmoothScrollbar { get; set; }
        public Drawable Selector { get; set; }
        public Color CacheColorHint { get; set; }
        public int HeaderViewsCount => _headers.Count;
        public int FooterViewsCount => _footers.Count;
        internal IReadOnlyList<View> Headers => _headers;
        internal IReadOnlyList<View> Footers => _footers;
        internal IReadOnlyList<View> Rows { get { Refresh(); return _rows; } }
        public void AddHeaderView(View v) => AddHeaderView(v, null, true);
        public void AddHeaderView(View v, Java.Lang.Object data, bool selectable) { _headers.Add(v); Adopt(v); }
        public void AddFooterView(View v) => AddFooterView(v, null, true);
        public void AddFooterView(View v, Java.Lang.Object data, bool selectable) { _footers.Add(v); Adopt(v); }
        public bool RemoveHeaderView(View v) { if (!_headers.Remove(v)) return false; Drop(v); return true; }
        public bool RemoveFooterView(View v) { if (!_footers.Remove(v)) return false; Drop(v); return true; }
        public void InvalidateViews() => _dirty = true;
        public void SetSelection(int position) => SelectedItemPosition = position;
        public void SetSelectionFromTop(int position, int y) => SelectedItemPosition = position;
        public void SmoothScrollToPosition(int position) { }
        public void SetSelector(int resId) { }
        /// <summary>
        /// Positions are shifted by the header count and passed straight to the adapter. A header
        /// position therefore asks the adapter for a negative index, and a footer asks for one past
        /// its end. Android returns the header's or footer's own data for those positions.
        /// </summary>
        public Java.Lang.Object GetItemAtPosition(int position) => _adapter?.GetItem(position - _headers.Count);
        void Adopt(View v) { (v.Parent as ViewGroup)?.RemoveView(v); v.Parent = this; if (Attached) v.DispatchAttached(true); }
        void Drop(View v) { v.Parent = null; v.DispatchAttached(false); }
        internal override IEnumerable<View> Children { get { Refresh(); return _headers.Concat(_rows).Concat(_footers).ToList(); } }
        internal void Refresh()
        {
            if (!_dirty) return;
            _dirty = false;
            foreach (var r in _rows) Drop(r);
            var rows = new List<View>();
            int n = Math.Min(MaxRows, _adapter?.Count ?? 0);
            for (int i = 0; i < n; i++)
            {
                View row = null;
                int pos = i;
                Platform.Guard(() => row = _adapter.GetView(pos, null, this));
                if (row == null) continue;
                row.SetTag(unchecked((int)0x7f7e0001), pos);
                Adopt(row);
                rows.Add(row);
            }
            _rows = rows;
        }
        internal int PositionOf(View row) => row.GetTag(unchecked((int)0x7f7e0001)) is Java.Lang.Object o ? (int)o : -1;
        // A tap on a row: the item click with Android's position (headers counted).
        internal bool ClickRow(int adapterPosition)
        {
            var rows = Rows;
            var row = rows.FirstOrDefault(r => PositionOf(r) == adapterPosition);
            if (_adapter == null || adapterPosition < 0 || adapterPosition >= _adapter.Count) return false;
            return PerformItemClick(row, adapterPosition + _headers.Count, _adapter.GetItemId(adapterPosition));
        }
        public new class LayoutParams : ViewGroup.LayoutParams { public LayoutParams(int width, int height) : base(width, height) { } public LayoutParams(ViewGroup.LayoutParams source) : base(source) { } }
        internal override ViewGroup.LayoutParams MakeParams(int w, int h) => new LayoutParams(w, h);
    }
    public class ListView : AbsListView
    {
        public ListView(Context c) : base(c) { } public ListView(Context c, IAttributeSet a) : base(c, a) { } public ListView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public Drawable Divider { get; set; }
        public int DividerHeight { get; set; }
        public bool ItemsCanFocus { get; set; }
        public void SetFooterDividersEnabled(bool b) { }
        public void SetHeaderDividersEnabled(bool b) { }
    }
    public class GridView : AbsListView
    {
        public GridView(Context c) : base(c) { } public GridView(Context c, IAttributeSet a) : base(c, a) { } public GridView(IntPtr h, JniHandleOwnership t) : base(h, t) { }
        public int NumColumns { get; set; } = 1;
        public void SetNumColumns(int n) => NumColumns = n;
    }
    /// <summary>
    /// Spinner here derives from AbsListView, so it gets header, footer and row handling. On
    /// Android it derives from AbsSpinner, not AbsListView.
    /// </summary>
    public class Spinner : AbsListView
    {
        public Spinner(Context c) : base(c) { } public Spinner(Context c, IAttributeSet a) : base(c, a) { }
        public void SetSelection(int position, bool animate) => SetSelection(position);
    }

    public class Toast : Java.Lang.Object
    {
        readonly Context _c;
        string _text;
        Toast(Context c) { _c = c; }
        public Toast(Context c, IntPtr h) : this(c) { }
        public View View { get; set; }
        public ToastLength Duration { get; set; }
        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            var t = new Toast(context) { _text = text, Duration = duration };
            var root = new LinearLayout(context);
            root.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = text });
            t.View = root;
            return t;
        }
        public static Toast MakeText(Context context, Java.Lang.ICharSequence text, ToastLength duration) => MakeText(context, text?.ToString(), duration);
        public static Toast MakeText(Context context, int resId, ToastLength duration) => MakeText(context, context.GetString(resId), duration);
        public void SetText(string s) { _text = s; if (View?.FindViewById(Android.Resource.Id.Message) is TextView tv) tv.Text = s; }
        public void SetText(int resId) => SetText(_c.GetString(resId));
        public void SetGravity(GravityFlags gravity, int x, int y) { }
        // Prints the toast's text (a custom view gives the texts of its text views).
        public void Show()
        {
            var text = View == null ? _text : string.Join(" ", View.Traverse().OfType<TextView>().Where(v => v.Visibility == ViewStates.Visible && v.Text.Length > 0).Select(v => v.Text));
            Platform.Emit("toast", text);
        }
        public void Cancel() { }
    }

    public class PopupWindow : Java.Lang.Object { public PopupWindow(View content, int w, int h) { ContentView = content; } public View ContentView { get; set; } public void Dismiss() { } }
}

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)] public sealed class JavascriptInterfaceAttribute : Attribute { }
    public enum CacheModes { Default = -1, Normal = 0, CacheElseNetwork = 1, NoCache = 2, CacheOnly = 3 }
    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8, BadUrl = -12, File = -13, FileNotFound = -14 }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool LoadsImagesAutomatically { get; set; } = true;
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool JavaScriptCanOpenWindowsAutomatically { get; set; }
        public string DefaultTextEncodingName { get; set; } = "UTF-8";
        public int TextZoom { get; set; } = 100;
        public int DefaultFontSize { get; set; } = 16;
        public CacheModes CacheMode { get; set; }
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 9; Stand-in Device) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/70.0.0.0 Mobile Safari/537.36";
        public void SetAppCacheEnabled(bool b) { }
        public void SetSupportZoom(bool b) { }
        public void SetRenderPriority(RenderPriority p) { }
        public void SetGeolocationEnabled(bool b) { }
        public enum RenderPriority { Normal = 0, High = 1, Low = 2 }
    }

    public class WebView : Android.Widget.FrameLayout
    {
        WebViewClient _client = new WebViewClient();
        WebChromeClient _chrome;
        readonly List<string> _history = new List<string>();
        internal readonly Dictionary<string, Java.Lang.Object> JsInterfaces = new Dictionary<string, Java.Lang.Object>();
        internal readonly List<string> Scripts = new List<string>();
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs) { }
        public WebView(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string OriginalUrl => Url;
        public string Title { get; private set; }
        public int Progress { get; private set; }
        public int ContentHeight => 0;
        public float Scale => 1f;
        internal string Html { get; private set; }
        internal string BaseUrl { get; private set; }
        public void SetWebViewClient(WebViewClient client) => _client = client ?? new WebViewClient();
        public void SetWebChromeClient(WebChromeClient client) => _chrome = client;
        public WebViewClient WebViewClient => _client;
        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => JsInterfaces[name] = obj;
        public void RemoveJavascriptInterface(string name) => JsInterfaces.Remove(name);
        public void LoadUrl(string url) => LoadUrl(url, null);
        // A javascript: URL only records the script; any other URL becomes the page (started and finished at once).
        // The device has no internet: a web page of another host than this machine fails to load ("web:" line).
        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            if (url != null && url.StartsWith("javascript:")) { Run(url.Substring(11)); return; }
            Navigate(url, null, null);
        }
        // A script given to the page is printed ("script:", its end if long); a platform stand-in may act on its
        // calls to the JavaScript interfaces (ScriptRunner).
        internal static Action<WebView, string> ScriptRunner;
        internal string Selection { get; set; }
        void Run(string script)
        {
            Scripts.Add(script);
            var text = System.Text.RegularExpressions.Regex.Replace(script, "\\s+", " ").Trim();
            Platform.Emit("script", text.Length > 160 ? "..." + text.Substring(text.Length - 150) : text);
            if (ScriptRunner != null) Platform.Post(() => ScriptRunner(this, script));
        }
        public void LoadData(string data, string mimeType, string encoding) => Navigate("data:" + mimeType, data, null);
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) => Navigate(historyUrl ?? baseUrl ?? "about:blank", data, baseUrl);
        void Navigate(string url, string html, string baseUrl)
        {
            if (Url != null) _history.Add(Url);
            if (Selection != null) Android.Views.ActionMode.Current?.Finish(); // a new page ends the selection
            Url = url; Html = html; BaseUrl = baseUrl; Title = null; Progress = 0; Selection = null;
            var title = html == null ? null : System.Text.RegularExpressions.Regex.Match(html, "<title>(.*?)</title>", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups[1].Value;
            bool offline = html == null && System.Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http") && !uri.IsLoopback;
            Platform.Post(() =>
            {
                if (Url != url) return;
                _client.OnPageStarted(this, url, null);
                if (offline)
                {
                    Platform.Emit("web", url + " (no internet)");
                    _client.OnReceivedError(this, ClientError.HostLookup, "net::ERR_NAME_NOT_RESOLVED", url);
                    if (Url != url) return;
                }
                Progress = 100; Title = string.IsNullOrEmpty(title) ? url : title;
                _chrome?.OnProgressChanged(this, 100);
                _client.OnPageFinished(this, url);
            });
        }
        // A link followed from the page: the client may take it over, otherwise the web view loads it.
        internal void FollowLink(string url) { if (!_client.ShouldOverrideUrlLoading(this, url)) Navigate(url, null, null); }
        /// <summary>
        /// The callback here always receives the string "null", posted after the script is
        /// recorded. Android passes the script's result, encoded as JSON.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) { Run(script); if (resultCallback != null) Platform.Post(() => resultCallback.OnReceiveValue(new Java.Lang.String("null"))); }
        public void StopLoading() { }
        /// <summary>
        /// Reloading goes through Navigate, which pushes the current Url onto the history. After a
        /// reload, CanGoBack is true and GoBack returns to the same page. Android's Reload adds no
        /// history entry.
        /// </summary>
        public void Reload() { if (Url != null) Navigate(Url, Html, BaseUrl); }
        public bool CanGoBack() => _history.Count > 0;
        /// <summary>
        /// Going back here raises only OnPageFinished. It clears Html and leaves Title and Progress
        /// as they were. Android also raises OnPageStarted for the page it goes back to.
        /// </summary>
        public void GoBack() { if (_history.Count == 0) return; var u = _history[_history.Count - 1]; _history.RemoveAt(_history.Count - 1); Url = u; Html = null; Platform.Post(() => _client.OnPageFinished(this, u)); }
        public void ClearCache(bool includeDiskFiles) { }
        public void ClearHistory() => _history.Clear();
        public void ClearMatches() { }
        public void FindAllAsync(string find) { }
        public void FindNext(bool forward) { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
        public static void SetWebContentsDebuggingEnabled(bool enabled) { }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }
        public WebViewClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, [GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedSslError(WebView view, SslErrorHandler handler, Android.Net.Http.SslError error) => handler.Cancel();
        public virtual void OnLoadResource(WebView view, string url) { }
    }
    public class WebChromeClient : Java.Lang.Object
    {
        public WebChromeClient() { }
        public WebChromeClient(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;
        public virtual bool OnJsConfirm(WebView view, string url, string message, JsResult result) => false;
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
        public virtual void OnReceivedTitle(WebView view, string title) { }
    }
    public class JsResult : Java.Lang.Object { public void Confirm() { } public void Cancel() { } }
    public class SslErrorHandler : Java.Lang.Object { public void Cancel() { } public void Proceed() { } }
    public class GeolocationPermissions : Java.Lang.Object { public interface ICallback : IJavaObject { void Invoke(string origin, bool allow, bool retain); } }
    public interface IValueCallback : IJavaObject { void OnReceiveValue(Java.Lang.Object value); }
    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        readonly Dictionary<string, List<string>> _cookies = new Dictionary<string, List<string>>();
        static string Host(string url) => System.Uri.TryCreate(url, UriKind.Absolute, out var u) ? u.Host : url;
        /// <summary>
        /// Cookies here are keyed by host only, and every value is appended. Setting a cookie name
        /// twice keeps both values, and GetCookie joins them. Android replaces an existing cookie
        /// of the same name and also matches on path.
        /// </summary>
        public void SetCookie(string url, string value) { if (!_cookies.TryGetValue(Host(url), out var l)) _cookies[Host(url)] = l = new List<string>(); l.Add(value); }
        public string GetCookie(string url) => _cookies.TryGetValue(Host(url), out var l) ? string.Join("; ", l) : null;
        public void SetAcceptCookie(bool accept) { }
        /// <summary>
        /// This stub always gives true, even after SetAcceptCookie(false), because that setter
        /// ignores its argument. Android reports the last setting.
        /// </summary>
        public bool AcceptCookie() => true;
        public void RemoveAllCookie() => _cookies.Clear();
        /// <summary>
        /// The callback is never invoked in this stub. Android calls a non-null callback with
        /// whether any cookies were removed.
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback) => _cookies.Clear();
        public void RemoveSessionCookie() { }
        public void Flush() { }
    }
    /// <summary>
    /// Instance here returns a new object on every read. Android's CookieSyncManager.Instance is a
    /// single shared object.
    /// </summary>
    public class CookieSyncManager : Java.Lang.Object { public static CookieSyncManager CreateInstance(Context c) => new CookieSyncManager(); public static CookieSyncManager Instance => new CookieSyncManager(); public void Sync() { } }
}

namespace Android.Net.Http
{
    public class SslError : Java.Lang.Object { public string Url { get; set; } }
}
