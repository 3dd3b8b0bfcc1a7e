/*
 * The rate page; the back button runs the view model's close command instead.
 */
using Xamarin.Forms;

namespace Gardaria.MobiDic.Pages
{
    public partial class RatePage : ContentPage
    {
        public RatePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BindingContext must be a RatePageViewModel, or the cast throws.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            ((ViewModels.RatePageViewModel)BindingContext).CloseWindowCommand.Execute(null);
            // Returning true stops the system from closing the page itself.
            return true;
        }
    }
}
