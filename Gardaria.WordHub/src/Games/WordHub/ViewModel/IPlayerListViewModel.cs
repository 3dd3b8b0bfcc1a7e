using System.Collections.Generic;
using Gardaria.Games.WordHub.ViewModel.Buttons;

namespace Gardaria.Games.WordHub.ViewModel
{
   /// <summary>
   /// Data for a player list screen: optional header and footer, with up to two action buttons in
   /// each.
   /// </summary>
   public interface IPlayerListViewModel : INotifyLoadingCompleted, INotifyLoadingStarted
   {
      bool ShowHeader { get; }
      bool ShowFooter { get; }
      string Text { get; }
      IList<IButton> List { get; }

      ActionButtonViewModel HeaderLeftButton { get; }
      ActionButtonViewModel HeaderRightButton { get; }
      ActionButtonViewModel FooterLeftButton { get; }
      ActionButtonViewModel FooterRightButton { get; }
      ActionButtonViewModel AdditionalButton { get; }
   }

   /// <summary>
   /// A single round in a game.
   /// </summary>
   public enum RoundState
   {
      /// <summary>
      /// No result and no move recorded yet.
      /// </summary>
      Nothing = 0,

      /// <summary>
      /// Opponent won the round
      /// </summary>
      OppWin = 1,

      /// <summary>
      /// Player won the round
      /// </summary>
      Win = 2,

      /// <summary>
      /// Tie
      /// </summary>
      Draw = 4,

      /// <summary>
      /// The player has played their move for this round (not the opponent).
      /// </summary>
      Played = 8,

      /// <summary>
      /// The opponent has played their move for this round (not the player).
      /// </summary>
      OppPlayed = 16,

      MyTurn = OppPlayed,
      WaitingOpp = Played,
      Tie = Played | OppPlayed | Draw,
      IWon = Played | OppPlayed | Win,
      HeWon = Played | OppPlayed | OppWin,
   }
}
