/*
 * Three quiz page modes: answering a question, reviewing a question, and a summary.
 */
namespace Gardaria.MobileBook.ViewModels
{
	public enum QuizPageMode
	{
		AnswerQuestion,
		ReviewQuestion,
		Summary,
	}
}
