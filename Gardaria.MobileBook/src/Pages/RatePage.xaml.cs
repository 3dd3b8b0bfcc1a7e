/*
 * Code-behind for the rate prompt. It passes every new size to the view model so the layout can
 * follow the orientation, and routes the hardware back button to the close command.
 */
using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    /// <summary>
    /// The rate prompt: five stars, feedback, or later (also the back button).
    /// </summary>
    public partial class RatePage : ContentPage
    {
        private RatePageViewModel ViewModel { get; set; }

        public RatePage()
        {
            InitializeComponent();
            ViewModel = (RatePageViewModel)BindingContext;
            ViewModel.CurrentPage = this;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on every size allocation, after the base layout, with the new width and height.
            ViewModel.OrientationUpdated(width, height);
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.CloseWindowCommand.Execute(null);
            // Returning true keeps the platform from navigating back on its own; the close command
            // does the closing instead.
            return true;
        }
    }
}
