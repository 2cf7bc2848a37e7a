/*
 * Generates arithmetic multiple-choice questions for a selected operation and difficulty. A static
 * table of operand ranges is built once, and each instance maps every concrete operation to an Ask
 * method. GenerateQuestion draws two operands from the table, adjusts them, and calls the matching
 * Ask method. That method computes the correct value, sets QuestionText and calls BuildChoices,
 * which creates nearby distractors and fills Choices and CorrectIndex. Callers set the mode and
 * difficulty first and read the results from the public fields.
 */
using App.Controls;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using SkiaSharp;
using App;
using Dialogs;
using Admissions;

namespace Chat
{
    class QuestionGenerator
    {

        public  const string EasyLabel = "Easy";
        public  const string MediumLabel = "Medium";
        public  const string HardLabel = "Hard";
        public  const string AllLabel = "All";
        public  const string PlusSymbol = "+";
        public  const string MinusSymbol = "-";
        public  const string TimesSymbol = "×";
        public  const string DivideSymbol = "÷";
        public  const string SquareRootSymbol = "√";

        public enum Mode { Plus, Minus, Times, Divide, SquareRoot, ALL }
        public enum Difficulty { Easy, Medium, Hard }

        public string QuestionText;
        public string[] Choices;
        public int CorrectIndex;
        public Mode CurrentMode;
        public Difficulty CurrentDifficulty;
        /// <summary>
        /// For each difficulty and operation this holds four bounds, {min1, max1, min2, max2}, for
        /// the two operands. The max values are exclusive in Random.Next, so Easy {1, 10, 1, 10}
        /// yields operands from 1 to 9.
        /// </summary>
        private static Dictionary<Difficulty, Dictionary<Mode, int[]>> rangeTable;
        private int questionCount;
        private delegate void OperationHandler(int n1, int n2, bool possitiveAnswer = true);
        /// <summary>
        /// Mode.ALL has no entry here; GenerateQuestion resolves it to a concrete operation before
        /// the lookup.
        /// </summary>
        private Dictionary<Mode, OperationHandler> handlers = new Dictionary<Mode, OperationHandler>();
        public static Mode[] modeList = new Mode[] { Mode.Plus, Mode.Minus, Mode.Times, Mode.Divide, Mode.SquareRoot, Mode.ALL };
        private Random random;
        /// <summary>
        /// This is static, so the range table is built by the first instance and shared by all
        /// later ones.
        /// </summary>
        public static bool SettingsLoaded = false;

        public QuestionGenerator()
        {
            random = new Random();
            if (!SettingsLoaded)
            {
                LoadSettings();
            }

            handlers[Mode.Plus] = AskPlus;
            handlers[Mode.Minus] = AskMinus;
            handlers[Mode.Times] = AskTimes;
            handlers[Mode.Divide] = AskDivide;
            handlers[Mode.SquareRoot] = AskSquareRoot;
        }

        public static void LoadSettings()
        {
            // Each call rebuilds the whole table and then sets SettingsLoaded, so later
            // constructors skip this step.
            rangeTable = new Dictionary<Difficulty, Dictionary<Mode, int[]>>();

            Dictionary<Mode, int[]> easy = new Dictionary<Mode, int[]>();
            easy[Mode.Plus] = new[] { 1, 10, 1, 10 };
            easy[Mode.Minus] = new[] { 1, 10, 1, 10 };
            easy[Mode.Times] = new[] { 1, 10, 1, 10 };
            easy[Mode.Divide] = new[] { 1, 10, 1, 10 };
            easy[Mode.SquareRoot] = new[] { 1, 10, 1, 10 };

            Dictionary<Mode, int[]> medium = new Dictionary<Mode, int[]>();
            medium[Mode.Plus] = new[] { 10, 100, 1, 10 };
            medium[Mode.Minus] = new[] { 10, 100, 1, 10 };
            medium[Mode.Times] = new[] { 10, 100, 1, 10 };
            medium[Mode.Divide] = new[] { 10, 100, 1, 10 };
            medium[Mode.SquareRoot] = new[] { 10, 20, 10, 20 };

            Dictionary<Mode, int[]> hard = new Dictionary<Mode, int[]>();
            hard[Mode.Plus] = new[] { -99, 100, 10, 100 };
            hard[Mode.Minus] = new[] { -99, 100, 10, 100 };
            hard[Mode.Times] = new[] { -99, 100, -9, 10 };
            hard[Mode.Divide] = new[] { -99, 100, -9, 10 };
            hard[Mode.SquareRoot] = new[] { 20, 50, 20, 50 };

            rangeTable[Difficulty.Easy] = easy;
            rangeTable[Difficulty.Medium] = medium;
            rangeTable[Difficulty.Hard] = hard;

            SettingsLoaded = true;

        }

