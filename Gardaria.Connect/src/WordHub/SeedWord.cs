/*
 * Holds a seed word, a scrambled copy of its letters and the list of accepted answers; Parse and
 * Create take the seed from the first answer. Scrambling draws from one shared Random seeded with
 * the tick count.
 */
using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Gardaria.WordHub
{
    [DataContract]
    [DebuggerDisplay("Word={Word}, ScrambledWord={ScrambledWord}, HasAnswers={HasAnswers}")]
    public class SeedWord
    {
        private static readonly Random Random = new Random(Environment.TickCount);

        public SeedWord(string seedWord, string scrambled = null) : this()
        {
            Word = seedWord;
            ScrambledWord = scrambled ?? ScrambleWord(Word);
        }

        SeedWord()
        {
        }

        public void AddAnswers(string wordsString)
        {
            Answers = wordsString.Split(',');
        }

        [DataMember]
        [JsonProperty("SEEDWORD")]
        public string Word { get; set; }

        [DataMember]
        public string ScrambledWord { get; set; }

        [DataMember]
        public string[] Answers { get; set; }

        public bool HasAnswers
        {
            // Needs at least two entries, since the first is the seed itself: "stone,notes"
            // counts, while "stone" alone doesn't.
            get { return Answers != null && Answers.Length > 1; }
        }

        public static SeedWord Parse(string wordsString, string scrambledWord = null)
        {
            var seed = new SeedWord();
            seed.AddAnswers(wordsString);
            seed.Word = seed.Answers[0];
            seed.ScrambledWord = scrambledWord ?? ScrambleWord(seed.Word);
            return seed;
        }

        public static SeedWord Create(string[] wordsString, string scrambledWord = null)
        {
            // An empty array throws when the first entry is read.
            var seed = new SeedWord {Answers = wordsString};
            seed.Word = seed.Answers[0];
            seed.ScrambledWord = scrambledWord ?? ScrambleWord(seed.Word);
            return seed;
        }

        /// <summary>
        /// Moves a randomly chosen letter to the result until none remain, giving a permutation
        /// that may equal the word, so "cat" could become "tac". Null or empty input gives an empty
        /// string.
        /// </summary>
        static string ScrambleWord(string word)
        {
            var s = "";
            while (!String.IsNullOrEmpty(word))
            {
                int i = Random.Next(0, word.Length);
                s += word[i];
                word = word.Remove(i, 1);
            }
            return s;
        }
    }
}
