/*
 * On creation, fills the whole screen with a single Circle view at full width and height, without
 * any layout resource.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Gardaria.WordHub.Android.Views;

namespace Gardaria.WordHub.Android.Activities
{
   public class TestActivity : Activity
   {
      protected override void OnCreate(Bundle bundle)
      {
         base.OnCreate(bundle);

         var param = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
         var view = new Circle(this);
         AddContentView(view, param);
      }
   }
}
