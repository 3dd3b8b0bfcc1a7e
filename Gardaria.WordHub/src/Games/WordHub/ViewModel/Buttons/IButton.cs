/*
 * Describes one entry in a button list: its identity, order and display data, an optional badge
 * and number, an action button, click callbacks, and settable icon and visibility flags.
 */
using Android.Graphics.Drawables;

namespace Gardaria.Games.WordHub.ViewModel.Buttons
{
   public interface IButton
   {
      int Id { get; }
      int Order { get; }
      string Uid { get; }
      string Title { get; }
      string Description { get; }
      string AvatarUrl { get; }
      Drawable Image { get; }
      string BadgeIcon { get; }
      bool IsExpandable { get; }
      int? Number { get; }
      ActionButtonViewModel ActionButton { get; }
      void OnClick();
      void OnActionClick();
       
      string Icon { get; }
      bool ShowIcon { get; set; }
      bool IsVisible { get; set; }
   }
}
