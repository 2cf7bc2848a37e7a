/*
 * Holds two game helpers for the chat. MillionaireSoundPlayer drives one CompletableSoundPlayer:
 * every PlayStream stops whatever is playing before it starts the new stream. Looping tracks play
 * on until replaced. One-shot effects can register When_MusicComplete, which then chooses the win
 * music, the paused music or the level backtrack from the _isWin and _isPauseNext flags and the
 * level count kept by AdvanceQuestion. WordChainGame is a lazily created singleton for a
 * word-chain game. Reset loads and shuffles the word bank. NextWord then picks the computer's
 * word, starting with the last letter of the player's previous word, and SubmitWord checks that
 * the player's word is known, unused and starts with the computer's last letter.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using App;
using App.Controls;
using Dialogs;
using ZenteVia.Properties;

namespace Chat
{
    internal class MillionaireSoundPlayer
    {
        private CompletableSoundPlayer _global;
        private bool _isWin;
        private bool _isPauseNext;
        private int _level = 1;
        /// <summary>
        /// Total questions in a game; it sets where the backtrack switches to the later track.
        /// </summary>
        public int QuestionCount = 15;

        public MillionaireSoundPlayer(int second)
        {
            QuestionCount = second;
            _global = new CompletableSoundPlayer();
        }

        public void MarkFinished()
        {
            _isWin = true;
        }

        public void SetWrongAnswer(bool x)
        {
            _isPauseNext = x;
        }

        public void AdvanceQuestion()
        {
            _level++;
        }

        public void Reset()
        {
            _global.ClearCompleted();
            _level = 1;
            _isWin = false;
            _isPauseNext = false;
        }

        public bool IsFinished()
        {
            return _isWin;
        }

        public void PlayBacktrack()
        {
            // Integer division: with 15 questions the threshold is 7, so levels 8 and up use
            // backtrack_3.
            Stream stream = _level > QuestionCount / 2 ? Resources.millionaire_backtrack_3 : Resources.millionaire_backtrack_2;
            PlayStream(stream, true);
        }

        public void PlayRightAnswer()
        {
            _isPauseNext = false;
            // A completion callback is registered only when the game is already finished, so the
            // callback then switches to the win music.
            PlayStream(Resources.millionaire_right_click, false, IsFinished());
        }

        public void PlayWrongAnswer()
        {
            // The flag is set before playing so that the completion callback switches to the
            // paused music.
            _isPauseNext = true;
            PlayStream(Resources.millionaire_wrong, false, true);
        }

        public void PlayCallFriend()
        {
            PlayStream(Resources.millionaire_call_friend, false);
        }

        public void PlayFiftyFifty()
        {
            _isPauseNext = false;
            PlayStream(Resources.millionaire_fifty_fifty, false, true);
        }

        public void PlayAudience()
        {
            _isPauseNext = false;
            PlayStream(Resources.millionaire_audience, false);
        }

        public void PlayChangeQuestion()
        {
            PlayStream(Resources.millionaire_change_question, false, true);
        }

        public void PlayPaused()
        {
            PlayStream(Resources.millionaire_paused, true);
        }

        public void ResumePausedMusic()
        {
            PlayStream(Resources.millionaire_paused, true);
        }

        public void PlayWin()
        {
            _isWin = true;
            PlayStream(Resources.millionaire_win, true);
        }

        public void PlayStream(Stream x, bool y, bool z = false)
        {
            // Stopping first keeps a single stream playing; the Completed callback is assigned
            // only for one-shot sounds with z set, never for looping ones.
            _global.StopAndClear();
            _global.Stream = x;
            if (y)
            {
                _global.PlayLooping();
                return;
            }
            if (z)
            {
                _global.Completed = When_MusicComplete;
            }
            _global.PlayAsync();
        }

        public void StopPlayback()
        {
            if (_global != null) _global.StopAndClear();
        }

        public void ReleasePlayer()
        {
            if (_global != null)
            {
                _global.StopAndClear();
                _global.Dispose();
            }
        }

        /// <summary>
        /// Priority on completion: a finished game plays the win music, then a pending pause plays
        /// the paused track, and otherwise the level backtrack resumes.
        /// </summary>
        private void When_MusicComplete(CompletableSoundPlayer x)
        {
            if (IsFinished())
            {
                PlayWin();
                return;
            }
            if (_isPauseNext)
            {
                ResumePausedMusic();
                return;
            }
            PlayBacktrack();
        }
    }

    internal class WordChainGame
    {
        private bool _isLose;
        /// <summary>
        /// Counts the player's accepted words; it is reported as the score in every loss message.
        /// </summary>
        private int _lose;
        private List<string> _wordBank = new List<string>();
        /// <summary>
        /// Words used in the current round by either side; SubmitWord rejects any word found here.
        /// </summary>
        private readonly List<string> _useWordBank = new List<string>();
        /// <summary>
        /// Shuffled words not yet played; NextWord refills it from the full bank when fewer than 10
        /// are left.
        /// </summary>
        private List<string> _wordBankRemain = new List<string>();

        private static WordChainGame _instance = null;

        /// <summary>
        /// Praise lines, built from StringTable when the type initialises; SubmitWord picks one at
        /// random for each accepted word.
        /// </summary>
        private static readonly string[] Messages =
        {
            StringTable.GetPraiseText1(),
            StringTable.GetPraiseText2(),
            StringTable.GetPraiseText3(),
            StringTable.GetPraiseText4()
        };

        private string _computerWord = StringTable.GetString3();

        private string _textBoxWord = StringTable.GetString3();

        public WordChainGame()
        {
        }

        public static WordChainGame GetInstance()
        {
            if (_instance == null) _instance = new WordChainGame();
            return _instance;
        }

        public bool IsGameOver()
        {
            return _isLose;
        }

        public void Reset()
        {
            _isLose = false;
            _lose = 0;
            _computerWord = StringTable.GetString3();
            // The bank is loaded only while empty, so later resets reuse the existing bank and
            // remaining list.
            if (_wordBank.Count == 0)
            {
                _wordBank = WordGame.LoadWords();
                _wordBank = EnumerableExtensions.Shuffle(_wordBank, 0).ToList();
                _wordBankRemain = new List<string>(_wordBank);
            }
            _textBoxWord = StringTable.GetString3();
            _useWordBank.Clear();
        }

        public string GetRules()
        {
            return StringTable.GetRulesText1() + StringTable.GetRulesText2() + StringTable.GetRulesText3();
        }

        public string NextWord(bool x = true)
        {
            if (_isLose) return StringTable.GetString3();
            if (_wordBankRemain.Count < 10)
            {
                _wordBank = EnumerableExtensions.Shuffle(_wordBank, 0).ToList();
                _wordBankRemain = new List<string>(_wordBank);
            }
            List<string> possibleWords = _wordBankRemain;
            // At the start of a round no player word is held, so any remaining word can be chosen;
            // after the player's "apple", only words starting with "e" qualify.
            if (_textBoxWord.Length > 0)
            {
                string startLetter = _textBoxWord[_textBoxWord.Length - 1].ToString();
                possibleWords = _wordBankRemain.FindAll(word => word.StartsWith(startLetter));

                if (possibleWords.Count == 0)
                {
                    _isLose = true;
                    return StringTable.GetComputerLoseText() + startLetter + StringTable.GetComputerLoseScoreText() + _lose + StringTable.GetScoreSuffixText();
                }
            }
            // The remaining list is shuffled, so taking the first match gives a varied choice; it
            // is marked used and removed so it cannot be picked again.
            _computerWord = possibleWords[0];
            _useWordBank.Add(_computerWord);
            _wordBankRemain.Remove(_computerWord);

            string result = StringTable.GetComputerWordText() + _computerWord + StringTable.GetString18();
            // With x false, the reply leaves out the prompt for the player's turn.
            if (x) result += StringTable.GetYourTurnText();
            return result;
        }

        public bool IsValidWord(string word)
        {
            word = word.ToLower();
            // Lowercases first; the check passes for any bank word, and also for any input that
            // does not match the StringTable pattern.
            return _wordBank.Contains(word) ||
                !Regex.IsMatch(word, StringTable.GetString279());
        }

        public string SubmitWord(string word)
        {
            word = word.ToLower();
            string result = StringTable.GetString3();
            // Checks run in order: unknown word, already used, correct start letter. Only the
            // third branch keeps the game going, and it needs NextWord to have set _computerWord
            // first. For computer "tree" and player "egg", a known and unused "egg" is accepted
            // and the score rises by 1.
            if (!_wordBank.Contains(word))
            {
                _isLose = true;
                result = StringTable.GetUnknownWordText() + _lose + StringTable.GetScoreSuffixText();
            }
            else if (_useWordBank.Contains(word))
            {
                _isLose = true;
                result = StringTable.GetUsedWordText() + _lose + StringTable.GetScoreSuffixText();
            }
            else if (word.StartsWith(_computerWord[_computerWord.Length - 1].ToString()))
            {
                _textBoxWord = word;
                int index = EnumerableExtensions.SharedRandom.Next(0, Messages.Length);
                result = Messages[index];
                _lose++;
                _useWordBank.Add(word);
                _wordBankRemain.Remove(word);
            }
            else
            {
                _isLose = true;
                string typedChar = _computerWord.Substring(_computerWord.Length - 1);
                result = StringTable.GetWrongStartText() + typedChar + StringTable.GetWrongStartScoreText() + _lose + StringTable.GetScoreSuffixText();
            }
            return result;
        }
    }
}
