/*
 * Wraps a quiz entry for display by extending GlobalIndex with change notification. Setting
 * CorrectAnswersCount or IsPassed raises PropertyChanged for that property and for each computed
 * display property that reads it, so bound views refresh together. The computed properties switch
 * between a passed and a not-passed form of text, percentage and hex colour.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Gardaria.MobileBook.DataModels;
using Gardaria.MobileBook.Localization;
using Gardaria.MobileBook.Utils;

namespace Gardaria.MobileBook
{
	public class ArticleQuiz : GlobalIndex, INotifyPropertyChanged
	{
		int _correctAnswersCount;

		public int CorrectAnswersCount
		{
			get { return _correctAnswersCount; }
			set
			{
				_correctAnswersCount = value;
				OnPropertyChanged();
				// Only ProgressPercentage and AdditionalText read the count; the colour properties
				// depend on IsPassed alone, so they are not raised here.
				OnPropertyChanged(nameof(ProgressPercentage));
				OnPropertyChanged(nameof(AdditionalText));
			}
		}

		bool _isPassed;

		public bool IsPassed
		{
			get { return _isPassed; }
			set
			{
				_isPassed = value;
				OnPropertyChanged();
				OnPropertyChanged(nameof(ProgressPercentage));
				OnPropertyChanged(nameof(TextColor));
				OnPropertyChanged(nameof(AdditionalText));
				OnPropertyChanged(nameof(AdditionalTextColor));
				OnPropertyChanged(nameof(BackgroundColor));
			}
		}

		public string ProgressPercentage
		{
			// Before the quiz is passed, the percentage shows as an empty string.
			get { return IsPassed ? Utility.GetQuizScorePercentage(QuizQuestionsTotal, CorrectAnswersCount) : ""; }
		}

		public string AdditionalText
		{
			// In the passed format string, the correct count fills {0} and the total fills {1}.
			get { return IsPassed ? string.Format(AppResources.QuizAdditionalInfoPassed, CorrectAnswersCount, QuizQuestionsTotal) : AppResources.QuizAdditionalInfo; }
		}

		public string TextColor
		{
			get { return IsPassed ? "#007AFF" : "#5EABFF"; }
		}

		public string AdditionalTextColor
		{
			get { return IsPassed ? "#999999" : "#ADADAD"; }
		}

		public string BackgroundColor
		{
			get { return IsPassed ? "#C8E6C9" : "#F8F8F8"; }
		}

		/// <summary>
		/// This hides the base class's PropertyChanged, and OnPropertyChanged raises only this one,
		/// so listeners must subscribe through an ArticleQuiz or INotifyPropertyChanged reference.
		/// </summary>
		public new event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
