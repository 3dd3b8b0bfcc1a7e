/*
 * Keeps a layout container's children in step with SocialButtonsViewModel.Buttons. Attach
 * subscribes to whichever property, object and collection change events the model offers, then
 * refreshes; Detach unhooks them. Every event goes to Refresh on the UI thread. Refresh reuses,
 * adds or removes WordhubButtons so there is one per button model. Setting ViewModel while
 * attached moves the subscriptions to the new model.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using Android.Views;
using Gardaria.CommonShared;
using Gardaria.Games.ViewModel.Buttons;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.Games.WordHub.Droid.Views
{
    /// <summary>
    /// Fills a container from the layout with one WordhubButton per social button of the view
    /// model, and rebuilds them when the model's buttons change while attached.
    /// </summary>
    public class SocialButtonsView : IDisposable
    {
        private ViewGroup _container;
        private SocialButtonsViewModel _viewModel;
        private bool _attached;

        public SocialButtonsView(View container)
        {
            // A null view, or one that is not a ViewGroup, leaves _container null, and Refresh
            // then does nothing.
            _container = container as ViewGroup;
        }

        public SocialButtonsViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                if (_viewModel == value) return;
                // The attached state is saved because Detach clears it. Detaching while the old
                // model is still set removes the handlers from the old model before the new one is
                // subscribed.
                var attached = _attached;
                Detach();
                _viewModel = value;
                // While attached, Attach subscribes to the new model and refreshes; otherwise the
                // buttons are only rebuilt.
                if (attached) Attach();
                else Refresh();
            }
        }

        public void Attach()
        {
            // Returning early stops a second Attach from adding duplicate handlers.
            if (_attached) return;
            _attached = true;
            if (_viewModel is INotifyPropertyChanged npc) npc.PropertyChanged += ViewModel_Changed;
            if (_viewModel is INotifyObjectChanged noc) noc.ObjectChanged += ViewModel_Changed;
            if (_viewModel?.Buttons is INotifyCollectionChanged ncc) ncc.CollectionChanged += ViewModel_Changed;
            Refresh();
        }

        public void Detach()
        {
            // Detach without an earlier Attach does nothing, so Dispose and the ViewModel setter
            // can call it freely.
            if (!_attached) return;
            _attached = false;
            if (_viewModel is INotifyPropertyChanged npc) npc.PropertyChanged -= ViewModel_Changed;
            if (_viewModel is INotifyObjectChanged noc) noc.ObjectChanged -= ViewModel_Changed;
            if (_viewModel?.Buttons is INotifyCollectionChanged ncc) ncc.CollectionChanged -= ViewModel_Changed;
        }

        private void ViewModel_Changed(object sender, EventArgs e)
        {
            // Refresh changes child views, so change events are handled on the UI thread.
            DeviceHelper.RunOnUiThread(Refresh);
        }

        /// <summary>
        /// Rebinds the existing buttons in order, adding or removing buttons for the difference.
        /// </summary>
        public void Refresh()
        {
            if (_container == null) return;
            var buttons = _viewModel?.Buttons;
            var count = buttons?.Count ?? 0;
            // Surplus children are removed from the end first: 5 children and 3 buttons removes
            // the children at indexes 4 and 3, disposing any that are WordhubButtons.
            while (_container.ChildCount > count)
            {
                var last = _container.GetChildAt(_container.ChildCount - 1);
                _container.RemoveView(last);
                (last as WordhubButton)?.Dispose();
            }
            for (var i = 0; i < count; i++)
            {
                // A WordhubButton already at position i is reused; otherwise a new one is inserted
                // at i.
                var button = i < _container.ChildCount ? _container.GetChildAt(i) as WordhubButton : null;
                if (button == null)
                {
                    button = new WordhubButton(_container.Context);
                    _container.AddView(button, i);
                }
                // The same model only redraws the button; a different model is assigned, which
                // rebinds the button.
                if (button.ViewModel == buttons[i]) button.UpdateView();
                else button.ViewModel = buttons[i];
            }
        }

        public void Dispose()
        {
            // After Dispose the container reference is gone, so later Refresh calls do nothing.
            Detach();
            _container?.RemoveAllViews();
            _container = null;
            _viewModel = null;
        }
    }
}
