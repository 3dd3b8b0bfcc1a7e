/*
 * Code-behind for the modal quiz page. It takes its view model from the binding context, gives it
 * this page and the quiz passed in, and forwards every tap and click to it. Taps on answers and
 * questions find their item through the tapped view's BindingContext.
 */
using System;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.ViewModels;
using Xamarin.Forms;

namespace Gardaria.MobileBook.Pages
{
    /// <summary>
    /// The article's quiz, shown modally: answer the questions in order, then the summary, from
    /// which any question can be reviewed.
    /// </summary>
    public partial class QuizPage : ContentPage
    {
        private QuizPageViewModel ViewModel { get; set; }

        public QuizPage(QuizData quiz)
        {
            InitializeComponent();
            ViewModel = (QuizPageViewModel)BindingContext;
            ViewModel.Page = this;
            ViewModel.CurrentPage = this;
            // The quiz can only be supplied at construction; the view model's OnPageAppearing runs
            // later, when the page is shown.
            ViewModel.Quiz = quiz;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.OnPageAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            ViewModel.OnCloseBackClicked();
            // Returning true stops the platform's default back navigation, so closing is left
            // entirely to OnCloseBackClicked.
            return true;
        }

        public void ScrollToTop(bool animated)
        {
            // The scroll task is not awaited, so this returns before the scroll ends.
            QuizScrollView.ScrollToAsync(0, 0, animated);
        }

        private void Answer_OnTapped(object sender, EventArgs e)
        {
            // A tapped view whose context is not a QuizAnswer passes null to OnSelectAnswer,
            // whereas Question_OnTapped skips a null question.
            ViewModel.OnSelectAnswer(((BindableObject)sender).BindingContext as QuizAnswer);
        }

        private void Question_OnTapped(object sender, EventArgs e)
        {
            var question = ((BindableObject)sender).BindingContext as QuizQuestion;
            if (question != null)
            {
                ViewModel.OnQuestionClicked(question);
            }
        }

        private void Next_OnClicked(object sender, EventArgs e)
        {
            ViewModel.OnNextClicked(sender, e);
        }

        private void Back_OnClicked(object sender, EventArgs e)
        {
            ViewModel.OnBackClicked(sender, e);
        }

        private void CloseBack_OnClicked(object sender, EventArgs e)
        {
            ViewModel.OnCloseBackClicked();
        }

        private void ClearResult_OnClicked(object sender, EventArgs e)
        {
            ViewModel.OnClearClicked();
        }
    }
}
