/*
 * Code-behind that takes its view model from the binding context after InitializeComponent and
 * gives it references to this page. It forwards ArticleQuiz list selections and the disappearing
 * event to that view model.
 */
using Gardaria.MobileBook.Utils;
using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Gardaria.MobileBook
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserProgressPage : ContentPage
	{
		UserProgressPageViewModel ViewModel { get; set; }

		public UserProgressPage()
		{
			InitializeComponent();
			// The cast throws if the binding context is not a UserProgressPageViewModel.
			ViewModel = (UserProgressPageViewModel) BindingContext;
			ViewModel.Page = this;
			ViewModel.CurrentPage = this;
			Utility.RemoveNavigationToolbarForiOS(this);
		}

		void ArticleQuizzes_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Null arguments and selections that are not ArticleQuiz items are ignored.
			if (e?.SelectedItem is ArticleQuiz)
			{
				ViewModel.OnArticleQuizSelected((ArticleQuiz) e.SelectedItem);
			}
		}

		protected override void OnDisappearing()
		{
			ViewModel.OnDisappearing();
			base.OnDisappearing();
		}
	}
}
