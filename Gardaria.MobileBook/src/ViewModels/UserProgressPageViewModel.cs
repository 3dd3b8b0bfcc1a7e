/*
 * Shows the user's quiz progress: the article quizzes read from the database, each marked passed
 * with its correct answer count when QuizResults holds a result under its word, plus the number of
 * results and their average score. If the database is not ready, the view model shows busy and
 * loads the list when DbInitialized fires. The totals need only QuizResults, so they are computed
 * at once. Clearing all results recomputes both, and leaving the page drops the list.
 */
using System;
using System.Windows.Input;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.DB;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Pages;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.ViewModels
{
    public class UserProgressPageViewModel : BasePageViewModel
    {
        public UserProgressPage Page { get; set; }
        private Gardaria.MobileBook.DB.DbContext database;

        private ObservableList<ArticleQuiz> _articleQuizzes;
        public ObservableList<ArticleQuiz> ArticleQuizzes
        {
            get
            {
                return this._articleQuizzes;
            }
            protected set
            {
                this._articleQuizzes = value;
                OnPropertyChanged("ArticleQuizzes");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            protected set
            {
                if (_isBusy == value)
                {
                    return;
                }
                this._isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// The book's quizzes (the configured count until their list is read), used as the divisor
        /// for the progress bar and in the summary text.
        /// </summary>
        public int TotalQuizzesCount
        {
            get
            {
                return ArticleQuizzes?.Count ?? AutoBuild.AppConfig.TotalQuizzesCount;
            }
        }

        private int _takenQuizzesCount;
        public int TakenQuizzesCount
        {
            get
            {
                return _takenQuizzesCount;
            }
            // Also raises the text and progress bar properties derived from this count.
            set
            {
                _takenQuizzesCount = value;
                OnPropertyChanged("TakenQuizzesCount");
                OnPropertyChanged("TestsTakenStr");
                OnPropertyChanged("TotalPercentageProgressBarValue");
            }
        }

        private int _totalPercentage;
        public int TotalPercentage
        {
            get
            {
                return _totalPercentage;
            }
            set
            {
                _totalPercentage = value;
                OnPropertyChanged("TotalPercentage");
                OnPropertyChanged("TotalPercentageStr");
            }
        }

        public string TotalPercentageStr
        {
            get
            {
                return string.Format("{0}%", TotalPercentage);
            }
        }

        public double TotalPercentageProgressBarValue
        {
            get
            {
                // Taken count over total as a fraction: 3 results against 12 quizzes gives 0.25.
                return TakenQuizzesCount / (double)TotalQuizzesCount;
            }
        }

        public string TestsTakenStr
        {
            get
            {
                return string.Format(AppResources.YouTookNQuizzesOutOfM, TakenQuizzesCount, TotalQuizzesCount);
            }
        }

        public string IsClearAllAvailable
        {
            get
            {
                return ApplicationInstance.QuizResults.Count > 0 ? "true" : "false";
            }
        }

        public ICommand ClearAllCommand
        {
            get;
            protected set;
        }

        public UserProgressPageViewModel() : base()
        {
            // Enabled only while results exist; once ConfirmAndClearQuizResults calls back, the
            // totals and the list are rebuilt.
            this.ClearAllCommand = new Command(() =>
            {
                 Gardaria.MobileBook.Utils.Utility.ConfirmAndClearQuizResults(Page, () =>
                 {
                     InitTotalProgress();
                     InitQuizzesList();
                     OnPropertyChanged("IsClearAllAvailable");
                 });
            }, () => ApplicationInstance.QuizResults.Count > 0);

            // Already false by default, so this hits the early return and raises no notification.
            IsBusy = false;
            
            if (ApplicationInstance.IsDbInitialized)
            {
                database = App.Database;
                InitQuizzesList();
            }
            else
            {
                // Until the database is ready the list stays null and TotalQuizzesCount falls back
                // to the configured count; the handler loads the list and clears the busy state.
                IsBusy = true;
                database = null;
                ApplicationInstance.DbInitialized += (o, e) =>
                {
                    database = App.Database;
                    InitQuizzesList();
                    IsBusy = false;
                };
            }
            
            // Runs on both paths because it reads only QuizResults, not the database.
            InitTotalProgress();
            OnPropertyChanged("IsClearAllAvailable");
        }

        private void InitTotalProgress()
        {
            // Every stored result counts as taken; nothing here checks it against the quiz list.
            this.TakenQuizzesCount = ApplicationInstance.QuizResults.Count;
            int total = 0;
            var results = ApplicationInstance.QuizResults;
            if (results.Count == 0)
            {
                this.TotalPercentage = 0;
                // Returning early keeps an empty result set from dividing by zero.
                return;
            }
            foreach (var result in results.Values)
            {
                total += result.ScorePercentage;
            }
            // Average score using Math.Round's default round-half-to-even: scores 80 and 65 give
            // 145 / 2 = 72.5, shown as 72.
            TotalPercentage = (int)Math.Round((double)total / (double)results.Count);
        }

        private async void InitQuizzesList()
        {
            // Because this is async void, the constructor and the clear callback do not wait for
            // it, and the list arrives later.
            var quizzes = await database.GetArticleQuizzesListAsync();
            // Filled through the backing field, so no notification is raised until every item's
            // passed state is set below.
            this._articleQuizzes = new ObservableList<ArticleQuiz>();
            this._articleQuizzes.Reset(quizzes);

            var results = ApplicationInstance.QuizResults;
            foreach (var item in this._articleQuizzes)
            {
                // Results are keyed by the quiz's Word; a quiz without a result is marked not
                // passed with zero correct answers.
                if (results.ContainsKey(item.Word))
                {
                    var result = results[item.Word];
                    item.IsPassed = true;
                    item.CorrectAnswersCount = result.CorrectAnswersCount;
                }
                else
                {
                    item.IsPassed = false;
                    item.CorrectAnswersCount = 0;
                }
            }

            this.OnPropertyChanged("ArticleQuizzes");
            // TotalQuizzesCount now comes from the list's count instead of the configured value,
            // so the text and progress bar that use it are raised again.
            this.OnPropertyChanged("TestsTakenStr");
            this.OnPropertyChanged("TotalPercentageProgressBarValue");
        }

        public void OnArticleQuizSelected(ArticleQuiz selectedItem)
        {
            // Opens the chosen quiz's article as a regular search with NeedsCheck off, carrying
            // its neighbouring article ids, through SetCurrentPageAndReturn.
            var pageInfo = new PageInfo()
            {
                Word = selectedItem.Word,
                SearchMode = SearchMode.Regular,
                NeedsCheck = false,
                Title = selectedItem.Word,
                WordUrl = selectedItem.Url,
                ArticleId = selectedItem.ArticleId,
                PrevArticleId = selectedItem.PrevArticleId,
                NextArticleId = selectedItem.NextArticleId,
                ArticleNumber = selectedItem.ArticleNumber
            };
            SetCurrentPageAndReturn(pageInfo);
        }

        public void OnDisappearing()
        {
            // clear resources if page dissapeared
            if (this.ArticleQuizzes != null)
            {
                this.ArticleQuizzes.Clear();
                // Raised while the field still holds the emptied list; once the field is set to
                // null, TotalQuizzesCount falls back to the configured count.
                this.OnPropertyChanged("ArticleQuizzes");
                this._articleQuizzes = null;
            }
        }
    }
}