        public void SelectMode(int index)
        {
            // Indices follow modeList order, so 5 selects ALL, and an index outside 0 to 5 throws.
            this.CurrentMode = modeList[index];
        }

        public int GetModeIndex()
        {
            return modeList.IndexOf(this.CurrentMode);
        }

        public void SetDifficulty(string setMode)
        {
            // The Easy, Medium and Hard label constants match the enum names, so they can be
            // passed here.
            this.CurrentDifficulty = ControlExtensions.ParseEnum<Difficulty>(setMode, true);
        }

        public void GenerateQuestion()
        {
            if(this.CurrentMode == Mode.ALL)
            {
                // For ALL, an index taken from the shuffled Range(modeList.Length - 2, 0) sequence
                // picks the operation. That operation's ranges and handler are used for this one
                // question, while CurrentMode stays ALL.
                var indexMode = EnumerableExtensions.Range(modeList.Length - 2, 0).Shuffle(0).ElementAt(0);
                var modeType = modeList[indexMode];
                var gradeType = rangeTable[this.CurrentDifficulty][modeType];
                int grade1 = random.Next(gradeType[0], gradeType[1]);
                int grade2 = random.Next(gradeType[2], gradeType[3]);

                // Divide and SquareRoot operands are raised to at least 1, so the divisor is never
                // zero; any negative draw in Hard Divide becomes 1.
                if (modeType.Equals(Mode.Divide) || modeType.Equals(Mode.SquareRoot))
                {
                    grade1 = Math.Max(1, grade1);
                    grade2 = Math.Max(1, grade2);
                }
                var possitiveAnswer = (grade1 >= 0 && grade2 >= 0 && (!this.CurrentMode.Equals(Mode.Minus) || !this.CurrentDifficulty.Equals(Difficulty.Easy)));

                handlers[modeType](grade1, grade2, possitiveAnswer);
            }
            else
            {
                int[] gradeType = rangeTable[this.CurrentDifficulty][this.CurrentMode];
                int grade1 = random.Next(gradeType[0], gradeType[1]);
                int grade2 = random.Next(gradeType[2], gradeType[3]);

                if (this.CurrentMode.Equals(Mode.Divide) || this.CurrentMode.Equals(Mode.SquareRoot))
                {
                    grade1 = Math.Max(1, grade1);
                    grade2 = Math.Max(1, grade2);
                }
                // This is true only when both operands are non-negative and the selection is not
                // Easy Minus. When true, BuildChoices drops negative subtraction distractors and
                // rounds division distractors to whole numbers.
                var possitiveAnswer = (grade1 >= 0 && grade2 >= 0 && (!this.CurrentMode.Equals(Mode.Minus) || !this.CurrentDifficulty.Equals(Difficulty.Easy)));

                handlers[this.CurrentMode](grade1, grade2, possitiveAnswer);
            }
            this.questionCount += 1;
        }

        private void AskSquareRoot(int n, int ruleMode, bool possitiveAnswer = true)
        {
            
            // The question shows n squared under the root sign, so the answer is the whole number
            // n; for example, n = 7 shows √49 with answer 7.
            int result = n * n;

            int answer = n;
            // Ten offsets per family are used here instead of five, and the division families keep
            // their default of true.
            BuildChoices(answer, 1, 10, 10, possitiveAnswer);
            QuestionText = string.Format("\u221a{0}", result);
        }

        private void AskDivide(int n1, int n2, bool possitiveAnswer = true)
        {
            int dividend = n1;
            // The dividend is built as a product, so the division is always exact; for example, n1
            // = 7 and n2 = 3 show 21 ÷ 3 with answer 7.
            int result = n1 * n2;
            BuildChoices(dividend, 1, 10, 5, possitiveAnswer, true, true, true, false, false);
            QuestionText = string.Format("{0} \u00F7 {1}", result, n2);
        }

        private void AskTimes(int n1, int n2, bool possitiveAnswer = true)
        {
            int result = n1 * n2;
            // Outside Easy the offsets are multiplied by 10, so distractors move in steps of ten,
            // for example 56 + 30.
            BuildChoices(result, 1, 10, 5, possitiveAnswer, true, true, true, false, false, this.CurrentDifficulty != Difficulty.Easy);
            QuestionText = string.Format("{0} \u00D7 {1}", n1, n2);
        }

