/*
 * Keeps per-article quiz results in a dictionary keyed by headword and persists them as one string
 * in Storage under the collection's name. Each result is written as "headword###correct|answers",
 * and results are joined with "$$$". ReadFromFile splits on both separators to rebuild results.
 * SaveQuizResult and ClearQuizResult change the dictionary and then rewrite the whole string.
 * QuestionsCount is not written; it is recovered as the number of comma-separated answers.
 */
using System;
using System.Collections.Generic;
using Gardaria.Commons.Log;
using Gardaria.Core;
using Gardaria.MobileBook.DataModels;

namespace Gardaria.MobileBook
{
	public class QuizResult
	{
		public string HeadWord { get; set; }

		/// <summary>
		/// Comma separated list of answers numbers in the form of '1,3,1,0' etc
		/// </summary>
		public string AnswersNumbers { get; set; }

		public int CorrectAnswersCount { get; set; }

		public int QuestionsCount { get; set; }

		public int ScorePercentage
		{
			get { return Utils.Utility.GetQuizScorePercentageInt(QuestionsCount, CorrectAnswersCount); }
		}

		public string ToSettingsString()
		{
			// For example, HeadWord "rose" with 2 correct answers and answers "1,0,2" gives
			// "rose###2|1,0,2".
			return HeadWord + "###" + CorrectAnswersCount + "|" + AnswersNumbers;
		}

		public static QuizResult FromSettingsString(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			// RemoveEmptyEntries combined with the length check rejects a missing headword, a
			// missing tail or an extra "###".
			string[] items = value.Split(new[] { "###" }, StringSplitOptions.RemoveEmptyEntries);
			if (items.Length != 2)
			{
				return null;
			}

			string[] items2 = items[1].Split('|');
			// QuestionsCount is derived from the answer list, so "1,0,2" gives 3; an input with no
			// '|' throws here.
			string[] items3 = items2[1].Split(',');

			return new QuizResult
			{
				HeadWord = items[0],
				CorrectAnswersCount = Int32.Parse(items2[0]),
				QuestionsCount = items3.Length,
				AnswersNumbers = items2[1]
			};
		}
	}

	public class QuizResultsCollection : Dictionary<string, QuizResult>
	{
		readonly string _name;

		public QuizResultsCollection(string name)
		{
			_name = name;
		}

		public void SaveQuizResult(QuizData quizData)
		{
			QuizResult item;

			// One entry is kept per headword, and a repeat quiz overwrites it in place.
			if (ContainsKey(quizData.PageHeadWord))
			{
				item = this[quizData.PageHeadWord];
			}
			else
			{
				item = new QuizResult
				{
					HeadWord = quizData.PageHeadWord
				};
				Add(quizData.PageHeadWord, item);
			}

			string numbersString = string.Empty;
			int correctAnswersCount = 0;

			foreach (QuizQuestion question in quizData.Questions)
			{
				// Only the index of the first answer marked as the user's is recorded for each
				// question. A question with no marked answer adds nothing, so after a reload
				// QuestionsCount can be lower than Questions.Count.
				for (int i = 0; i < question.Answers.Count; i++)
				{
					QuizAnswer answer = question.Answers[i];
					if (answer.IsUserAnswer)
					{
						numbersString += i + ",";
						if (answer.IsCorrect)
						{
							correctAnswersCount++;
						}
						break;
					}
				}
			}

			item.CorrectAnswersCount = correctAnswersCount;
			item.QuestionsCount = quizData.Questions.Count;
			// The trailing comma left by the loop is trimmed, so "1,0,2," becomes "1,0,2".
			item.AnswersNumbers = numbersString.Trim(' ', ',');

			SaveToFile();
		}

		public void ClearQuizResult(string pageHeadWord)
		{
			if (!ContainsKey(pageHeadWord))
			{
				return;
			}

			this.Remove(pageHeadWord);
			SaveToFile();
		}

		public void ReadFromFile()
		{
			try
			{
				string data = Core.Infrastructure.Storage.Get(_name, string.Empty);

				if (string.IsNullOrWhiteSpace(data))
				{
					return;
				}

				string[] items = data.Split(new[] { "$$$" }, StringSplitOptions.RemoveEmptyEntries);
				if (items.Length < 1)
				{
					return;
				}

				foreach (string item in items)
				{
					QuizResult result = QuizResult.FromSettingsString(item);
					// Add throws on a duplicate headword or a null result. The catch below logs
					// the error and skips the remaining items, leaving the earlier ones loaded.
					this.Add(result.HeadWord, result);
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error reading quiz results from file");
			}
		}

		public void SaveToFile()
		{
			try
			{
				string data = string.Empty;
				foreach (var item in this)
				{
					// Every item ends in "$$$"; on read, RemoveEmptyEntries drops the empty piece
					// after the last separator.
					data += item.Value.ToSettingsString() + "$$$";
				}

				Core.Infrastructure.Storage.Put(_name, data);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "Error saving quiz results to file");
			}
		}
	}
}
