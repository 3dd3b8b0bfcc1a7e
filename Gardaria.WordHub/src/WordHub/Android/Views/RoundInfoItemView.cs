/*
 * Shows one game round as a row: the round number, both players' score and word texts, two score
 * bars and a middle marker. Assigning a GameRoundItemViewModel subscribes to its ObjectChanged
 * event, and every change calls Refresh. Refresh picks what to show from the RoundState flags,
 * chooses the middle drawable, and weights the two bars from the players' ratios. Taps on the
 * inner layout are forwarded to the view model.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.Droid;
using Gardaria.Games.WordHub.ViewModel;

using Object = Java.Lang.Object;

namespace Gardaria.WordHub.Android.Views
{
	public class RoundInfoItemView : LinearLayout
	{
		View _view;

		TextView _score1View;
		TextView _score2View;
        TextView _words1View;
        TextView _words2View;
		TextView _roundNumberView;
        TextView _roundInfoText1;
        TextView _roundInfoText2;

        View _layout;
	    View _myScoreLevel;
	    View _oppScoreLevel;
	    View _scoreLevelMiddle;

		GameRoundItemViewModel _viewModel;

		protected RoundInfoItemView(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
			Init();
		}

		public RoundInfoItemView(Context context) : base(context)
		{
			Init();
		}

		public RoundInfoItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Init();
		}

		void Init()
		{
            // Inflating with this view as root attaches the layout as a child, so every
            // FindViewById below searches that inflated tree.
            _view = Inflate(Context, Resource.Layout.round_info_item, this);

			_roundNumberView = _view.FindViewById<TextView>(Resource.Id.RoundNumberText);
		    _roundInfoText1 = _view.FindViewById<TextView>(Resource.Id.round_info_text_1);
		    _roundInfoText2 = _view.FindViewById<TextView>(Resource.Id.round_info_text_2);
			_score1View = _view.FindViewById<TextView>(Resource.Id.MyScoreText);
			_score2View = _view.FindViewById<TextView>(Resource.Id.OppScoreText);
			_words1View = _view.FindViewById<TextView>(Resource.Id.MyWordsText);
			_words2View = _view.FindViewById<TextView>(Resource.Id.OppWordsText);
		    _myScoreLevel = _view.FindViewById(Resource.Id.myScoreLevel);
		    _oppScoreLevel = _view.FindViewById(Resource.Id.oppScoreLevel);
		    _scoreLevelMiddle = _view.FindViewById(Resource.Id.scoreLevelMiddle);

            _layout = _view.FindViewById(Resource.Id.RoundLayout);
            _layout.Click += _layout_Click;

		    // The row starts with scores and word counts hidden and "?" placeholders, until a view
		    // model is assigned.
		    _score1View.Visibility = _score2View.Visibility = ViewStates.Gone;
            _words1View.Visibility = _words2View.Visibility = ViewStates.Gone;
            _roundInfoText1.Visibility = _roundInfoText1.Visibility = ViewStates.Visible;

		    _roundInfoText1.Text = _roundInfoText2.Text = "?";

		    // Invisible rather than Gone keeps the bars' space in the layout.
		    _myScoreLevel.Visibility = _oppScoreLevel.Visibility = _scoreLevelMiddle.Visibility = ViewStates.Invisible;
		}

		public GameRoundItemViewModel ViewModel
		{
			get
			{
				return _viewModel;
			}
			set
			{
				// Assigning the same model again neither resubscribes nor refreshes.
				if (Equals(_viewModel, value))
				{
					return;
				}

				if (_viewModel != null)
				{
					// Unsubscribing the old model stops it from refreshing this view after the
					// view has been given another model.
					_viewModel.ObjectChanged -= ViewModelOnObjectChanged;
				}

				_viewModel = value;
				if (_viewModel != null)
				{
					_viewModel.ObjectChanged += ViewModelOnObjectChanged;
				}

				Refresh();
			}
		}

		void ViewModelOnObjectChanged(object sender, EventArgs eventArgs)
		{
			Refresh();
		}

        void _layout_Click(object sender, EventArgs e)
		{
			if (_viewModel != null)
			{
				_viewModel.OnRoundItemClicked();
			}
		}

		void Refresh()
		{
			// With no model the row keeps whatever it showed before.
			if (_viewModel == null)
			{
				return;
			}

			_roundNumberView.Text = _viewModel.RoundText;
		    if (ViewModel.RoundState.HasFlag(RoundState.Played))
		    {
		        _score1View.Text = ViewModel.MyScoreText;
		        _words1View.Text = ViewModel.MyWordsText;
                _roundInfoText1.Visibility = ViewStates.Gone;
                _score1View.Visibility = ViewStates.Visible;
                _words1View.Visibility = ViewStates.Visible;
		    }
		    else
		    {
                _roundInfoText1.Visibility = ViewStates.Visible;
                _score1View.Visibility = ViewStates.Gone;
                _words1View.Visibility = ViewStates.Gone;
            }

            // The opponent's score and words appear only once both Played and OppPlayed are set,
            // so they stay hidden until the local player has played.
            if (ViewModel.RoundState.HasFlag(RoundState.Played) && ViewModel.RoundState.HasFlag(RoundState.OppPlayed))
		    {
                _score2View.Text = ViewModel.OppScoreText;
                _words2View.Text = ViewModel.OppWordsText;
                _roundInfoText2.Visibility = ViewStates.Gone;
                _score2View.Visibility = ViewStates.Visible;
                _words2View.Visibility = ViewStates.Visible;
            }
            else
            {
                _roundInfoText2.Visibility = ViewStates.Visible;
                _score2View.Visibility = ViewStates.Gone;
                _words2View.Visibility = ViewStates.Gone;
            }

            // The placeholders always get the score texts, but the branches above show them only
            // while the real score views are hidden.
            _roundInfoText1.Text = ViewModel.MyScoreText;
            _roundInfoText2.Text = ViewModel.OppScoreText;

            _myScoreLevel.Visibility = ViewModel.RoundState.HasFlag(RoundState.Played) ? ViewStates.Visible : ViewStates.Invisible;
            // The opponent bar needs OppPlayed plus either Played or a finished game.
            _oppScoreLevel.Visibility = (ViewModel.GameFinished || ViewModel.RoundState.HasFlag(RoundState.Played)) && ViewModel.RoundState.HasFlag(RoundState.OppPlayed)
                    ? ViewStates.Visible
                    : ViewStates.Invisible;

            Enabled = ViewModel.RoundState.HasFlag(RoundState.Played);

		    // Zero means no middle drawable. The flags are tested in order Draw, then Win, then
		    // OppWin, so Draw takes precedence when several are set.
		    var backgroundResId = 0;
		    if (ViewModel.RoundState.HasFlag(RoundState.Draw))
		    {
                backgroundResId = Resource.Drawable.level_draw;
            }
            else if (ViewModel.RoundState.HasFlag(RoundState.Win))
            {
                backgroundResId = ViewModel.RoundState.HasFlag(RoundState.OppPlayed)
                    ? Resource.Drawable.level_red_won_green
                    : Resource.Drawable.level_game_waiting;
            }
            else if (ViewModel.RoundState.HasFlag(RoundState.OppWin))
            {
                if (ViewModel.RoundState.HasFlag(RoundState.Played))
		        {
		            backgroundResId = Resource.Drawable.level_green_won_red;
		        }
                else
                {
                    // If the opponent won and the local player has not played, a marker appears
                    // only once the game is finished.
                    backgroundResId = ViewModel.GameFinished ? Resource.Drawable.level_red_won : 0;
                }
            }

            if (backgroundResId == 0)
            {
                _scoreLevelMiddle.Visibility = ViewStates.Gone;
            }
            else
            {
                _scoreLevelMiddle.SetBackgroundResource(backgroundResId);
                _scoreLevelMiddle.Visibility = ViewStates.Visible;
            }

	        var weigth1 = 1;
	        var weigth2 = 1;
	        var myRatio = ViewModel.MyRatio;
            var oppRatio = ViewModel.OppRatio;
            // Equal ratios, or a total of zero, leave both weights at 1. Otherwise the smaller
            // ratio's share sets minval, which lies from 50 up to just under 75. For example,
            // myRatio 30 and oppRatio 10 give a share of 10/40 = 0.25, so minval is (int)62.5 =
            // 62, weigth1 = 62 and weigth2 = 100.
            if (myRatio != oppRatio && myRatio + oppRatio > 0)
            {
                var minRatio = Math.Min(myRatio, oppRatio);
                var percent = (float) minRatio/(myRatio + oppRatio);
                var minval = (int) (50 + 50*percent);
                weigth1 = myRatio < oppRatio ? 100 : minval;
                weigth2 = myRatio < oppRatio ? minval : 100;
            }

            // New LinearLayout parameters are built from the current ones with Weight replaced,
            // and assigning them makes the bars lay out again.
            _myScoreLevel.LayoutParameters = new LayoutParams(_myScoreLevel.LayoutParameters)
                {
                    Weight = weigth1
                };

            _oppScoreLevel.LayoutParameters = new LayoutParams(_oppScoreLevel.LayoutParameters)
            {
                Weight = weigth2
            };
        }
	}
}
