/*
 * Tracks the active screen and a back stack of earlier screens, resolving views and dialogs from
 * the TinyIoC container and passing display, sounds, messages and loading state to an IViewer.
 * InitializeViewer must run first, since ShowView returns early while no viewer is set, and
 * OnDestroy clears it again. ShowView decides whether a screen is new, a return to one on the
 * stack, or a menu that resets the stack. It then unloads the views it drops, tells the viewer and
 * raises ViewShow. LastView and ShowLastView read the top of that stack for back navigation.
 */
using System;
using System.Collections.Generic;
using Gardaria.Core;
using Gardaria.Games.ViewModel;
using Gardaria.Games.ViewModel.Screens;
using TinyIoC;
using Gardaria.Core.Messages;

namespace Gardaria.WordHub
{
    public class WordHubViewManager
    {
        private IViewer _viewer;

        public event EventHandler<ViewShowEventArgs> ViewShow;

        public bool IsAllowedShowNotification
        {
            // Reference comparison with whatever the container resolves for the game menu view
            // model, so the result depends on how that view is registered.
            get { return ActiveView == GetView<GameMenuViewModel>(); }
        }
        public IAdViewer AdViewer { get; set; }

        public IDialog<TViewModel> GetDialog<TViewModel>() where TViewModel : BaseDialogViewModel
        {
            var container = TinyIoCContainer.Current;
            // A null resolution returns null; otherwise BuildUp is called with "ViewModel" before
            // the cast.
            var dialog = container.Resolve(typeof(IDialog<TViewModel>));
            if (dialog != null)
            {
                container.BuildUp(dialog, "ViewModel");
                return (IDialog<TViewModel>) dialog;
            }
            return null;
        }

        public IView<T> GetView<T>() where T:BaseNavigatingViewModel
        {
            return Get<IView<T>>();
        }

        public T Get<T>() where T : IView
        {
            var container = TinyIoCContainer.Current;
            object view = null;
            // Any resolution failure is swallowed and gives default(T), which is null for
            // interface types, so ShowView<TView> may receive a null view instead of an exception.
            try
            {
                view = container.Resolve(typeof(T));
            }
            catch
            {
                return default(T);
            }

            container.BuildUp(view, "ViewModel");
            return (T)view;
        }

        public void InitializeViewer()
        {
            _viewer = TinyIoCContainer.Current.Resolve<IViewer>();
        }

        public WordHubViewManager()
        {
            _viewsStack = new List<IView<BaseNavigatingViewModel>>();
        }

        public void OnSound(Sounds sound)
        {
            _viewer.OnSound(sound);
        }

        public void StopSounds()
        {
            if (_viewer != null)
                _viewer.StopSounds();
        }

        internal TViewModel ShowDialog<TViewModel>(IDialog<TViewModel> dialog) where TViewModel : BaseDialogViewModel
        {
            // A null dialog, as GetDialog can return, gives a null view model; otherwise the
            // dialog's ViewModel is read right after Show.
            if (dialog == null) return null;
            TinyIoCContainer.Current.BuildUp(dialog, "ViewModel");
            dialog.Show();
            return dialog.ViewModel;
        }

        public void ShowView<TView>() where TView : IView<BaseNavigatingViewModel>
        {
            ShowView(Get<TView>());
        }

        private readonly List<IView<BaseNavigatingViewModel>> _viewsStack;

