/*
 * Shows the player's achievements as a vertical list of WordhubButton rows, one per entry in the
 * view model's AchievementsButtons. OnCreateView builds the rows once and marks the fragment
 * loaded; later view model changes update the existing rows in place by index instead of
 * rebuilding them.
 */
using Android.Animation;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Gardaria.Games.ViewModel.Screens;
using Java.Lang;
using System;
using Android.Widget;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Fragments
{
    public class PlayerAchievements : BaseFragment<PlayerAchievementsViewModel>
    {
        View _view;
        LinearLayout _list;
        bool _loaded;

        public PlayerAchievements()
        {
        }

        protected PlayerAchievements(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            if (_view == null)
            {
                _view = inflater.Inflate(Resource.Layout.playerAchievements, container, false);
                _list = _view.FindViewById<LinearLayout>(Resource.Id.list);
                foreach (var ach in ViewModel.AchievementsButtons)
                {
                    AddRow(ach);
                }
                _loaded = true;
            }
            return _view;
        }

        protected override void ViewModel_ObjectChanged(object sender, System.EventArgs e)
        {
            // _loaded ignores changes that arrive before the rows exist. Rows are matched by
            // index, so achievements beyond the existing child count are skipped and no rows are
            // added or removed.
            if (_loaded)
            {
                int i = 0;
                foreach (var ach in ViewModel.AchievementsButtons)
                {
                    var control = _list.GetChildAt(i) as WordhubButton;
                    if (control != null)
                    {
                        control.Title = ach.Title;
                        control.Text = ach.Description;
                        control.SetImage(ach.Image);
                    }
                    i++;
                }
            }
        }

        void AddRow(Gardaria.WordHub.ViewModel.MenuButtonViewModel achievement)
        {
            // Each row is display-only: its action button is hidden and it cannot expand.
            var control = new WordhubButton(Activity);
            control.IsButtonVisible = false;
            control.IsExpandable = false;
            control.Title = achievement.Title;
            control.Text = achievement.Description;
            control.SetImage(achievement.Image);
            _list.AddView(control);
        }
    }
}
