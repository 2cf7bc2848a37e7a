/*
 * Chooses one hint text for a question with lettered choices and stores it in Label when the
 * object is built. Usually the hint names the correct choice's letter. When there are more than
 * three choices, it sometimes instead names one or two wrong choices, or gives no hint at all.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controls;
using App;

namespace Chat
{
    /// <summary>
    /// Show a tip for the user
    /// </summary>
    internal class OptionLabel
    {
        private List<int> wrongAnswers;

        public string Label = StringTable.GetString3();
        public int AnswerNumber;
        public int SelectedIndex;
        public OptionLabel(List<int> ansList, int ansValue)
        {
            this.AnswerNumber = ansValue;
            this.wrongAnswers = new List<int> { };

            // ansValue is treated as a 1-based position, so the entry at index ansValue - 1 is
            // left out of wrongAnswers.
            for (int i = 0; i < ansList.Count; i++)
            {
                if (i != ansValue - 1)
                {
                    wrongAnswers.Add(ansList[i]);
                }
            }

            // The elimination path reads wrongAnswers[2], so it needs at least three wrong
            // answers; more than three choices supply them.
            if (EnumerableExtensions.SharedRandom.NextDouble() < 0.3 && ansList.Count > 3)
            {
                this.SetEliminationHint();
                return;
            }
            this.SetAnswerHint();
        }

        private void SetAnswerHint()
        {
            this.Label = string.Format(StringTable.GetAnswerHintFormat(), char.ConvertFromUtf32(this.AnswerNumber + 64));
        }

        private void SetEliminationHint()
        {
            var rand = EnumerableExtensions.SharedRandom;

            if (rand.NextDouble() < 0.1)
            {
                this.Label = StringTable.GetNoHint();
            }
            else
            {
                this.wrongAnswers = this.wrongAnswers.Shuffle(0).ToList();
                // After the shuffle, entries 1 and 2 are the ones named. About 70 percent of the
                // time two wrong choices are named, otherwise one.
                if (rand.NextDouble() > 0.3f)
                {
                    var subject1 = char.ConvertFromUtf32(wrongAnswers[1] + 64);
                    var subject2 = char.ConvertFromUtf32(wrongAnswers[2] + 64);
                    this.Label = string.Format(StringTable.GetTwoWrongHintFormat(), subject1, subject2);
                }
                else
                {
                    var subject1 = char.ConvertFromUtf32(wrongAnswers[1] + 64);
                    this.Label = string.Format(StringTable.GetOneWrongHintFormat(), subject1);
                }
            }
        }
    }
}
