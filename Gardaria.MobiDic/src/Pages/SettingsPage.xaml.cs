/*
 * Code-behind for the settings page. It takes its view model from the binding context, hands it
 * this page, and hides the remove-ads row once that purchase is recorded.
 */
using Gardaria.MobiDic.Utils;
using Gardaria.MobiDic.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobiDic.Pages
{
    public partial class SettingsPage : ContentPage
    {
        private SettingsPageViewModel ViewModel { get; set; }

        public SettingsPage()
        {
            InitializeComponent();
            ViewModel = (SettingsPageViewModel)BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
            AdjustIfRemoveAdsBought();
        }

        /// <summary>
        /// Once remove-ads is bought its row goes away.
        /// </summary>
        public void AdjustIfRemoveAdsBought()
        {
            // The Contains check makes repeat calls harmless: the row is removed at most once,
            // even if this runs again after the purchase.
            if (Utility.IsRemoveAdsBought() && GeneralSection.Contains(RemoveAdsCell))
                GeneralSection.Remove(RemoveAdsCell);
        }
    }
}
