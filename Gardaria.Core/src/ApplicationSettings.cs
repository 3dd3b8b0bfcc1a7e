/*
 * Holds the user's app preferences as a data contract that AppEnvironment stores and reloads. The
 * constructor sets defaults for new instances. DataContractSerializer does not run constructors,
 * so deserialized objects keep only the stored members.
 */
namespace Gardaria.Core
{
    using System.Runtime.Serialization;

    [DataContract]
    public class ApplicationSettings
    {
        [DataMember]
        public string Language { get; set; }

        [DataMember]
        public bool AdStatus { get; set; }

        [DataMember]
        internal bool IsPro { get; set; }

        [DataMember]
        public bool IsSoundOn { get; set; }

        /// <summary>
        /// Nullable, so data stored without this member reads as null, and AnimationOn then reports
        /// true.
        /// </summary>
        [DataMember]
        private bool? _animationOn;

        [DataMember]
        public bool PushRegistered { get; set; }

        /// <summary>
        /// FontSize and RateStatus are left at their type defaults. ShowAdMobBottomAd starts as the
        /// text "false".
        /// </summary>
        public ApplicationSettings()
        {
            Language = "en";
            IsPro = false;
            AdStatus = true;
            IsSoundOn = true;
            AnimationOn = true;
            PushRegistered = false;
            CurrentLevel = 1;
            ShowAdMobBottomAd = "false";
        }

        [DataMember]
        public int CurrentLevel { get; set; }

        [DataMember]
        public int FontSize { get; set; }

        [DataMember]
        public bool IsRemoveAdsBought { get; set; }

        [DataMember]
        public bool StayOffline { get; set; }

        [DataMember]
        public RateStatus RateStatus { get; set; }

        /// <summary>
        /// The server's "true"/"false" flag for the AdMob banner under a dictionary page.
        /// </summary>
        [DataMember]
        public string ShowAdMobBottomAd { get; set; }

        /// <summary>
        /// Reports true whenever nothing was stored, and false only when false was saved
        /// explicitly.
        /// </summary>
        public bool AnimationOn
        {
            get { return _animationOn ?? true; }
            set { _animationOn = value; }
        }
    }
}