        private void AskMinus(int n1, int n2, bool possitiveAnswer = true)
        {
            // Two positive operands are swapped when the second is larger, so 3 and 8 become 8 - 3
            // = 5. If either operand is negative no swap happens, and the result may be negative.
            if (n1 > 0 && n2 > 0 && n2 > n1)
            {
                int tempNumber = n1;
                n1 = n2;
                n2 = tempNumber;
            }
            int result = n1 - n2;
            BuildChoices(result, 1, 10, 5, possitiveAnswer, true, true, true, false, false);
            QuestionText = string.Format("{0} - {1}", n1, n2);
        }

        private void AskPlus(int n1, int n2, bool possitiveAnswer = true)
        {
            int result = n1 + n2;
            BuildChoices(result, 1, 10, 5, possitiveAnswer, true, true, true, false, false);
            QuestionText = string.Format("{0} + {1}", n1, n2);
        }

        private float BuildChoices(float x, int y1 = 1, int y2 = 10, int num = 5, bool possitiveAnswer = true, 
            bool sumAnswer = true, bool subAnswer = true, bool hadAnswer = true, bool div1 = true, bool div2 = true,
            bool change = false)
        {
            List<float> answerList = new List<float>();
            // The offset pool is built from Math.Max(num, y2) and y1. Each family below reshuffles
            // it and reads its first num entries, so the pool must hold at least num items.
            var intList = EnumerableExtensions.Range(Math.Max(num, y2), y1, 1).ToList();

            #region SUM
            if (sumAnswer)
            {
                intList = intList.Shuffle(0).ToList();
                for (int i = 0; i < num; i++)
                {
                    var v = intList[i];

                    if (change == true)
                    {
                        v *= 10;
                    }
                    // Each candidate is x plus an offset, for example 7 + 3 = 10, or 7 + 30 when
                    // change is set.
                    answerList.Add(v + x);
                }
            }
            #endregion

            #region SUB
            if (subAnswer)
            {
                intList = intList.Shuffle(0).ToList();

                for(int i = 0; i < num; i++)
                {
                    var v = intList[i];

                    if (change == true)
                    {
                        v *= 10;
                    }
                    var value = x - v;
                    // When possitiveAnswer is set, differences below zero are skipped, so this
                    // family may add fewer than num values.
                    if(possitiveAnswer == true && value < 0f)
                    {
                        continue;
                    }
                    answerList.Add(value);
                }
            }
            #endregion

            #region HAD
            if (hadAnswer)
            {
                intList = intList.Shuffle(0).ToList();
                for (int i = 0; i < num; i++)
                {
                    var v = intList[i];

                    // Multiplying by an offset of 1 repeats x itself. Such products are skipped,
                    // since x would otherwise appear twice after the overwrite below.
                    if (x * v == x)
                    {
                        continue;
                    }
                    answerList.Add(x * v);
                }
            }
            #endregion

            #region DIV
            if (div1)
            {
                intList = intList.Shuffle(0).ToList();
                for (int i = 0; i < num; i++)
                {
                    var v = intList[i];
                    // Quotients are rounded to two decimals, so 7 / 3 gives 2.33, and to a whole
                    // number when possitiveAnswer is set. Results equal to x are skipped so the
                    // correct value is not repeated.
                    float answer = (float)Math.Round(x / v, 2, MidpointRounding.AwayFromZero);

                    if (possitiveAnswer == true)
                    {
                        answer = Convert.ToInt32(answer);
                    }
                    if (answer == x)
                    {
                        continue;
                    }
                    answerList.Add(answer);
                }
            }
            #endregion
            // Duplicates are removed before four candidates are taken, so the families together
            // must yield at least four distinct values or the indexing throws. One random slot
            // among the four is then overwritten with x, and CorrectIndex records which one. Float
            // ToString prints whole values without decimals, so 12 appears as 12.
            answerList = answerList.Distinct().Shuffle(0).ToList();
            var tempAnswer = new[] { answerList[0].ToString(), answerList[1].ToString(), answerList[2].ToString(), answerList[3].ToString() };
            CorrectIndex = random.Next(4);
            tempAnswer[CorrectIndex] = x.ToString();

            Choices = tempAnswer;
            return x;
        }



        public string GetSelectionKey()
        {
            // For example, Plus with Easy gives PlusEasy.
            return $"{this.CurrentMode.ToString()}{this.CurrentDifficulty.ToString()}";
        }
    }
}
