/*
 * Builds the three commands of the rate prompt. Each command first stores a RateStatus through
 * SetRateStatus and then pops the modal page. The two rating choices go on to call
 * Utility.RateUsNow or Utility.SendFeedback after the page is gone.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Gardaria.Core;
using Gardaria.MobiDic.Utils;
using Xamarin.Forms;

namespace Gardaria.MobiDic.ViewModels
{
    /// <summary>
    /// The rate prompt: each choice stores the rate status and closes the modal page; "not now"
    /// also moves the next reminder further off.
    /// </summary>
    public class RatePageViewModel : BasePageViewModel
    {
        public RatePageViewModel()
        {
            CloseWindowCommand = new Command(async () =>
            {
                SetRateStatus(RateStatus.RemindLater);
                // The counter is raised only when the prompt is dismissed; both rating choices
                // leave it unchanged.
                Utility.RateRemindCounter++;
                await NavigationUtils.PopModalAsync();
            });
            RateFiveStarsCommand = new Command(async () =>
            {
                SetRateStatus(RateStatus.Rated);
                // The modal is popped before RateUsNow runs, so that call happens once the prompt
                // has closed.
                await NavigationUtils.PopModalAsync();
                Utility.RateUsNow();
            });
            RateCouldBeBetterCommand = new Command(async () =>
            {
                SetRateStatus(RateStatus.Rated);
                await NavigationUtils.PopModalAsync();
                Utility.SendFeedback();
            });
        }

        public ICommand CloseWindowCommand { get; protected set; }

        public ICommand RateFiveStarsCommand { get; protected set; }

        public ICommand RateCouldBeBetterCommand { get; protected set; }

        private void SetRateStatus(RateStatus rateStatus)
        {
            // Every command calls this before popping, so the choice is written and saved while
            // the page is still open.
            Settings.RateStatus = rateStatus;
            Gardaria.Core.Environment.Current.SaveApplicationSettings();
        }
    }
}
