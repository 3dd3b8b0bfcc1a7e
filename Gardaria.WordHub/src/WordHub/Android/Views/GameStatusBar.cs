/*
 * Wraps the in-game status-bar views found inside a given container: score, found and total word
 * counts, the timer, and two labels. It is not a view itself. Each property setter stores its
 * value and writes it to the matching TextView; the timer text updates only on change, and the
 * time-up flag works by switching the timer colour. Dispose releases the wrapped views and sets
 * them to null, so the instance can't be used afterwards.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;
using Android.Widget;
using Gardaria.Games.WordHub.Droid;
using Gardaria.Games.WordHub.Droid.Views;
using Gardaria.WordHub.Common;

namespace Gardaria.WordHub.Android.Views
{
    public class GameStatusBar : IDisposable{

        AnimatedTextView _scoreView;
        TextView _gameWordTotal;
        TextView _wordCounterView;
        TextView _gameTimerView;
        readonly Color _timesUpColor;
        readonly Color _normalColor;
        bool _timeIsUp;
        int _score;
        int _foundWords;
        int _totalWords;
        string _timer;
        TextView _wordsLabel;
        TextView _scoreLabel;

        public GameStatusBar(global::Android.Views.View container)
        {
            _scoreView = container.FindViewById<AnimatedTextView>(Resource.Id.scoreView);
            _gameWordTotal = container.FindViewById<TextView>(Resource.Id.gameWordTotal);
            _wordCounterView = container.FindViewById<TextView>(Resource.Id.wordCounter);
            _gameTimerView = container.FindViewById<TextView>(Resource.Id.gameTimer);
            // The timer starts out blank until Timer is first set.
            _gameTimerView.Text = "";
            // On API levels up to KitKat (19), the four value views are forced to the normal
            // sans-serif typeface.
            if ((int)global::Android.OS.Build.VERSION.SdkInt <= (int)global::Android.OS.BuildVersionCodes.Kitkat)
            {
                _scoreView.SetTypeface(global::Android.Graphics.Typeface.SansSerif, global::Android.Graphics.TypefaceStyle.Normal);
                _gameWordTotal.SetTypeface(global::Android.Graphics.Typeface.SansSerif, global::Android.Graphics.TypefaceStyle.Normal);
                _wordCounterView.SetTypeface(global::Android.Graphics.Typeface.SansSerif, global::Android.Graphics.TypefaceStyle.Normal);
                _gameTimerView.SetTypeface(global::Android.Graphics.Typeface.SansSerif, global::Android.Graphics.TypefaceStyle.Normal);
            }

            _wordsLabel = container.FindViewById<TextView>(Resource.Id.wordCounterLabel);
            _scoreLabel = container.FindViewById<TextView>(Resource.Id.scoreViewLabel);
            _timesUpColor = GardariaResources.Colors.TimerTimesUp;
            _normalColor = GardariaResources.Colors.TimerNormal;            
            _gameTimerView.SetTextColor(_normalColor);
            _timeIsUp = false;
        }
             
        /// <summary>
        /// Passes the value and the delay, truncated to int (250.7 becomes 250), to the animated
        /// score view. It does not update _score, so the Score getter keeps returning the last
        /// value set through Score.
        /// </summary>
        public void SetScores(int scores, float delay)
        {
            _scoreView.SetCurrentValue(scores);
            _scoreView.SetDelay((int) delay);
        }        

        public string WordsLabel
        {
            get { return _wordsLabel.Text; }
            set { _wordsLabel.Text = value; }
        }

        public string ScoreLabel
        {
            get { return _scoreLabel.Text; }
            set { _scoreLabel.Text = value; }
        }

        public int Score
        {
            get { return _score; }
            set
            {
                _score = value;
                _scoreView.Value = value;
            }
        }

        public int FoundWords
        {
            get { return _foundWords; }
            set
            {
                _foundWords = value;
                _wordCounterView.Text = value.ToString();
            }
        }

        public int TotalWords
        {
            get { return _totalWords; }
            set
            {
                _totalWords = value;
                // Shown with a leading slash to sit after the found counter; 12 becomes "/12".
                _gameWordTotal.Text = "/" + value.ToString();
            }
        }

        public string Timer
        {
            get { return _timer; }
            set
            {
                // Setting the same string again does nothing.
                if (_timer == value) return;
                _timer = value;
                _gameTimerView.Text = value;
            }
        }                       

        public bool IsTimeUp
        {
            get { return _timeIsUp; }
            set
            {
                // The colour changes only when the flag actually flips.
                if (_timeIsUp != value)
                {
                    _gameTimerView.SetTextColor(value? _timesUpColor : _normalColor);
                    _timeIsUp = value;
                }
            }
        }

        public void Dispose()
        {
            // Each view is disposed and then nulled, and ?. skips ones already cleared, so calling
            // Dispose twice is harmless. Any exception while disposing is swallowed.
            try
            {
                _wordsLabel?.Dispose();
                _wordsLabel = null;
                _scoreLabel?.Dispose();
                _scoreLabel = null;
                _scoreView?.Dispose();
                _scoreView = null;
                _gameWordTotal?.Dispose();
                _gameWordTotal = null;
                _wordCounterView?.Dispose();
                _wordCounterView = null;
                _gameTimerView?.Dispose();
                _gameTimerView = null;
            }
            catch { }
        }
    }
}
