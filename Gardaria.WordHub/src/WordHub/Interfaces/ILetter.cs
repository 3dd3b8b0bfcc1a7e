/*
 * Contract for one letter: selection state, position index, placement by top and left, a settable
 * character, colour and shake feedback.
 */
using Android.Graphics;

namespace Gardaria.WordHub.Interfaces
{
    public interface ILetter
    {
        bool Selected { get; }
        int Position { get; }

        void Select();
        void Unselect();

        /// <summary>
        /// The order is top before left, unlike the usual x and y.
        /// </summary>
        void SetXY(int top, int left);
        int Top { get; }
        int Left { get; }

        char Char { get; set; }

        void SetColor(Color color);
        void Shake();
    }
}
