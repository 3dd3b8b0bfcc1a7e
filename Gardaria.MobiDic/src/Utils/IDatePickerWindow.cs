using System;

namespace Gardaria.MobiDic.Utils
{
    /// <summary>
    /// Defines a platform-specific service of date selection
    /// </summary>
    public interface IDatePickerWindow
    {
        /// <summary>
        /// Shows a window for adjusting a date.
        /// </summary>
        /// <param name="currentPageDate">Current date will be pre-selected with a platform-specific widget</param>
        /// <param name="callback">Callback action is used to take a selected date and process it in any way</param>
        void ShowDatePickerWindow(DateTime currentPageDate, Action<DateTime> callback);
    }
}
