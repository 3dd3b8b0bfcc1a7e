// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android): FormsApplicationActivity hosts a
// Forms Application. Its platform shows the page on top (modal stack, else MainPage, down through navigation
// pages) at the screen's size, sends Appearing/Disappearing as the shown pages change, creates the renderers,
// turns the pages' toolbar items into the options menu and DisplayAlert/DisplayActionSheet into Android dialogs,
// and hands the back key to the pages.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Internals;
using Host = AndroidHost.Platform;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : Activity
    {
        Application _application;
        bool _started;
        readonly List<ToolbarItem> _menuItems = new List<ToolbarItem>();

        internal FormsPlatform Platform { get; private set; }

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Platform?.Dispose();
            Platform = new FormsPlatform(this, application);
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (_application == null)
                return;
            if (_started)
                _application.SendResume();
            else
                _application.SendStart();
            _started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            _application?.SendSleep();
        }

        protected override void OnDestroy()
        {
            Platform?.Dispose();
            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            if (Platform != null && Platform.HandleBack())
                return;
            base.OnBackPressed();
        }

        // The toolbar items of the shown pages, primary ones first, are the options menu.
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            menu.Clear();
            _menuItems.Clear();
            foreach (var item in Platform?.ToolbarItems() ?? Enumerable.Empty<ToolbarItem>())
            {
                _menuItems.Add(item);
                menu.Add(0, _menuItems.Count, 0, item.Text).SetEnabled(item.IsEnabled);
            }
            // Xamarin.Forms shows the toolbar items in the action bar; this stub flattens all of
            // them into a plain options menu whose item ids are list positions plus one, which
            // OnOptionsItemSelected maps back.
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int i = item.ItemId - 1;
            if (i >= 0 && i < _menuItems.Count)
            {
                ((IMenuItemController)_menuItems[i]).Activate();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }

    sealed class FormsPlatform
    {

        internal static FormsPlatform Current { get; private set; }

        readonly FormsApplicationActivity _activity;
        readonly Application _app;
        readonly FrameLayout _root;
        readonly string _label;
        readonly Dictionary<VisualElement, IVisualElementRenderer> _renderers = new Dictionary<VisualElement, IVisualElementRenderer>();
        List<Page> _shown = new List<Page>();

        internal FormsPlatform(FormsApplicationActivity activity, Application app)
        {
            Current = this;
            _activity = activity;
            _app = app;
            _label = activity.Title;
            _root = new FrameLayout(activity);
            activity.SetContentView(_root);
            app.ModalPushed += OnModal;
            app.ModalPopped += OnModal;
            app.PropertyChanged += OnAppChanged;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (p, a) => ShowAlert(a));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (p, a) => ShowActionSheet(a));
            Host.Post(Refresh);
        }

        internal Activity Activity => _activity;

        internal void Dispose()
        {
            _app.ModalPushed -= OnModal;
            _app.ModalPopped -= OnModal;
            _app.PropertyChanged -= OnAppChanged;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName);
            if (Current == this)
                Current = null;
        }

        void OnModal(object sender, EventArgs e) => Refresh();

        void OnAppChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
                Refresh();
        }

        internal Page TopPage => _app.NavigationProxy.ModalStack.LastOrDefault() ?? _app.MainPage;

        // The shown pages, outermost first: the top page and, through navigation pages, their current pages.
        internal List<Page> Chain()
        {
            var pages = new List<Page>();
            for (var p = TopPage; p != null && !pages.Contains(p); p = (p as IPageContainer<Page>)?.CurrentPage)
                pages.Add(p);
            return pages;
        }

        internal IEnumerable<ToolbarItem> ToolbarItems() =>
            Chain().SelectMany(p => p.ToolbarItems).OrderBy(i => i.Order == ToolbarItemOrder.Secondary).ThenBy(i => i.Priority).ToList();

        internal IVisualElementRenderer RendererOf(VisualElement element) => element != null && _renderers.TryGetValue(element, out var r) ? r : null;

        internal void Refresh()
        {
            var now = Chain();
            foreach (var p in now)
                Render(p);
            // The shown pages fill the screen (portrait), as the platform lays them out.
            foreach (var p in now.Where(p => p.Bounds.Size != Device.Info.ScaledScreenSize))
                p.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
            foreach (var p in Enumerable.Reverse(_shown).Where(p => !now.Contains(p)).ToList())
                ((IPageController)p).SendDisappearing();
            _shown = now;
            foreach (var p in now)
                ((IPageController)p).SendAppearing();
            _activity.Title = now.Select(p => p.Title).LastOrDefault(t => !string.IsNullOrEmpty(t)) ?? _label;
            _activity.InvalidateOptionsMenu();
        }

        // Creates the renderers the element and its children lack: those [assembly: ExportRenderer] names, and
        // a NavigationRenderer for each navigation page.
        internal void Render(Element element)
        {
            // A page with a platform shows its alerts at once (Forms queues them until then).
            if (element is Page page)
                page.IsPlatformEnabled = true;
            if (element is VisualElement ve && !_renderers.ContainsKey(ve))
            {
                // Only elements whose type an ExportRenderer names, and navigation pages, get a
                // renderer here; Xamarin.Forms gives every visual element a default renderer, so
                // in this stub the rest have none.
                var type = Registrar.Registered.GetHandlerType(ve.GetType());
                if (type == null || !typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    type = ve is NavigationPage ? typeof(NavigationRenderer) : null;
                if (type != null)
                {
                    try
                    {
                        var ctor = type.GetConstructor(new[] { typeof(global::Android.Content.Context) });
                        var renderer = (IVisualElementRenderer)(ctor != null ? ctor.Invoke(new object[] { _activity }) : Activator.CreateInstance(type));
                        _renderers[ve] = renderer;
                        _root.AddView(renderer.View);
                        renderer.SetElement(ve);
                    }
                    catch (Exception e)
                    {
                        // A failing renderer constructor or SetElement goes to the host's crash
                        // handler instead of propagating to the caller.
                        Host.Crash(e);
                    }
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Render(child);
        }

        internal bool HandleBack()
        {
            var page = TopPage;
            return page != null && page.SendBackButtonPressed();
        }

        void ShowAlert(AlertArguments a)
        {
            var b = new AlertDialog.Builder(_activity);
            if (a.Title != null)
                b.SetTitle(a.Title);
            if (a.Message != null)
                b.SetMessage(a.Message);
            if (a.Accept != null)
                b.SetPositiveButton(a.Accept, (s, e) => a.SetResult(true));
            b.SetNegativeButton(a.Cancel, (s, e) => a.SetResult(false));
            b.SetOnCancelListener((s, e) => a.SetResult(false));
            b.Show();
        }

        void ShowActionSheet(ActionSheetArguments a)
        {
            // The destruction button is listed first and shares the list with the other buttons,
            // where Xamarin.Forms draws it apart.
            var items = (a.Destruction != null ? new[] { a.Destruction } : new string[0]).Concat(a.Buttons ?? new string[0]).ToArray();
            var b = new AlertDialog.Builder(_activity);
            if (a.Title != null)
                b.SetTitle(a.Title);
            b.SetItems(items, (s, e) => a.SetResult(items[e.Which]));
            if (a.Cancel != null)
                b.SetNegativeButton(a.Cancel, (s, e) => a.SetResult(a.Cancel));
            b.SetOnCancelListener((s, e) => a.SetResult(a.Cancel));
            b.Show();
        }
    }
}
