/*
 * Shows a scrollable, single-column list of languages in a dialog and passes the tapped one to the
 * view model. Init builds a vertical container inside a ScrollView once per instance. Show fills
 * the container from ViewModel.Languages the first time it runs, and each item stores its language
 * key in its Tag so OnClick can call SelectLanguage and dismiss. The dialog is also the image
 * getter for the HTML labels, so embedded images are loaded through GardariaResources.
 */
using System;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.ViewModel.Dialogs;
using Gardaria.WordHub.Common;

namespace Gardaria.Games.WordHub.Droid.Views
{
    public class LanguageChangeDialog : BaseDialog<LanguageChangeDialogViewModel>, Html.IImageGetter, View.IOnClickListener
    {
        /// <summary>
        /// Holds one TextView per language. The ScrollView built in Init is its parent, and Show
        /// relies on that to scroll back to the top.
        /// </summary>
        private LinearLayout _container;

        protected LanguageChangeDialog(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init();
        }

        protected LanguageChangeDialog(Activity activity, bool cancelable, EventHandler cancelHandler) : base(activity, cancelable, cancelHandler)
        {
            Init();
        }

        public LanguageChangeDialog(Activity activity) : base(activity)
        {
            Init();
        }

        protected LanguageChangeDialog(Activity activity, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : base(activity, cancelable, cancelListener)
        {
            Init();
        }

        public LanguageChangeDialog(Activity activity, int theme) : base(activity, theme)
        {
            Init();
        }

        /// <summary>
        /// Every constructor calls this, so the content view exists before Show. Margins are
        /// fractions of dialog_margin: with a 20 px margin, the list gets 4 px inside the
        /// ScrollView and the ScrollView gets 16 px on each side.
        /// </summary>
        private void Init()
        {
            _container = new LinearLayout(Context)
            {
                Orientation = Orientation.Vertical,
            };
            _container.SetDividerDrawable(Context.Resources.GetDrawable(Resource.Drawable.littleline));
            _container.ShowDividers = ShowDividers.Middle;
            _container.Background = null;

            var padX = Context.Resources.GetDimension(Resource.Dimension.dialog_margin);
            var scroll = new ScrollView(Context);
            scroll.AddView(_container, new ViewGroup.MarginLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            {
                LeftMargin = (int)(padX * 0.2f),
                RightMargin = (int)(padX * 0.2f),
            });

            var layout = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layout.LeftMargin = layout.RightMargin = (int)(padX * 0.8f);
            SetContentView(scroll, layout);
        }

        public override void Show()
        {
            base.Show();
            // Items are created only while the container is empty, so the list is built on the
            // first Show and reused afterwards. Languages added to the view model later do not
            // appear.
            if (_container.ChildCount == 0)
            {
                var itemHeight = (int)Context.Resources.GetDimension(Resource.Dimension.language_dialog_item_height);
                for (var i = 0; i < ViewModel.Languages.Count; i++)
                {
                    var language = ViewModel.Languages[i];
                    var item = new TextView(Context);
                    item.SetTextAppearance(Context, Resource.Style.language_dialog_text);
                    item.Gravity = GravityFlags.CenterVertical;
                    // Item2 is HTML text, and passing this as the image getter makes any img tags
                    // resolve through GetDrawable. Item1 becomes the tag that OnClick reads back.
                    item.TextFormatted = Html.FromHtml(language.Item2, this, null);
                    item.Tag = language.Item1;
                    item.SetOnClickListener(this);
                    _container.AddView(item, ViewGroup.LayoutParams.MatchParent, itemHeight);
                }
            }
            (_container.Parent as ScrollView)?.ScrollTo(0, 0);
        }

        /// <summary>
        /// Returns null when no image is found, which leaves the span without a picture. A found
        /// drawable gets its bounds set to its intrinsic size; otherwise its bounds would stay
        /// empty.
        /// </summary>
        public Android.Graphics.Drawables.Drawable GetDrawable(string source)
        {
            var drawable = GardariaResources.Current.GetImageSource(source);
            if (drawable != null)
            {
                drawable.SetBounds(0, 0, drawable.IntrinsicWidth, drawable.IntrinsicHeight); //sets sizes for the drawable
            }
            return drawable;
        }

        public void OnClick(View v)
        {
            // The tag is the language key stored in Show. The dialog is dismissed even when no
            // view model is attached.
            var tag = (string) v.Tag;
            ViewModel?.SelectLanguage(tag);
            Dismiss();
        }

        protected override void Dispose(bool disposing)
        {
            _container?.RemoveAllViews();
            _container?.Dispose();
            _container = null;
            base.Dispose(disposing);
        }
    }
}
