using Xamarin.Forms;

namespace Gardaria.MobiDic.Controls
{
    public partial class FindInPagePanel
    {
        /// <summary>
        /// Once in its page, the panel shows the page view model's find-in-page word and count.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            SetBinding(TextProperty, new Binding("FindOnPageSearchWord"));
            SetBinding(MatchesCountProperty, new Binding("FindOnPageMatchesCount"));
        }
    }
}
