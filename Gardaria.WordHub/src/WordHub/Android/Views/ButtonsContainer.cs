/*
 * Shows a vertical, optionally titled list of WordhubButton views bound to an IList of button view
 * models, and keeps the child views in step with that list. Setting Buttons subscribes to the
 * list's collection-change and object-change events and calls Refresh. Refresh rebinds existing
 * children by index, returns surplus children to a static queue shared by every instance, and adds
 * buttons from that queue for extra items. Incremental collection changes insert, remove or rebind
 * children directly, and CheckChildren hides the container when the list is empty. OnDestroy
 * blocks further refreshes, empties the shared queue, unbinds the list and disposes the child
 * buttons.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria;
using Gardaria.Games.Shared;
using Gardaria.Games.WordHub.Droid;
using Gardaria.Games.WordHub.ViewModel.Menu;
using Gardaria.WordHub.Android.Helpers;
using Java.Lang;

namespace Gardaria.WordHub.Android.Views
{
    public class ButtonsContainer : LinearLayout
    {
        private TextView _title;
        private LinearLayout _view;
        private IList _buttons;
        private LinearLayout _list;
        private bool _destroying;
        /// <summary>
        /// This pool is static and shared by all containers. Buttons keep the Context they were
        /// created with, so GetReusableButton hands one out only if its Java handle is alive and
        /// its context matches.
        /// </summary>
        private static Queue<WordhubButton> _reusableButtons = new Queue<WordhubButton>();

        /// <summary>
        /// This constructor does not call Init, so _list and _title stay null for an instance
        /// created this way.
        /// </summary>
        protected ButtonsContainer(System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonsContainer(Context context, GameSection section) : base(context)                        
        {
            // Init must run before Buttons is assigned, because assigning Buttons calls Refresh,
            // which uses _list.
            Init(section.Header, section.HeaderColor, true);
            Buttons = section;
        }

        public ButtonsContainer(Context context, string header) : base(context)
        {
            Init(header);
        }

        public ButtonsContainer(Context context) : base(context)
        {
            Init(null);
        }

        public ButtonsContainer(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            // Reads the title and actionStyle flag from the XML attributes. The header colour
            // stays default(Color).
            var array = context.ObtainStyledAttributes(attrs, Resource.Styleable.ButtonsContainer);
            var title = GardariaTypedArrayHelper.GetGardariaString(array, Resource.Styleable.ButtonsContainer_title);
            var actionStyle = array.GetBoolean(Resource.Styleable.ButtonsContainer_actionStyle, false);
            Init(title, actionStyle: actionStyle);
        }

        public int MaxButtonsCount { get; set; }

        /// <summary>
        /// Inflates the layout into this view, sets the container background and gives the header a
        /// filled, stroked background. A blank title hides the header.
        /// </summary>
        private void Init(string title, Color headerColor = default(Color), bool actionStyle = false)
        {
            Orientation = Orientation.Vertical;
            _view = Inflate(this.Context, Resource.Layout.ButtonsContainerLayout, this) as LinearLayout;
            _list = _view.FindViewById<LinearLayout>(Resource.Id.ButtonsList);
            this.SetBackgroundResource(Resource.Drawable.bg_buttonNavigation);
            _title = _view.FindViewById<TextView>(Resource.Id.HeaderTitle);
            var cornerRadius = Resources.GetDimension(Resource.Dimension.BtnHomeCornerRadius);
            var drawable = new GradientDrawable();
            drawable.SetColor(headerColor.ToArgb());
            // The radii come in x/y pairs for top-left, top-right, bottom-right and bottom-left,
            // so only the two top corners are rounded.
            drawable.SetCornerRadii(new float[] {cornerRadius, cornerRadius, cornerRadius, cornerRadius, 0, 0, 0, 0});
            // The stroke width is the display density cast to int, i.e. one dp rounded down to
            // whole pixels.
            drawable.SetStroke((int) Resources.DisplayMetrics.Density, new Color(153, 142, 142, 142));
            _title.SetBackground(drawable);

            if (string.IsNullOrWhiteSpace(title))
            {
                _title.Visibility = ViewStates.Gone;
            }
            else
            {
                _title.Text = title;
            }
        }

        public IList Buttons
        {
            get
            {
                return _buttons;
            }
            set
            {
                // Handlers are detached from the previous list first, so its later changes no
                // longer reach this view.
                if (_buttons != null)
                {
                    if (_buttons is INotifyCollectionChanged)
                    {
                        (_buttons as INotifyCollectionChanged).CollectionChanged -= Buttons_CollectionChanged;
                    }
                    if (_buttons is INotifyObjectChanged)
                    {
                        (_buttons as INotifyObjectChanged).ObjectChanged -= OnObjectChanged;
                    }
                }

                _buttons = value;
                
                if (_buttons != null)
                {
                    if (_buttons is INotifyCollectionChanged)
                    {
                        (_buttons as INotifyCollectionChanged).CollectionChanged += Buttons_CollectionChanged;
                    }
                    if (_buttons is INotifyObjectChanged)
                    {
                        (_buttons as INotifyObjectChanged).ObjectChanged += OnObjectChanged;
                    }
                    // Refresh runs only for a non-null list. Assigning null leaves the current
                    // child views in place.
                    Refresh();
                }
            }
        }

        private void OnObjectChanged(object sender, System.EventArgs eventArgs)
        {
            Refresh();
        }

        private void Buttons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Each new item gets a pooled button inserted at NewStartingIndex + i. If that index
            // is past the current child count, the item is skipped. For example, with 3 children
            // an add at index 3 is inserted, but an add at index 5 is not.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                int startIndex = e.NewStartingIndex;
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    var button = GetReusableButton(this.Context);
                    button.ViewModel = e.NewItems[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton;
                    if (startIndex + i <= _list.ChildCount)
                    {
                        _list.AddView(button, startIndex + i);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Every removal uses the same index, because later children shift down after each
                // one. For example, removing 2 items at index 1 from 4 children drops the original
                // children 1 and 2. Removed views are not put back in the pool.
                int startIndex = e.OldStartingIndex;
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    if (startIndex < _list.ChildCount)
                    {
                        _list.RemoveViewAt(startIndex);
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Replace)
            {
                // Replaced items are rebound in place by setting the existing button's ViewModel.
                int startIndex = e.NewStartingIndex;
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    if (startIndex + i < _list.ChildCount)
                    {
                        (_list.GetChildAt(startIndex + i) as WordhubButton).ViewModel = e.NewItems[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                // Reset only clears the views. It does not rebuild them from the list.
                _list.RemoveAllViews();
            }
            
            CheckChildren();
        }

        /// <summary>
        /// Switches only between Gone and Visible, based on whether the list has items. An
        /// Invisible container, or a null list, is left as it is.
        /// </summary>
        private void CheckChildren()
        {
            if (_buttons != null && _buttons.Count > 0 && this.Visibility == ViewStates.Gone)
            {
                this.Visibility = ViewStates.Visible;
            }
            else if (_buttons != null && _buttons.Count == 0 && this.Visibility == ViewStates.Visible)
            {
                this.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Does nothing once OnDestroy has run. Otherwise it makes the children match the list by
        /// position, reusing pooled buttons where it can.
        /// </summary>
        public void Refresh()
        {
            if (_destroying)
            {
                return;
            }
            // i is shared by both loops, so the second loop starts at the first index that has no
            // child.
            int i = 0;
            for (; i < _list.ChildCount; i++)
            {
                var button = _list.GetChildAt(i) as WordhubButton;
                // A child whose view model is already the item at that index is only updated; any
                // other child is rebound.
                if (_buttons != null && _buttons.Count > i)
                {
                    if (button.ViewModel == _buttons[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton)
                    {
                        button.UpdateView();
                    }
                    else
                    {
                        button.ViewModel = _buttons[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton;
                    }    
                }
                else
                {
                    // A surplus child is pooled and removed, and i is decremented because the next
                    // child shifts into this index. For example, with 5 children and 3 items, the
                    // children at indices 3 and 4 are both removed.
                    AddReusableButton(button);
                    _list.RemoveViewAt(i);
                    i--;
                }
            }

            // Creates or reuses a button for each item beyond the existing children, binds it, and
            // appends it to the end.
            int count = (_buttons == null) ? 0 : _buttons.Count;
            for (; i < count; i++)
            {
                var button = GetReusableButton(this.Context);
                if (button.ViewModel == _buttons[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton)
                {
                    button.UpdateView();
                }
                else
                {
                    button.ViewModel = _buttons[i] as Gardaria.Games.WordHub.ViewModel.Buttons.IButton;
                }
                _list.AddView(button);
            }
            CheckChildren();
        }

        public void OnDestroy()
        {
            // The flag is set first, so any Refresh raised while tearing down returns at once.
            _destroying = true;
            _reusableButtons.Clear();
            // If the list's Java peer is already gone, the method stops after clearing the pool.
            if (_list == null || _list.Handle == global::System.IntPtr.Zero)
            {
                return;
            }
            // Setting Buttons to null detaches the change handlers from the list.
            Buttons = null;
            
            for (int i = 0; i < _list.ChildCount; i++)
            {
                var button = _list.GetChildAt(i) as WordhubButton;
                if (button != null && button.Handle != global::System.IntPtr.Zero)
                {
                    // Decrementing i keeps the loop at the same index after the children shift
                    // left.
                    _list.RemoveViewAt(i);
                    i--;
                    button.ViewModel = null;
                    button.Dispose();
                }
            }
        }

        /// <summary>
        /// Looks at only one queued button per call. If that button is disposed, null or from
        /// another context, it is dropped and a new button is created instead.
        /// </summary>
        private static WordhubButton GetReusableButton(Context context)
        {
            if (_reusableButtons.Count > 0)
            {                
                var button = _reusableButtons.Dequeue();
                if (button != null && button.Handle != global::System.IntPtr.Zero && context.Equals(button.Context))
                {
                    return button;
                }
            }

            return new WordhubButton(context);
        }

        /// <summary>
        /// Clears the view model before queueing, so a pooled button holds no item. The method is
        /// public, so other code can feed this pool too.
        /// </summary>
        public static void AddReusableButton(WordhubButton wordhubButton)
        {
            wordhubButton.ViewModel = null;
            _reusableButtons.Enqueue(wordhubButton);
        }
    }
}
