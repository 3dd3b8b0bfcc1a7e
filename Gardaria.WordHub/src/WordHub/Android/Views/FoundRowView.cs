/*
 * Shows one result row for a word: the player's attempt with its score and, when the opponent
 * played, the opponent's attempt and score beside it. SetAnswers fills both halves from a
 * FoundWordViewModel and keeps that model, so a tap on either word raises WordViewClick with it.
 * Found words get the found background and colour, and missed words get the missed look and a
 * score of 0. Found words that have hint indices get per-letter colouring instead, with hinted
 * letters shown in the gold colour.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.Droid;
using Gardaria.WordHub.Android.Helpers;
using Java.Lang;

namespace Gardaria.WordHub.Android.Views
{
    public class FoundRowView : LinearLayout
    {
        private Drawable _foundWordDrawable;
        private Drawable _nonfoundWordDrawable;
        private Color _foundColor;
        private Color _foundInColor;
        private Color _nonfoundColor;
        private TextView _foundWordView1;
        private TextView _foundWordView2;
        private TextView _scoreView1;
        private TextView _scoreView2;
        private global::Android.Views.View _view;
        private global::Android.Views.View _foundWordViewContainer2;
        private Gardaria.Games.WordHub.ViewModel.FoundWordViewModel _foundWord;
        private Color _goldColor;

        public event EventHandler<FoundWordEventArgs> WordViewClick;

        protected FoundRowView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public FoundRowView(Context context)
          : base(context)
        {
            Init();
        }

        public FoundRowView(Context context, IAttributeSet attrs)
          : base(context, attrs)
        {
           Init();
        }

        private void Init()
        {
            _view = Inflate(this.Context, Resource.Layout.FoundRow, this);
            _foundWordView1 = _view.FindViewById<TextView>(Resource.Id.FoundWordView1);
            _foundWordView2 = _view.FindViewById<TextView>(Resource.Id.FoundWordView2);
            _foundWordViewContainer2 = _view.FindViewById<global::Android.Views.View>(Resource.Id.FoundWordViewContainer2);
            _scoreView1 = _view.FindViewById<TextView>(Resource.Id.ScoreView1);
            _scoreView2 = _view.FindViewById<TextView>(Resource.Id.ScoreView2);
            // The drawables and colours are loaded once per view from the application resources
            // and reused on every SetAnswers call.
            _foundWordDrawable = this.Context.ApplicationContext.Resources.GetDrawable(Resource.Drawable.bg_btn_foudn_word);
            _nonfoundWordDrawable = this.Context.ApplicationContext.Resources.GetDrawable(Resource.Drawable.bg_btn_missed_word);
            _foundColor = this.Context.ApplicationContext.Resources.GetColor(Resource.Color.FoundWordFoundColor);
            _foundInColor = this.Context.ApplicationContext.Resources.GetColor(Resource.Color.FoundWordFoundinColor);
            _nonfoundColor = this.Context.ApplicationContext.Resources.GetColor(Resource.Color.FoundWordNotFoundColor);
            _goldColor = this.Context.ApplicationContext.Resources.GetColor(Resource.Color.HintsWordFoundColor);
            // Both word views share one handler, so the raised event carries the row's model but
            // not which word view was tapped.
            _foundWordView1.Click += FoundWordView1_Click;
            _foundWordView2.Click += FoundWordView1_Click;
        }

        private void FoundWordView1_Click(object sender, System.EventArgs e)
        {
            if (WordViewClick != null)
            {
                WordViewClick(this, new FoundWordEventArgs(_foundWord));
            }
        }

        public void SetAnswers(Gardaria.Games.WordHub.ViewModel.FoundWordViewModel foundWord)
        {
            _foundWord = foundWord;
            SetWordView(_foundWordView1, foundWord.FoundWord, foundWord.Found, foundWord.MyHints);
            // The score is shown only for a found word; otherwise the text is "0".
            _scoreView1.Text = foundWord.Found ? foundWord.Score.ToString() : "0";
            _scoreView1.SetTextColor(foundWord.Found ? _foundColor : _nonfoundColor);

            // The opponent half is filled only when OppPlayed is set. Otherwise it is made
            // Invisible, so it still takes up layout space, and its views keep whatever an earlier
            // call put there.
            if (foundWord.OppPlayed)
            {
                SetWordView(_foundWordView2, foundWord.FoundWord, foundWord.OppFound, foundWord.OppHints);
                _scoreView2.Text = foundWord.OppFound ? foundWord.Score.ToString() : "0";
                _scoreView2.SetTextColor(foundWord.OppFound ? _foundColor : _nonfoundColor);
            }
            _scoreView2.Visibility = _foundWordViewContainer2.Visibility = foundWord.OppPlayed ? ViewStates.Visible : ViewStates.Invisible;
        }

        void SetWordView(TextView foundWordView, string foundWord, bool found, List<int> hints)
        {
            // Hint colouring applies only to a found word with at least one hint index. All other
            // cases get plain text in a single colour.
            if (found && hints != null && hints.Count > 0)
            {
                foundWordView.Text = null;
                foundWordView.TextFormatted = GetFormattedText(foundWord, hints);
            }
            else
            {
                foundWordView.TextFormatted = null;
                foundWordView.Text = foundWord;
                // Only the plain-text path sets the view's text colour. On the formatted path, the
                // colour spans decide each letter's colour.
                foundWordView.SetTextColor(found? _foundInColor: _nonfoundColor);
            } 
            foundWordView.SetBackground(found ? _foundWordDrawable : _nonfoundWordDrawable);
        }

        /// <summary>
        /// Builds one colour span per run of letters that share a colour, using i == Length as a
        /// sentinel that closes the last run. For example, "WORD" with hints {1, 2} gives spans
        /// [0,1) found-in, [1,3) gold and [3,4) found-in. A hint at index 0 just starts with a gold
        /// run, and an empty word gets no spans.
        /// </summary>
        ICharSequence GetFormattedText(string foundWord, List<int> hints)
        {
            var str = new SpannableStringBuilder(foundWord);

            Color prevColor = _foundInColor;
            int prevIndex = 0;
            for (int i = 0; i <= foundWord.Length; i++)
            {
                Color curColor = hints.Contains(i)? _goldColor : _foundInColor;
                if (prevColor != curColor || i == foundWord.Length)
                {
                    if (i > 0)
                    {
                        var colorSpan = new ForegroundColorSpan(prevColor);
                        str.SetSpan(colorSpan, prevIndex, i, SpanTypes.ExclusiveExclusive);
                    }
                    prevColor = curColor;
                    prevIndex = i;
                }
            }    
           
            return str;
        }
    }

    /// <summary>
    /// Carries the row's FoundWordViewModel to WordViewClick handlers.
    /// </summary>
    public class FoundWordEventArgs : System.EventArgs
    {
        public FoundWordEventArgs(Gardaria.Games.WordHub.ViewModel.FoundWordViewModel word)
        {
            this.Word = word;
        }

        public Gardaria.Games.WordHub.ViewModel.FoundWordViewModel Word { get; private set; }
    }
}
