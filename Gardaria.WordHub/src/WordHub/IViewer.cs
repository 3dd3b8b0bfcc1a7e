/*
 * Host services that views and the game flow call: showing views, playing and stopping sounds,
 * toasts and button dialogs, word lookup, the loading indicator, ad layout and closing every open
 * dialog.
 */
using System;

namespace Gardaria.WordHub
{
    public interface IViewer
    {
        void View(IView view, bool isBack);
        void OnSound(Sounds sound);
        void StopSounds();
        void ShowMessage(string message);
        void ShowMessage(string title, string message, string yesButton, string noButton, string cancelButton, Action<bool?> onDialogResult);
        void ShowMessage(string title, string message, string cancelButton, string firstButton, string secondButton, string thirdButton, Action<int?> onDialogResult);
        void WordLookup(string word);
        bool IsLoading { get; set; }
        bool CanOpenApp { get; }
        void UpdateLayout(IView view, bool ispro);
        void DismissAll();
    }
}
