/*
 * Models a multiple-choice quiz for data-bound views and converts it to and from one flat string
 * for storage. QuizData holds the questions, each QuizQuestion holds its QuizAnswer list, and the
 * observable types raise change events for derived display members such as BackgroundColor and
 * ImageName. Setting QuizData.IsCompleted pushes answered mode down to every answer, which
 * switches answer colors from showing selection to showing correctness. The string form joins
 * answer parts with "$$$$" and questions with "@@@@"; each FromSettings method returns null for
 * blank input and logs parse errors rather than throwing them.
 */
using System;
using System.Linq;
using Gardaria.Commons.Log;
using Gardaria.MobileBook.Common;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.DataModels
{
    public class QuizAnswer : ObservableModel
    {
        private string _answer;
        private bool _isSelected;
        private bool _isAnsweredMode;
        private bool _isUserAnswer;

        /// <summary>
        /// Setting Answer announces only FormattedAnswer, the derived member, not Answer itself.
        /// </summary>
        public string Answer 
        { 
            get { return _answer; } 
            set
            {
                _answer = value;
                OnPropertyChanged("FormattedAnswer");
            }
        }

        public FormattedString FormattedAnswer
        {
            get { return Utility.GetFormattedString(Answer); }
        }

        /// <summary>
        /// IsCorrect raises no change event, so BackgroundColor is not refreshed when only this
        /// value changes.
        /// </summary>
        public bool IsCorrect { get; set; }

        public bool IsSelected 
        {
            get { return _isSelected; } 
            set
            {
                _isSelected = value;
                OnPropertyChanged("ImageName");
                OnPropertyChanged("BackgroundColor");
            } 
        }

        /// <summary>
        /// On Windows Phone the image sits under an Assets/ folder, so option.png becomes
        /// Assets/option.png.
        /// </summary>
        public string ImageName
        {
            get
            {
                string img = IsSelected ? "option_selected.png" : "option.png";
                if (Device.OS == TargetPlatform.WinPhone)
                    img = "Assets/" + img; 
                return img;
            }
        }

        public bool IsAnsweredMode 
        { 
            get { return _isAnsweredMode; } 
            set
            {
                _isAnsweredMode = value;
                OnPropertyChanged("IsAnsweredMode");
                OnPropertyChanged("BackgroundColor");
            } 
        }

        /// <summary>
        /// Outside answered mode the color shows only selection. In answered mode the user's pick
        /// shows right or wrong, and any other correct answer gets the same color as a right pick,
        /// so the correct choice stays visible while the rest stay neutral.
        /// </summary>
        public string BackgroundColor
        {
            get
            {
                if (!IsAnsweredMode)
                    return IsSelected ? "#CCCCCC" : "#EBEBEB";
                if (IsUserAnswer)
                    return IsCorrect ? "#81C784" : "#EF9A9A";
                return IsCorrect ? "#81C784" : "#EBEBEB";
            }
        }

        public bool IsUserAnswer
        {
            get { return _isUserAnswer; }
            set
            {
                _isUserAnswer = value;
                OnPropertyChanged("IsUserAnswer");
                OnPropertyChanged("BackgroundColor");
            }
        }

        /// <summary>
        /// Writes Answer and a 1 or 0 flag, e.g. "Paris$$$$1"; QuizQuestion joins these after its
        /// question text.
        /// </summary>
        public string ToSettingsString()
        {
            return Answer + "$$$$" + (IsCorrect ? "1" : "0");
        }

        /// <summary>
        /// Returns null when either part is blank; IsCorrect is true only for the exact text "1",
        /// so any other flag reads as wrong.
        /// </summary>
        public static QuizAnswer FromSettinsStrings(string answerStr, string isCorrectStr)
        {
            if (string.IsNullOrWhiteSpace(answerStr) || string.IsNullOrWhiteSpace(isCorrectStr))
                return null;
            try
            {
                QuizAnswer answer = new QuizAnswer() { Answer = answerStr, IsCorrect = isCorrectStr == "1" };

                return answer;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error deserializing QuizAnswer");
            }
            return null;
        }
    }

    public class QuizQuestion : ObservableModel
    {
        private string _question;
        private bool _isAnsweredCorrectly;

        public string Question 
        { 
            get { return _question; } 
            set
            {
                _question = value;
                OnPropertyChanged("FormattedQuestion");
            }
        }

        public FormattedString FormattedQuestion 
        {
            get { return Utility.GetFormattedString(Question); }
        }

        public bool IsAnsweredCorrectly 
        { 
            get { return _isAnsweredCorrectly; } 
            set
            {
                _isAnsweredCorrectly = value;
                OnPropertyChanged("IsAnsweredCorrectly");
                OnPropertyChanged("BackgroundColor");
            } 
        }

        /// <summary>
        /// Unlike QuizAnswer, this color has no neutral state: an unanswered question shows the
        /// same color as a wrong one.
        /// </summary>
        public string BackgroundColor
        {
            get { return IsAnsweredCorrectly ? "#81C784" : "#EF9A9A"; }
        }

        public ObservableList<QuizAnswer> Answers { get; set; }

        /// <summary>
        /// Answers must not be null here. Example: question "Q" with answers A (correct) and B
        /// gives "Q$$$$A$$$$1$$$$B$$$$0$$$$".
        /// </summary>
        public string ToSettingsString()
        {
            string result = Question + "$$$$";
            foreach (QuizAnswer answer in Answers)
            {
                result += answer.ToSettingsString() + "$$$$";
            } 
            return result;
        }

        public static QuizQuestion FromSettingsString(string setting)
        {
            if (string.IsNullOrWhiteSpace(setting))
                return null;
            try
            {
                QuizQuestion question = new QuizQuestion() { Answers = new ObservableList<QuizAnswer>() };
                // RemoveEmptyEntries drops the trailing separator, so "Q$$$$A$$$$1$$$$B$$$$0$$$$"
                // splits to Q, A, 1, B, 0 and the loop reads the pairs at 1-2 and 3-4. An odd part
                // count makes c + 1 run past the end; the catch then logs it and the whole
                // question becomes null.
                string[] qsplitted = setting.Split(new[] {"$$$$"}, StringSplitOptions.RemoveEmptyEntries);
                question.Question = qsplitted[0];
                for (int c = 1; c < qsplitted.Length; c += 2)
                {
                    QuizAnswer answer = QuizAnswer.FromSettinsStrings(qsplitted[c], qsplitted[c + 1]);
                    // A null answer from a blank field is left out.
                    if (answer != null)
                        question.Answers.Add(answer);
                }
                return question;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error deserializing QuizQuestion");
            }
            return null;
        }
    }

    public class QuizData
    {
        private bool _isCompleted;

        public string PageHeadWord { get; set; }

        public int CorrectAnswers { get; set; }

        /// <summary>
        /// Setting IsCompleted also sets IsAnsweredMode on every answer through SetIsCompleted,
        /// even when the value is unchanged.
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set
            {
                _isCompleted = value;
                SetIsCompleted(_isCompleted);
            }
        }

        public ObservableList<QuizQuestion> Questions { get; set; }

        /// <summary>
        /// A null Questions list or a null Answers list is skipped rather than failing.
        /// </summary>
        public void SetIsCompleted(bool isCompleted)
        {
            if (Questions == null)
                return;
            foreach (QuizQuestion question in Questions)
            {
                if (question.Answers != null)
                {
                    foreach (QuizAnswer answer in question.Answers)
                    {
                        answer.IsAnsweredMode = isCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Assumes Questions and every Answers list are non-null. Each answer's selection and pick
        /// are cleared, then IsCompleted = false takes all answers out of answered mode.
        /// </summary>
        public void Reset()
        {
            CorrectAnswers = 0;
            foreach (QuizQuestion question in Questions)
            {
                question.IsAnsweredCorrectly = false;
                
                foreach (QuizAnswer answer in question.Answers)
                {
                    answer.IsSelected = false;
                    answer.IsUserAnswer = false;
                    answer.IsAnsweredMode = false;
                }
            }
            IsCompleted = false;
        }

        /// <summary>
        /// AnswersNumbers holds one zero-based answer index per question, comma-separated; a null
        /// result, blank text or a count unlike Questions.Count leaves the quiz untouched. Example:
        /// "1,0" on two questions marks answer 1 of the first and answer 0 of the second as picked,
        /// and counts each question whose picked answer IsCorrect.
        /// </summary>
        public void ApplyResult(QuizResult quizResult)
        {
            if (quizResult == null || string.IsNullOrWhiteSpace(quizResult.AnswersNumbers))
                return;
            string[] positions = quizResult.AnswersNumbers.Split(',');
            if (positions.Length != Questions.Count)
                return;
            CorrectAnswers = 0;
            for (int c = 0; c < positions.Length; c++)
            {
                // A non-numeric part or an index outside the answer list throws out of this
                // method, leaving earlier questions already updated and IsCompleted unchanged.
                int position = int.Parse(positions[c]);
                QuizQuestion question = Questions[c];
                for (int i = 0; i < question.Answers.Count; i++)
                {
                    QuizAnswer answer = question.Answers[i];
                    answer.IsUserAnswer = position == i;
                    answer.IsSelected = position == i;
                }
                question.IsAnsweredCorrectly = question.Answers[position].IsCorrect;
                if(question.IsAnsweredCorrectly)
                    CorrectAnswers++;
            }
            // Set last, so answered mode and its colors apply only once every pick is in place.
            IsCompleted = true;
        }

        /// <summary>
        /// Stores only question text, answer text and correctness; PageHeadWord, CorrectAnswers,
        /// picks and completion are not written, so reading it back yields an unanswered quiz.
        /// </summary>
        public string ToSettingsString()
        {
            string result = "";
            foreach (QuizQuestion question in Questions)
            {
                result += question.ToSettingsString() + "@@@@";
            }
            return result;
        }

        public static QuizData FromSettingsString(string setting)
        {
            if (string.IsNullOrWhiteSpace(setting))
                return null;
            try
            {
                QuizData data = new QuizData() {Questions = new ObservableList<QuizQuestion>()};
                // Each question string ends with "@@@@", and RemoveEmptyEntries drops the empty
                // part after the last one.
                string[] questions = setting.Split(new[] {"@@@@"}, StringSplitOptions.RemoveEmptyEntries);
                foreach (string qustr in questions)
                {
                    QuizQuestion question = QuizQuestion.FromSettingsString(qustr);
                    // A question that fails to parse is left out.
                    if (question != null)
                        data.Questions.Add(question);
                }
                return data;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error deserializing QuizData");
            }
            return null;
        }
    }
}
