/*
 * Contract for a view holding letters: it creates letters bound to a click callback, adds and
 * removes them, redraws, and takes a layout callback for each new word.
 */
using System;
using Android.Graphics;

namespace Gardaria.WordHub.Interfaces
{
    public interface IWordWheelView
    {
        void RemoveLetter(ILetter letter);
        void AddLetter(ILetter letter, int size);
        ILetter CreateLetter(int position, Action<ILetter> onLetterClicked);
        void Invalidate();
        void SetNewWord(WordWheelCreator.LayoutUpdatedDelegate addLetters);
    }
}
