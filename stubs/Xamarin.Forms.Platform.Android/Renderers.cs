// Stand-in for Xamarin.Forms' Android renderers (Xamarin.Forms.Platform.Android): a renderer is an Android view
// group that holds an element's native control. The platform creates one for each element whose type an
// [assembly: ExportRenderer] names (and a NavigationRenderer for each NavigationPage); the rest of a page is read
// straight from its Forms elements by the device's screen.
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public abstract class VisualElementRenderer<TElement> : FrameLayout, IVisualElementRenderer where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        [Obsolete("Use the constructor that takes a Context")]
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
        }

        /// <summary>
        /// Empty here; the Forms renderer also updates shared properties such as visibility,
        /// opacity and background on change.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>
        /// Always zero in this stub, whereas Xamarin.Forms measures the native view against the
        /// constraints.
        /// </summary>
        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint) => new SizeRequest(new Size(0, 0));
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        [Obsolete("Use the constructor that takes a Context")]
        protected ViewRenderer() { }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
                AddView(control);
        }
    }

    public abstract class ViewRenderer : ViewRenderer<View, AView>
    {
        protected ViewRenderer(Context context) : base(context) { }
    }

    // A NavigationPage's renderer: the platform shows the page on top of its stack; the virtuals let apps
    // change how a push or pop is done.
    public class NavigationRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationRenderer(Context context) : base(context) { }

        [Obsolete("Use the constructor that takes a Context")]
        public NavigationRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<NavigationPage> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement is INavigationPageController old)
            {
                old.PushRequested -= OnPushed;
                old.PopRequested -= OnPopped;
                old.PopToRootRequested -= OnPoppedToRoot;
            }
            if (e.NewElement is INavigationPageController now)
            {
                now.PushRequested += OnPushed;
                now.PopRequested += OnPopped;
                now.PopToRootRequested += OnPoppedToRoot;
            }
        }

        void OnPushed(object sender, Internals.NavigationRequestedEventArgs e) => e.Task = OnPushAsync(e.Page, e.Animated);
        void OnPopped(object sender, Internals.NavigationRequestedEventArgs e) => e.Task = OnPopViewAsync(e.Page, e.Animated);
        void OnPoppedToRoot(object sender, Internals.NavigationRequestedEventArgs e) => e.Task = OnPopToRootAsync(e.Page, e.Animated);

        // The stack has changed (or changes once the task is done); the platform then shows the new top page.
        protected virtual Task<bool> OnPushAsync(Page view, bool animated) => Show();
        protected virtual Task<bool> OnPopViewAsync(Page page, bool animated) => Show();
        protected virtual Task<bool> OnPopToRootAsync(Page page, bool animated) => Show();

        static Task<bool> Show()
        {
            AndroidHost.Platform.Post(() => FormsPlatform.Current?.Refresh());
            return Task.FromResult(true);
        }
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, SearchView>
    {
        public SearchBarRenderer(Context context) : base(context) { }

        [Obsolete("Use the constructor that takes a Context")]
        public SearchBarRenderer() { }

        /// <summary>
        /// Only Text and Placeholder are mirrored here; the Forms renderer also follows colors,
        /// fonts, alignment and other search bar properties.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (Control == null && e.NewElement != null)
            {
                var view = new SearchView(Context);
                view.QueryTextChange += (s, a) => { if (Element != null && Element.Text != view.Query) Element.Text = view.Query; };
                view.QueryTextSubmit += (s, a) => ((ISearchBarController)Element)?.OnSearchButtonPressed();
                SetNativeControl(view);
            }
            if (e.NewElement != null)
            {
                Control.QueryHint = e.NewElement.Placeholder;
                Control.SetQuery(e.NewElement.Text, false);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == SearchBar.TextProperty.PropertyName && Control.Query != Element.Text)
                Control.SetQuery(Element.Text, false);
            else if (e.PropertyName == SearchBar.PlaceholderProperty.PropertyName)
                Control.QueryHint = Element.Placeholder;
        }
    }
}
