using System;

namespace Gardaria.MobiDic.Utils
{
    /// <summary>
    /// Defines platform-specific font size selection service
    /// </summary>
    public interface IFontChangeWindow
    {
        /// <summary>
        /// Shows a window for adjusting font size
        /// </summary>
        /// <param name="closeCallback">Callback for window close event</param>
        /// <param name="testCallback">Test button callback to process adjustment results</param>
        void ShowFontChangeWindow(Action<int> closeCallback, Action<int> testCallback);
    }
}
