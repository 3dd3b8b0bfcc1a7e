/*
 * A single-line, centred, serif TextView that shows a word in upper case and styles itself by
 * InputFieldType: found word, missed word, or an input field in a ready or not-ready state. A tap
 * on the view is raised again as WordClick. The text size is derived from the height of the chosen
 * background.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gardaria.Games.WordHub.Droid;

namespace Gardaria.WordHub.Android.Views
{
    public class InputFieldView : TextView
    {
        public event EventHandler<EventArgs> WordClick;
        private string _letters;
        private InputFieldType _inputFieldType;

        protected virtual void OnWordClicked(EventArgs e)
        {
            var handler = WordClick;
            if (handler != null)
            {
                handler(this, e);
            }

        }

        /// <summary>
        /// The JNI and XML-attribute constructors all default to the InputRed style.
        /// </summary>
        protected InputFieldView(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Init(InputFieldType.InputRed);
        }

        public InputFieldView(Context context, InputFieldType inputFieldType) : base(context)
        {
            Init(inputFieldType);
        }

        public InputFieldView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(InputFieldType.InputRed);
        }

        public InputFieldView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(InputFieldType.InputRed);
        }

        /// <summary>
        /// Holds the word as it was passed in; the displayed text is its upper-case form.
        /// </summary>
        public string Letters { get { return _letters; } }

        private void Init(InputFieldType inputFieldType)
        {
            Click += FoundWordView_Click;
            SetInputFieldType(inputFieldType);
            SetMaxLines(1);
            Gravity = GravityFlags.Center;
            SetTypeface(Typeface.Serif, TypefaceStyle.Normal);
        }

        private void FoundWordView_Click(object sender, EventArgs e)
        {
            OnWordClicked(e);
        }

        public void SetWord(string word)
        {
            // An unchanged word is skipped. Otherwise the text is set in upper case and the
            // drawable state is refreshed.
            if (word == _letters) return;
            _letters = word;
            this.Text = _letters.ToUpper();            
            this.RefreshDrawableState();
        }

        public void Clear()
        {
            // Clears both the stored letters and the shown text to an empty string.
            this.Text = _letters = string.Empty;
        }

        public InputFieldType InputFieldType {
            get { return _inputFieldType;}
            set
            {
                // The setter restyles only when the type changes. The constructors call
                // SetInputFieldType directly, so the initial type is always applied.
                if (_inputFieldType != value)
                {
                    SetInputFieldType(value);
                }
            }
        }

        void SetInputFieldType(InputFieldType inputFieldType)
        {
            _inputFieldType = inputFieldType;
            // The text height is a fraction of the background's intrinsic height: 0.6 for found
            // and missed words, 0.5 for both input states. For example, a 100 px background gives
            // 60 px or 50 px text.
            var height = 0.5f;
            switch (inputFieldType)
            {
                case InputFieldType.FoundWord:
                    this.SetBackgroundResource(Resource.Drawable.bg_btn_foudn_word);
                    SetTextColor(this.Context.Resources.GetColor(Resource.Color.FoundWordFoundinColor));
                    height = 0.6f;
                    break;
                case InputFieldType.NonfoundWord:
                    this.SetBackgroundResource(Resource.Drawable.bg_btn_missed_word);
                    SetTextColor(this.Context.Resources.GetColor(Resource.Color.FoundWordNotFoundColor));
                    height = 0.6f;
                    break;
                case InputFieldType.InputGreen:
                    this.SetBackgroundResource(Resource.Drawable.btn_input_ready);
                    SetTextColor(this.Context.Resources.GetColor(Resource.Color.InputFieldTextColor));
                    break;
                case InputFieldType.InputRed:
                    this.SetBackgroundResource(Resource.Drawable.btn_input_not_ready);
                    SetTextColor(this.Context.Resources.GetColor(Resource.Color.InputFieldTextColor));
                    break;
            }

            // This needs a background to be set. A type not listed in the switch keeps the
            // previous background and uses the 0.5 fraction.
            SetTextSize(ComplexUnitType.Px, (int) (this.Background.IntrinsicHeight * height));
        }        
    }
}
