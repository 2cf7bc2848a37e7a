/*
 * Keeps the state of a letter-guessing word game and returns each result as display text built
 * from StringTable strings. NextWord starts a round by refilling the letter pool, clearing guesses
 * and misses, and taking the next word from a shuffled list loaded once from a resource.
 * GuessLetter validates and records one letter, counting misses up to seven. The masked word,
 * lives and summary texts are derived from the guessed letters on demand, and GetInstance gives
 * one shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using App.Controls;
using App.Navigation;
using ZenteVia;
namespace Chat
{
    internal class WordGame
    {
        public WordGame()
        {
            this.currentWord = StringTable.GetString3();
        }

        /// <summary>
        /// Creates the shared instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static WordGame GetInstance()
        {
            if (WordGame.instance == null)
            {
                WordGame.instance = new WordGame();
            }
            return WordGame.instance;
        }

        public void NextWord()
        {
            this.remainingLetters.Clear();
            // Refills the pool with every alphabet letter as a lowercase one-character string.
            this.remainingLetters = Enumerable.ToList(Enumerable.Select(StringTable.GetAlphabet().ToLower(), letter => letter.ToString()));

            this.guessed.Clear();
            this.misses = 0;
            // Words are loaded only on the first call. The filtered list must hold at least one
            // word longer than two characters, or indexing it fails.
            if (this.words.Count == 0)
            {
                this.words = WordGame.LoadWords();
                this.words = this.words.FindAll(word => word.Length > 2);
                this.words = Enumerable.ToList(EnumerableExtensions.Shuffle(this.words, 0));
                this.wordIndex = 0;
            }
            else
            {
                // Later calls step through the shuffled list and wrap around: with 10 words, index
                // 9 goes back to 0.
                this.wordIndex = (this.wordIndex + 1) % this.words.Count;
            }
            this.currentWord = this.words[this.wordIndex];
        }

        public string DescribeWord()
        {
            int length = this.currentWord.Length;
            return StringTable.GetWordIntro() + StringTable.GetWordLengthPrefix() + length.ToString() + StringTable.GetWordLengthSuffix();
        }

        private string RemainingLettersText()
        {
            return StringTable.GetRemainingLettersPrefix() + string.Join(StringTable.GetString49(), this.remainingLetters);
        }

        public int RemainingLives()
        {
            // Seven misses end the game. IsFinished checks for exactly 7, and GuessLetter returns
            // early once the game is finished, so misses never pass that.
            return 7 - this.misses;
        }

        public string LivesText()
        {
            return StringTable.GetLivesPrefix() + this.RemainingLives().ToString() + StringTable.GetLivesSuffix();
        }

        public string GetRulesText()
        {
            return StringTable.GetRules();
        }

        public string BuildMaskedWord()
        {
            // Reveals each character whose one-character string is among the guesses and puts the
            // StringTable placeholder in place of the rest. The comparison is case-sensitive
            // against the lowercased guesses.
            string text = StringTable.GetString3();
            foreach (char c in this.currentWord)
            {
                if (this.guessed.Contains(c.ToString()))
                {
                    text += c.ToString();
                }
                else
                {
                    text += StringTable.GetString29();
                }
            }
            return text;
        }

        public string MaskedWordText()
        {
            return StringTable.GetMaskedWordPrefix() + this.BuildMaskedWord();
        }

        public bool IsFinished()
        {
            return this.IsWordSolved() || this.misses == 7;
        }

        public bool IsWordSolved()
        {
            // Solved only when every character of the word has been guessed.
            foreach (char c in this.currentWord)
            {
                if (!this.guessed.Contains(c.ToString()))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsValidGuess(string guess)
        {
            guess = guess.ToLower();
            // Accepts exactly one character that appears in the lowercased alphabet.
            return guess.Length == 1 && StringTable.GetAlphabet().ToLower().Contains(guess);
        }

        /// <summary>
        /// Checks run in order: finished game, invalid letter, repeat, miss, hit. A repeat costs
        /// nothing. A miss records the letter, removes it from the pool and adds a miss, so with
        /// the word cat a guess of x leaves 6 lives.
        /// </summary>
        public string GuessLetter(string guess)
        {
            if (this.IsFinished())
            {
                return this.GetOutcomeText();
            }
            guess = guess.ToLower();
            if (!this.IsValidGuess(guess))
            {
                return StringTable.GetInvalidGuessText() + this.MaskedWordText();
            }
            if (this.guessed.Contains(guess))
            {
                return StringTable.GetRepeatGuessPrefix() + guess + StringTable.GetRepeatGuessSuffix() + this.MaskedWordText();
            }
            if (!this.currentWord.Contains(guess))
            {
                this.guessed.Add(guess);
                this.remainingLetters.Remove(guess);
                this.misses++;
                return StringTable.GetWrongGuessPrefix() + guess + StringTable.GetWrongGuessSuffix() + this.MaskedWordText();
            }
            this.guessed.Add(guess);
            this.remainingLetters.Remove(guess);
            return StringTable.GetCorrectGuessText() + this.MaskedWordText();
        }

        public string BuildSummary()
        {
            return this.LivesText() + StringTable.GetSectionBreak() + this.RemainingLettersText() + StringTable.GetRulesBreak() + this.GetRulesText();
        }

        public string GetOutcomeText()
        {
            if (this.IsWordSolved())
            {
                return StringTable.GetWinText();
            }
            return StringTable.GetLossPrefix() + this.currentWord;
        }

        /// <summary>
        /// Splits the resource on single spaces; empty entries from repeated spaces are dropped
        /// later by the length filter in NextWord.
        /// </summary>
        public static List<string> LoadWords()
        {
            List<string> list = new List<string>();
            list.AddRange(ZenteVia.Properties.Resources.words.Split(new char[] { ' ' }));
            return list;
        }

        private static WordGame instance = null;

        /// <summary>
        /// Namespace of AppState2 followed by the StringTable suffix, computed once when the type
        /// is initialized.
        /// </summary>
        public static string ResourcePrefix = string.Concat(typeof(AppState2).Namespace, StringTable.GetResourceSuffix());

        private List<string> guessed = new List<string>();

        private List<string> remainingLetters = new List<string>();

        private List<string> words = new List<string>();

        private int misses = 0;

        private string currentWord;

        private int wordIndex;

        private const string ParagraphBreak = "\r\n\r\n";

        private const int MaxMisses = 7;

        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    }
}