        public void ShowView<TViewModel>(IView<TViewModel> view) where TViewModel : Gardaria.Games.ViewModel.BaseNavigatingViewModel
        {
            // Without a viewer, neither the stack nor ActiveView changes.
            if (_viewer == null)
            {
                return;
            }

            var isPro = AppEnvironment.PlayerData.IsPro;
            // Showing the current view again only re-raises ViewShow and refreshes the layout;
            // dialogs stay open and the stack is untouched.
            if (view == ActiveView)
            {
                OnViewShown(view);
                UpdateLayout(isPro);
                return;
            }

            TinyIoCContainer.Messenger.Publish(new DismissDialogMessage(this));

            // Both menu screens act as roots, and showing one empties the whole back stack; a null
            // view counts as no menu.
            var clearStack = view?.ViewModel is GameMenuViewModel || view?.ViewModel is Gardaria.Games.WordHub.ViewModel.MainMenuViewModel;
            var return2Existing = false;
            int i;
            if (clearStack)
            {
                i = -1;
            }
            else
            {
                i = _viewsStack.Count - 1;
            }
            // Searches from the top; if the view is found, i is its index, otherwise i ends at -1.
            // Example: stack [A, B, C] with D active, showing B stops at i = 1.
            if (i >= 0)
            {
                for (; i >= 0; i--)
                {
                    if (_viewsStack[i] == view)
                    {
                        return2Existing = true;
                        break;
                    }
                }
            }

            //cleanup cached views
            if ((return2Existing && i < _viewsStack.Count) | clearStack)
            {
                // Everything from the found index up is dropped, the target included, since it
                // becomes ActiveView. In the example C is unloaded, B is skipped, and the stack
                // becomes [A].
                var viewsToUnload = clearStack ? _viewsStack : _viewsStack.GetRange(i, _viewsStack.Count - i);
                // The view being shown is skipped, and failures from one view's unload do not stop
                // the others.
                for (var k = viewsToUnload.Count - 1; k >= 0; k--) //skip the view being shown
                {
                    try
                    {
                        if (viewsToUnload[k] != view)
                            viewsToUnload[k].ViewUnloaded();
                    }
                    catch { }
                }
                if(clearStack){
                    _viewsStack.Clear();
                }
                else
                {
                    _viewsStack.RemoveRange(i, _viewsStack.Count - i);
                }
            }

            //if new screen 
            if(clearStack == false && return2Existing == false)
            {
                if(ActiveView != null && ActiveView != view)
                {
                    // A new screen pushes the one it replaces, except a game round screen, which
                    // is never returned to through the stack.
                    if(!(ActiveView?.ViewModel is WordHubGameRoundViewModel)) 
                        _viewsStack.Add(ActiveView);
                }
            }
            else if (ActiveView != null && ActiveView != view)
            {
                // When going back or resetting, the replaced view is unloaded instead of stacked;
                // in the example that is D.
                ActiveView.ViewUnloaded();
            }

            ActiveView = view;

            // A null view leaves ActiveView null without calling the viewer. The flag given to
            // View is true only when returning to a stacked view or resetting at a menu.
            if (view != null)
            {
                _viewer.View(view, return2Existing || clearStack);

                view.OnViewShow();

                OnViewShown(view);
                UpdateLayout(isPro);
            }
        }

        private void OnViewShown(IView<BaseNavigatingViewModel> view)
        {
            if (ViewShow != null)
            {
                ViewShow(this, new ViewShowEventArgs(view));
            }
        }

        public void UpdateLayout(bool ispro)
        {
            if (ActiveView != null)
            {
                _viewer.UpdateLayout(ActiveView, ispro);
            }
        }

        public IView<BaseNavigatingViewModel> LastView
        {
            get
            {
                // Empty stack gives null, which ShowLastView passes straight to ShowView.
                if (_viewsStack.Count == 0)
                {
                    return null;
                }

                return _viewsStack[_viewsStack.Count - 1];
            }
        }
        public IView<BaseNavigatingViewModel> ActiveView { get; private set; }

        public void ShowMessage(string title, string message, string okButton, string cancelButton, Action<bool?> onDialogResult)
        {
            _viewer.ShowMessage(title, message, okButton, cancelButton, null, onDialogResult);
        }

        public void ShowMessage(string title, string message, string yesButton, string noButton,
            string cancelButton, Action<bool?> onDialogResult)
        {
            _viewer.ShowMessage(title, message, yesButton, noButton, cancelButton, onDialogResult);

        }
        public void ShowMessage(string title, string message, string cancelButton, string secondButton, string thirdButton,
             string fourthButton, Action<int?> onDialogResult)
        {
            _viewer.ShowMessage(title, message, cancelButton, secondButton, thirdButton, fourthButton, onDialogResult);

        }

        public bool WordLookup(string word)
        {
            // Returns false without calling the viewer when it reports it cannot open an app.
            if (!_viewer.CanOpenApp)
            {
                return false;
            }

            _viewer.WordLookup(word);
            return true;
        }

        public bool IsLoading
        {
            get { return _viewer.IsLoading; }
            set
            {
                if (_viewer != null)
                {
                    _viewer.IsLoading = value;
                }
            }
        }

        public void ShowMessage(string message)
        {
            _viewer.ShowMessage(message);
        }

        public void DismissAll()
        {
            _viewer.DismissAll();
        }

        public void ShowLastView()
        {
            ShowView(LastView);
        }

        public void OnDestroy()
        {
            // After this, ShowView does nothing until InitializeViewer runs again.
            DismissAll();
            ActiveView = null;
            if (_viewsStack != null) _viewsStack.Clear();
            _viewer = null;
        }

        public class ViewShowEventArgs : EventArgs
        {
            public IView<BaseNavigatingViewModel> View { get; private set; }

            public ViewShowEventArgs(IView<BaseNavigatingViewModel> view)
            {
                View = view;
            }
        }
    }
}
