/*
 * Backs the rate-the-app modal. Each of the three commands stores a RateStatus in Settings, saves
 * the application settings, waits briefly and pops the modal. OrientationUpdated decides whether
 * the header is shown.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Gardaria.Core;
using static Gardaria.Core.Infrastructure;
using Gardaria.MobileBook.Utils;
using Xamarin.Forms;

namespace Gardaria.MobileBook.ViewModels {

	public class RatePageViewModel : BasePageViewModel {
		public ICommand CloseWindowCommand {
			get;
			protected set;
		}
		public ICommand RateFiveStarsCommand {
			get;
			protected set;
		}

        public ICommand RateCouldBeBetterCommand { get; protected set; }

		public RatePageViewModel () {
            // Postpones rating: it marks RateLater and counts one more reminder in
            // Utility.RateRemindCounter.
            CloseWindowCommand = new Command (async () => {
                SetRateStatus(RateStatus.RateLater);
                Utility.RateRemindCounter++;

                await Task.Delay(200);
                await NavigationUtils.PopModalAsync();
            });

			// Both rating choices mark the status as Rated. The store-rating or feedback action
			// runs only after the modal has been popped.
			RateFiveStarsCommand = new Command(async () => {
                SetRateStatus(RateStatus.Rated);
                await Task.Delay(100);

                await NavigationUtils.PopModalAsync();
                Utility.RateUsNow();
            });

            RateCouldBeBetterCommand = new Command(async () => {
                SetRateStatus(RateStatus.Rated);
                await Task.Delay(100);

                await NavigationUtils.PopModalAsync();
                Utility.SendFeedback();
            });
		}

        private void SetRateStatus(RateStatus rateStatus) {
            Settings.RateStatus = rateStatus;
            Environment.Current.SaveApplicationSettings();
        }

        private bool _showHeader;
        public bool ShowHeader { get { return _showHeader; } }

        /// <summary>
        /// The header shows in portrait, on tablets, or when the height exceeds 450. For example, a
        /// phone at 800 by 400 hides it and at 900 by 500 shows it. ShowHeader has no setter, so
        /// the change is raised here.
        /// </summary>
        public void OrientationUpdated(double width, double height) {
            bool isPortrait = width < height;
            _showHeader = isPortrait || Device.Idiom == TargetIdiom.Tablet || height > 450;
            OnPropertyChanged("ShowHeader");
        }
    }
}
