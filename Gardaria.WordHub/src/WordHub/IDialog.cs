/*
 * A dialog that exposes its view model covariantly and can be shown and dismissed.
 */
using Gardaria.Core;
using Gardaria.Games.ViewModel;

namespace Gardaria.WordHub
{
   public interface IDialog<out TViewModel> where TViewModel : BaseDialogViewModel
    {
        TViewModel ViewModel { get; }
        void Show();
        void Dismiss();
    }
}
