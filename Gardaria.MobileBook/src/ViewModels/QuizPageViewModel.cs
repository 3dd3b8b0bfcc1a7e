/*
 * Drives a quiz page through three modes: answering questions in order, a summary of the score,
 * and reviewing single questions picked from the summary. OnPageAppearing calls ShowCurrentView,
 * which picks answering or summary mode from Quiz.IsCompleted. The Next, Back, question, close and
 * clear handlers then move CurrentQuestionNumber and PageMode and call ShowCurrentQuestion. Most
 * bound properties are computed from IsInitialized, PageMode, CurrentQuestion and the question
 * counters, so each of those setters raises change notifications for the properties derived from
 * it. Finishing the last question in answering mode marks the quiz completed and saves it through
 * ApplicationInstance.QuizResults.
 */
using System;
using System.Threading.Tasks;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.ViewModels
{
    /// <summary>
    /// Page and Quiz must be set before OnPageAppearing, because ShowCurrentView reads
    /// Quiz.Questions and ShowCurrentQuestion scrolls Page.
    /// </summary>
    public class QuizPageViewModel : BasePageViewModel
    {
        private bool _isInitialized;
        public QuizPage Page { get; set; }
        public QuizData Quiz { get; set; }

        /// <summary>
        /// Stays false until the first ShowCurrentView, so every visibility, score and clear
        /// property that checks it reports hidden or empty before then; the setter re-raises all of
        /// them. The raised name "IsSummaryPageVibile" has to match the property name exactly as
        /// spelled.
        /// </summary>
        public bool IsInitialized {
            get { return _isInitialized; }
            set {
                _isInitialized = value;
                OnPropertyChanged ("IsInitialized");
                OnPropertyChanged ("IsSummaryPageVibile");
                OnPropertyChanged ("IsQuestionPageVisible");
                OnPropertyChanged ("IsBackButtonEnabled");
                OnPropertyChanged ("ScoreQuestionsNumber");
                OnPropertyChanged ("ScorePercentage");
                OnPropertyChanged ("CloseBackButtonCaption");
                OnPropertyChanged ("IsAnsweringMode");
                OnPropertyChanged ("IsClearResultAvailable");
                OnPropertyChanged ("ClearResultTextColor");
            }
        }

        public void OnPageAppearing () {
            ShowCurrentView ();
        }

        /// <summary>
        /// TotalQuestionsCount is set first because ShowCurrentQuestion indexes Quiz.Questions by
        /// CurrentQuestionNumber. An uncompleted quiz restarts at question 1 with CorrectAnswers
        /// reset to 0, so a partly answered run is scored from scratch; a completed quiz opens on
        /// the summary. IsInitialized is set last so the visibility properties turn true only once
        /// the mode is chosen.
        /// </summary>
        void ShowCurrentView () {
            TotalQuestionsCount = Quiz.Questions.Count;

            if (!Quiz.IsCompleted) {
                PageMode = QuizPageMode.AnswerQuestion;
                CurrentQuestionNumber = 1;
                Quiz.CorrectAnswers = 0;

                ShowCurrentQuestion ();
            } else {
                PageMode = QuizPageMode.Summary;
            }

            OnPropertyChanged ("Questions");
            IsInitialized = true;
        }

        /// <summary>
        /// CurrentQuestionNumber is 1-based, so question 3 reads Quiz.Questions[2]. In answering
        /// mode the previous choice is cleared and IsAnswered is false, so Next stays disabled
        /// until an answer is picked. In review mode IsAnswered is true, which enables Next and
        /// makes OnSelectAnswer ignore taps.
        /// </summary>
        void ShowCurrentQuestion () {
            CurrentQuestion = Quiz.Questions [CurrentQuestionNumber - 1];
            if (PageMode == QuizPageMode.AnswerQuestion) {
                SelectedAnswer = null;
                IsAnswered = false;
            } else {
                IsAnswered = true;
            }
            Page.ScrollToTop(true);
        }

        #region Question Properties
        private QuizQuestion _currentQuestion;

        /// <summary>
        /// The question text and answer list are read through this property, so the setter
        /// re-raises them. While it is null, as on the summary page, they return an empty string or
        /// null.
        /// </summary>
        public QuizQuestion CurrentQuestion {
            get { return _currentQuestion; }
            set {
                _currentQuestion = value;
                OnPropertyChanged ("CurrentQuestion");
                OnPropertyChanged ("QuestionTitle");
                OnPropertyChanged ("QuestionTitleFormatted");
                OnPropertyChanged ("Answers");
            }
        }

        public string QuestionTitle {
            get {
                if (CurrentQuestion == null)
                    return "";
                return CurrentQuestion.Question;
            }
        }

        public FormattedString QuestionTitleFormatted {
            get {
                if (CurrentQuestion ==  null)
                    return null;

                return CurrentQuestion.FormattedQuestion;
            }
        }

        public ObservableList<QuizAnswer> Answers {
            get {
                if (CurrentQuestion == null)
                    return null;
                return CurrentQuestion.Answers;
            }
        }

        public ObservableList<QuizQuestion> Questions {
            get {
                if (Quiz == null)
                    return null;
                return Quiz.Questions;
            }
        }

        #endregion

        #region Mode Properties
        private QuizPageMode _pageMode;

        public QuizPageMode PageMode {
            get { return _pageMode; }
            set {
                _pageMode = value;
                OnPropertyChanged ("PageMode");
                OnPropertyChanged ("IsSummaryPageVibile");
                OnPropertyChanged ("IsQuestionPageVisible");
                OnPropertyChanged ("IsBackButtonEnabled");
                OnPropertyChanged ("ScoreQuestionsNumber");
                OnPropertyChanged ("ScorePercentage");
                OnPropertyChanged ("CloseBackButtonCaption");
                OnPropertyChanged ("IsAnsweringMode");
                OnPropertyChanged ("IsClearResultAvailable");
                OnPropertyChanged ("ClearResultTextColor");
            }
        }

        /// <summary>
        /// Clearing is offered in summary and review modes, never while answering.
        /// </summary>
        public bool IsClearResultAvailable {
            get {
                return IsInitialized && PageMode != QuizPageMode.AnswerQuestion;
            }
        }

        /// <summary>
        /// On iOS and Android this returns one fixed color when clearing is available and another
        /// when it is not (gray on iOS). On any other platform the getter throws
        /// NotImplementedException.
        /// </summary>
        public Color ClearResultTextColor {
            get {
                if (Device.OS == TargetPlatform.iOS) {
                    if (!IsClearResultAvailable)
                        return Color.Gray;

                    return Color.FromHex ("#007AFF");
                }

                if (Device.OS == TargetPlatform.Android) {
                    if (!IsClearResultAvailable)
                        return Color.FromHex("#AFAFAF");

                    return Color.FromHex ("#404040");
                }

                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// In review mode the button returns to the summary, so it carries the summary caption;
        /// otherwise it closes the page (see OnCloseBackClicked).
        /// </summary>
        public string CloseBackButtonCaption {
            get {
                if (PageMode == QuizPageMode.ReviewQuestion)
                    return AppResources.SummaryButtonCaption;

                return AppResources.CloseButtonCaption;
            }
        }

        public bool IsSummaryPageVibile {
            get {
                return IsInitialized && (PageMode == QuizPageMode.Summary);
            }
        }

        public bool IsQuestionPageVisible {
            get {
                return IsInitialized && PageMode != QuizPageMode.Summary;
            }
        }

        /// <summary>
        /// Stays empty until the quiz is completed and shown outside answering mode. For example, 7
        /// correct answers out of 10 questions are passed as 7 and 10 to the QuizYourScoreIs
        /// format.
        /// </summary>
        public string ScoreQuestionsNumber {
            get {
                if (!IsInitialized || !Quiz.IsCompleted || PageMode == QuizPageMode.AnswerQuestion)
                    return "";

                return String.Format (AppResources.QuizYourScoreIs, Quiz.CorrectAnswers, TotalQuestionsCount);
            }
        }

        public string ScorePercentage {
            get {
                if (!IsInitialized || !Quiz.IsCompleted || PageMode == QuizPageMode.AnswerQuestion)
                    return "";

                return Utility.GetQuizScorePercentage (TotalQuestionsCount, Quiz.CorrectAnswers);
            }
        }
        #endregion

        #region Question Number Status
        private int _currentQuestionNumber;

        /// <summary>
        /// This is the 1-based position in Quiz.Questions. The setter refreshes the "N of M" text
        /// and the back-button state, which both depend on it.
        /// </summary>
        public int CurrentQuestionNumber {
            get { return _currentQuestionNumber; }
            set {
                _currentQuestionNumber = value;
                OnPropertyChanged ("CurrentQuestionNumber");
                OnPropertyChanged ("CurrentQuestionStringInfo");
                OnPropertyChanged ("IsBackButtonVisible");
                OnPropertyChanged ("IsBackButtonEnabled");
            }
        }

        private int _totalQuestionsCount;

        public int TotalQuestionsCount {
            get { return _totalQuestionsCount; }
            set {
                _totalQuestionsCount = value;
                OnPropertyChanged ("TotalQuestionsCount");
                OnPropertyChanged ("CurrentQuestionStringInfo");
                OnPropertyChanged ("ScoreQuestionsNumber");
                OnPropertyChanged ("ScorePercentage");
            }
        }

        public string CurrentQuestionStringInfo {
            get { return String.Format (AppResources.QuestionNofM, CurrentQuestionNumber, TotalQuestionsCount); }
        }

        #endregion

        #region Answers Properties

        private bool _isAnswered;

		/// <summary>
		/// True in review mode, where the user's answer is already fixed. Together with
		/// SelectedAnswer it decides IsNextButtonEnabled.
		/// </summary>
		public bool IsAnswered {
			get { return _isAnswered; }
			set {
                _isAnswered = value;
                OnPropertyChanged ("IsAnswered");
                OnPropertyChanged ("IsNextButtonEnabled");
			}
		}

        private QuizAnswer _selectedAnswer;

        public QuizAnswer SelectedAnswer {
            get { return _selectedAnswer; }
            set { 
                _selectedAnswer = value;
                OnPropertyChanged ("SelectedAnswer");
                OnPropertyChanged ("IsNextButtonEnabled");
            }
		}

        #endregion

        #region Button Properties

        public bool IsAnsweringMode {
            get {
                return PageMode == QuizPageMode.AnswerQuestion;
            }
        }

        public bool IsNextButtonEnabled {
            get {
                return SelectedAnswer != null || IsAnswered;
            }
        }

        /// <summary>
        /// Back is allowed only when not answering and not on the first question; OnBackClicked
        /// also ignores question 1.
        /// </summary>
        public bool IsBackButtonEnabled {
            get {
                return IsInitialized && PageMode != QuizPageMode.AnswerQuestion && CurrentQuestionNumber > 1;
            }
		}

        #endregion


        /// <summary>
        /// Ignored for null, or once IsAnswered is true. The loop unmarks any other selected answer
        /// and marks the tapped one as selected and as the user's answer, so at most one answer
        /// stays selected. For example, tapping B after A clears both flags on A and sets both on
        /// B. Answers is then re-raised so bound views redraw.
        /// </summary>
        public void OnSelectAnswer (QuizAnswer answer) {
            if (answer == null || IsAnswered)
                return;

            foreach (QuizAnswer other in Answers) {
                if (other.IsSelected && other != answer) {
                    other.IsSelected = false;
                    other.IsUserAnswer = false;
                } else if (other == answer) {
                    answer.IsSelected = true;
                    answer.IsUserAnswer = true;
                }
            }

            SelectedAnswer = answer;
            OnPropertyChanged ("Answers"); // redraw color
        }

		/// <summary>
		/// In answering mode SelectedAnswer must be non-null, which IsNextButtonEnabled ensures.
		/// Its IsCorrect is stored on the question, and a correct answer raises CorrectAnswers and
		/// refreshes the score texts. Before the last question this advances. On the last one,
		/// answering mode completes and saves the quiz, and then every mode switches to the summary
		/// and clears CurrentQuestion. In review mode Next only steps through questions and saves
		/// nothing.
		/// </summary>
		public void OnNextClicked (object sender, EventArgs e) {
            if (PageMode == QuizPageMode.AnswerQuestion) {
                CurrentQuestion.IsAnsweredCorrectly = SelectedAnswer.IsCorrect;

                if (CurrentQuestion.IsAnsweredCorrectly) {
                    Quiz.CorrectAnswers++;
                    OnPropertyChanged ("ScoreQuestionsNumber");
                    OnPropertyChanged ("ScorePercentage");
                }
            }

            if (CurrentQuestionNumber < TotalQuestionsCount) {
                CurrentQuestionNumber++;
                ShowCurrentQuestion ();
            } else {
                if (PageMode == QuizPageMode.AnswerQuestion) {
                    Quiz.IsCompleted = true;
                    ApplicationInstance.QuizResults.SaveQuizResult (Quiz);
                }

                PageMode = QuizPageMode.Summary;
                CurrentQuestion = null;
            }
		}

		public void OnBackClicked (object sender, EventArgs e) {
            if (CurrentQuestionNumber == 1)
                return;

            CurrentQuestionNumber--;
            ShowCurrentQuestion ();
		}

        /// <summary>
        /// The question is expected to be in Questions. Its 0-based index becomes the 1-based
        /// number, so index 4 shows question 5 in review mode.
        /// </summary>
        public void OnQuestionClicked (QuizQuestion question) {
            var index = Questions.IndexOf (question);
            PageMode = QuizPageMode.ReviewQuestion;

            CurrentQuestionNumber = index + 1;
            ShowCurrentQuestion ();
        }

        /// <summary>
        /// From a reviewed question this goes back to the summary. From answering or summary mode
        /// it waits 100 ms and then pops the modal page.
        /// </summary>
        public async void OnCloseBackClicked () {
            if (PageMode == QuizPageMode.ReviewQuestion) {
                PageMode = QuizPageMode.Summary;
                CurrentQuestion = null;
            } else {
                await Task.Delay (100);
                await NavigationUtils.PopModalAsync ();
            }
        }

        /// <summary>
        /// Asks for confirmation first. On yes, it deletes the stored result keyed by
        /// Quiz.PageHeadWord, resets the quiz and re-runs ShowCurrentView, which picks the mode
        /// from Quiz.IsCompleted as Reset leaves it.
        /// </summary>
        public async void OnClearClicked () {
            if (!IsClearResultAvailable)
                return;

            var yes = await Page.DisplayAlert (string.Empty, AppResources.QuizClearResultPrompt, AppResources.Yes, AppResources.No);
            if (yes) {
                ApplicationInstance.QuizResults.ClearQuizResult (Quiz.PageHeadWord);
                Quiz.Reset ();

                ShowCurrentView ();
            }
        }
    }

}
