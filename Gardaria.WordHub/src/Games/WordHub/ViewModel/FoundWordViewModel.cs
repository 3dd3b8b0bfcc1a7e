/*
 * Describes one word in a round's word list for both players: the word, its lazily computed score,
 * whether each side found it, the colors to draw each side with, and per-side hint lists. Setting
 * Found or OppFound switches that side between two shared color sets. Nothing here raises change
 * notifications, so views must re-read after changes.
 */
using System;
using System.Collections.Generic;
using Gardaria.Connect.Responses;
using Gardaria.WordHub.Common;
using Color = Android.Graphics.Color;

namespace Gardaria.Games.WordHub.ViewModel
{
    public class FoundWordViewModel
    {
        public class Colors
        {
            public Color FillColor { get; set; }
            public Color StrokeColor { get; set; }
            public Color ForegroundColor { get; set; }
        }

        /// <summary>
        /// Static and shared by every instance, so changing a property of this object recolors all
        /// words that use it.
        /// </summary>
        public static Colors FoundColors = new Colors
        {
            FillColor = GardariaResources.Colors.FromARGB(0xFF, 47, 64, 80),
            StrokeColor = GardariaResources.Colors.FromARGB(0xFF, 47, 64, 80),
            ForegroundColor = GardariaResources.Colors.FromARGB(0xFF, 255, 255, 255),
        };

        public static Colors NonFoundColors = new Colors
        {
            FillColor = GardariaResources.Colors.FromARGB(0xFF, 255, 255, 255),
            StrokeColor = GardariaResources.Colors.FromARGB(0xFF, 149, 165, 166),
            ForegroundColor = GardariaResources.Colors.FromARGB(0xFF, 149, 165, 166)
        };

        private Func<string, int> _scoreFunc;
        private bool _found;
        private bool _oppFound;
        /// <summary>
        /// -1 marks a score not yet computed.
        /// </summary>
        private int _score = -1;

        public FoundWordViewModel(string foundWord, Func<string,int> scoreFunc)
        {
            FoundWord = foundWord;
            _scoreFunc = scoreFunc;
            MyColors = NonFoundColors;
            OppColors = NonFoundColors;
        }

        public string FoundWord { get; private set; }

        /// <summary>
        /// The score is computed once through the supplied function and cached. With no function it
        /// stays -1, and a negative result is recomputed on every read.
        /// </summary>
        public int Score
        {
            get
            {
                if (_score < 0 && _scoreFunc != null)
                    _score = _scoreFunc(FoundWord);
                return _score;
            }
        }

        public bool Found 
        {
            get => _found;
            set
            {
                _found = value;
                // Reassigns the color set to match the flag; MyColors can still be set directly
                // afterwards and then no longer follows Found.
                MyColors = _found ? FoundColors : NonFoundColors;
            }
        }
        
        public bool OppFound 
        {
            get => _oppFound;
            set
            {
                _oppFound = value;
                OppColors = _oppFound ? FoundColors : NonFoundColors;
            }
        }

        public bool OppPlayed { get; set; }

        public Colors MyColors { get; set; }

        public Colors OppColors { get; set; }

        public List<int> OppHints { get; set; }

        public List<int> MyHints { get; set; }
    }
}
