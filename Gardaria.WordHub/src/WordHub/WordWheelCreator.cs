/*
 * Lays out the letters of a scrambled word as a wheel, with one letter in the middle and the rest
 * on a circle, and tracks which letters the player taps. SetNewWord disables input and hands the
 * view a callback; when the view calls it with its size, the letters are built or reused and input
 * is re-enabled. Taps and Select(char) both go through OnLetterClicked. It keeps a stack of
 * selected letters and their joined text in step and raises SelectedLettersChanged after each
 * change.
 */
using Gardaria.Games;
using Gardaria.WordHub.Common;
using Gardaria.WordHub.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using TinyIoC;

namespace Gardaria.WordHub
{
    public class WordWheelCreator
    {
        public class SelectedLettersChangedEventArgs : EventArgs
        {
            public string Letters { get; private set; }

            public SelectedLettersChangedEventArgs(string letters)
            {
                Letters = letters;
            }
        }
        public delegate void LayoutUpdatedDelegate(int width, int height, int letterSize);
        public delegate ILetter LetterCreaterDelegate(int position, Action<ILetter, char> onLetterClicked);

        private readonly IWordWheelView _view;
        private string _selectedChars;
        private List<ILetter> _WordHubLetters;
        /// <summary>
        /// Selected letters in tap order; only the top one can be unselected.
        /// </summary>
        private Stack<ILetter> _selectedLetters = new Stack<ILetter>();
        /// <summary>
        /// Maps the letter index to the position the view creates it at; the letter's Position then
        /// picks its char and color. The first seven entries reorder seven letters, so shorter
        /// words keep their order.
        /// </summary>
        private int[] _WordHubLettersMapping = { 0, 1, 2, 4, 6, 5, 3, 7, 8, 9, 10, 11 };

        public event EventHandler<SelectedLettersChangedEventArgs> SelectedLettersChanged;

        private WordHubGameFlow _gameFlow;

        public WordWheelCreator(IWordWheelView view)
        {
            _gameFlow = TinyIoCContainer.Current.Resolve<WordHubGameFlow>();
            _view = view;
            Enabled = true;
        }

        public bool Enabled { get; set; }

        public void SetNewWord(string scrambledWord)
        {
            if (scrambledWord != null && !string.IsNullOrWhiteSpace(scrambledWord))
            {
                // Input is turned off before UnselectAll, so no Wrong sound plays. It is turned
                // off again after, since UnselectAll re-enables it; input stays off until the
                // view's callback has laid out the letters.
                Enabled = false;
                UnselectAll();
                Enabled = false;
                _view.SetNewWord(
                    delegate(int witdh, int height, int letterSize)
                    {
                        AddLetters(scrambledWord, witdh, height, letterSize);
                        Enabled = true;
                    });

            }
        }

        private void AddLetters(string randomizedWord, int width, int height, int letterSize)
        {
            // Letters are rebuilt only when the word length changes; a word of the same length
            // keeps positions and colors and only swaps chars.
            if (_WordHubLetters != null && _WordHubLetters.Count != randomizedWord.Length)
            {
                foreach (var letter in _WordHubLetters)
                {
                    _view.RemoveLetter(letter);
                }
                _WordHubLetters = null;
            }

            randomizedWord = randomizedWord.ToUpper();
            if (_WordHubLetters == null)
            {
                var centerX = width / 2;
                var centerY = height / 2;

                _WordHubLetters = new List<ILetter>();
                var lettersCount = randomizedWord.Length;
                // Letter 0 sits at the centre, so the other n - 1 share the circle: 7 letters give
                // 60 degrees. With one letter the step is infinite but unused.
                var angleStep = Math.PI * 2 / (lettersCount - 1); // angle between letters
                for (int i = 0; i < lettersCount; i++)
                {
                    // Words under seven letters use their index directly; longer ones go through
                    // the mapping.
                    var letter = _view.CreateLetter(lettersCount < 7 ? i : _WordHubLettersMapping[i],
                        delegate(ILetter l) { OnLetterClicked(l); });

                    //calculate location
                    var distanceFromCenter = (width / 2) - (((width - (letterSize * 3)) / 4) + (letterSize * 0.5));
                    // Example: width and height 400 with letterSize 80 give radius 200 - (40 + 40)
                    // = 120 and left = top = 160. Letter 1 at 60 degrees gets y = 60 and x ≈
                    // 103.9, so SetXY(57, 100).
                    var left = centerX - letterSize / 2;
                    var top = centerY - letterSize / 2;
                    if (i == 0)
                    {
                        letter.SetXY(top, left);
                    }
                    else
                    {
                        double y = Math.Cos((angleStep * i)) * distanceFromCenter;
                        double x = Math.Sin((angleStep * i)) * distanceFromCenter;

                        letter.SetXY(top - ((int)(x)), left - ((int)(y)));
                    }

                    letter.Char = randomizedWord[letter.Position];
                    letter.SetColor(GardariaResources.Colors.Letters[letter.Position]);

                    _WordHubLetters.Add(letter);
                }

                //add all of the letters to the view and display them
                foreach (var letter in _WordHubLetters)
                {
                    _view.AddLetter(letter, letterSize);
                }

                _view.Invalidate();
            }
            else
            {
                foreach (var letter in _WordHubLetters)
                {
                    letter.Char = randomizedWord[letter.Position];
                }
            }
        }

        private void OnLetterClicked(ILetter letter)
        {
            if (!Enabled)
            {
                return;
            }

            // An unselected letter is appended, and the last selected one is removed again. Any
            // other selected letter only shakes, so selection is undone strictly in reverse.
            if (!letter.Selected)
            {
                letter.Select();
                _selectedLetters.Push(letter);
                _selectedChars += letter.Char;

                _gameFlow.Sound(Sounds.ButtonPressed);
                OnLetterSelectChanged(new SelectedLettersChangedEventArgs(_selectedChars));
            }
            else if (_selectedLetters.Peek() == letter)
            {
                letter.Unselect();
                _selectedLetters.Pop();
                _selectedChars = _selectedChars.Substring(0, _selectedChars.Length - 1);
                OnLetterSelectChanged(new SelectedLettersChangedEventArgs(_selectedChars));
            }
            else
            {
                letter.Shake();
            }
        }

        public void UnselectAll()
        {
            // The Wrong sound plays only when input is enabled and something was selected.
            if (Enabled && _selectedLetters.Count > 0)
            {
                _gameFlow.Sound(Sounds.Wrong);
            }
            Enabled = true;

            _selectedChars = string.Empty;
            foreach (var letter in _selectedLetters)
            {
                letter.Unselect();
            }
            _selectedLetters.Clear();
            OnLetterSelectChanged(new SelectedLettersChangedEventArgs(_selectedChars));
        }

        public bool Select(char c)
        {
            c = char.ToUpper(c);
            // Case-insensitive, first unselected match in creation order. It returns true even if
            // OnLetterClicked then ignores the tap because input is disabled.
            foreach (var letter in _WordHubLetters)
            {
                if (!letter.Selected && char.ToUpper(letter.Char) == c)
                {
                    OnLetterClicked(letter);
                    return true;
                }
            }
            return false;
        }

        protected void OnLetterSelectChanged(SelectedLettersChangedEventArgs e)
        {
            // Copying the handler keeps a subscriber that removes itself from causing a null call
            // between check and invoke.
            var handler = SelectedLettersChanged;
            if (handler != null) handler(this, e);
        }
    }
}
