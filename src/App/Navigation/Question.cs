/*
 * Holds one exam question, built either from an XML element or from a dictionary in the shape
 * ToDictionary writes, and tracks the user's answer, attempts, answer changes and reviews.
 * Objective questions carry numbered choices whose display order comes from choiceOrder;
 * ApplyShuffle rewrites Choices and the 1-based CorrectAnswer to match that order. GetScore grades
 * by exact choice number, by normalized text or by a mode-based subjective check. ParsePath splits
 * Path into subject, season and remainder. The dictionary methods serialize full content, progress
 * state or results under keys taken from StringTable.
 */
using Admissions;
using App.Controls;
using Dialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace App.Navigation
{
	internal class Question
	{
		public const string PathSeparator = "/";

		public const string QuestionKey = "que";

		public const string OptionKey = "opt";

		public const string AnswerKey = "ans";

		public const string SolutionKey = "sol";

		public const string TopicKey = "top";

		public const string QuestionSetKey = "queset";

		public const string IdKey = "id";

		public const string OptionCountKey = "nopt";

		public const string GroupKey = "grp";

		public const string MarkKey = "mrk";

		public const string GroupNumberKey = "gpn";

		public const string NodeKey = "node";

		public const string NodeTextKey = "ntxt";

		public const string LevelKey = "lvl";

		public const string OptionShuffleKey = "optshuffle";

		public const string UserAnswerKey = "uans";

		public const string IsObjectiveKey = "isobj";

		public const string NumberKey = "no";

		public const string GotItKey = "gotit";

		public const string ViewKey = "view";

		public const string AttemptTimeKey = "attime";

		public const string TimeKey = "time";

		public const string ScoreKey = "score";

		public const string CommentKey = "comment";

		public const string AnswerModeKey = "ansmode";

		public const string FileNumberKey = "fno";

		public const string SubjectKey = "subject";

		public const string SeasonKey = "season";

		public const string OriginalQuestionNumberKey = "origquesno";

		public int Position;

		public string Path = StringTable.GetString3();

		public string Label = StringTable.GetString3();

		public string Options = StringTable.GetString3();

		/// <summary>
		/// The user's answer as a string: a 1-based choice number for multiple choice questions,
		/// free text otherwise.
		/// </summary>
		private string userAnswer = StringTable.GetString3();

		private int attempts;

		private int answerChanges;

		private int reviews;

		private string tag = StringTable.GetString3();

		public string Text = StringTable.GetString3();

		public string Comment = StringTable.GetString3();

		public string[] Choices = new string[0];

		public int OptionCount;

		public string CorrectAnswer = StringTable.GetString3();

		public string Solution = StringTable.GetString3();

		public string Notes = StringTable.GetString3();

		public int TypeCode;

		/// <summary>
		/// Points for a correct answer; GetScore returns either this or 0.0, so a weight of 0 makes
		/// IsCorrect false even for a right answer.
		/// </summary>
		public double Weight = 1.0;

		public string ViewMode = StringTable.GetString3();

		/// <summary>
		/// Grading mode for subjective questions, set from ViewMode: 1 compares with CorrectAnswer,
		/// 2 compares with Solution, and 0 never scores.
		/// </summary>
		public int Mode;

		/// <summary>
		/// Display permutation as 1-based original choice numbers; entry k is the original choice
		/// shown at position k+1, which is how ApplyShuffle reads it.
		/// </summary>
		private int[] choiceOrder = new int[0];

		private bool isObjective = true;

		private string subject = StringTable.GetString3();

		private string season = StringTable.GetString3();

		private string remainder = StringTable.GetString3();

		/// <summary>
		/// Difficulty level from the optional mark attribute or key; DifficultyName turns it into a
		/// label.
		/// </summary>
		private int marks;

		[System.Runtime.CompilerServices.SpecialName]
		public string GetSubject()
		{
			return this.subject;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetSeason()
		{
			return this.season;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetRemainder()
		{
			return this.remainder;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetMarks()
		{
			return this.marks;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetMarks(int value)
		{
			this.marks = value;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public bool HasMarks()
		{
			return this.GetMarks() > 0;
		}

		/// <summary>
		/// Every child and attribute read here without a null check must exist, and the numeric
		/// ones must parse, or the constructor throws. References in text, solution and choices are
		/// expanded against baseDirectory.
		/// </summary>
		public Question(XElement element, bool isObjective, bool shuffle, string baseDirectory, string options = "", bool embedFiles = false, int[] savedOrder = null)
		{
			// Set first, because ParsePath below branches on IsSubjective.
			this.isObjective = isObjective;
			this.Path = element.Attribute(XName.Get(StringTable.twr())).Value.Trim();
			this.Text = Question.ExpandReferences(element.Element(XName.Get(StringTable.sul())).Value, baseDirectory, embedFiles);
			this.CorrectAnswer = element.Element(XName.Get(StringTable.sun())).Value;
			this.Solution = Question.ExpandReferences(element.Element(XName.Get(StringTable.suo())).Value.Trim(), baseDirectory, embedFiles);
			this.Weight = Convert.ToDouble(element.Element(XName.Get(StringTable.suq())).Value.Trim());
			this.Comment = element.Element(XName.Get(StringTable.umr())).Value.Trim();
			// Marks are optional: only the first matching attribute is read, and without one marks
			// stay 0.
			List<XAttribute> markAttributes = element.Attributes(XName.Get(StringTable.ums())).ToList<XAttribute>();
			if (markAttributes.Count > 0)
			{
				this.SetMarks(Convert.ToInt32(markAttributes[0].Value.Trim()));
			}
			ParsePath();
			if (!isObjective)
			{
				// Subjective questions keep no choices; the view mode string picks Mode, and the
				// constructor returns before any choice handling.
				this.ViewMode = element.Element(StringTable.wpl()).Value;
				if (this.ViewMode.Equals(StringTable.wpm()))
				{
					this.Mode = 1;
				}
				else if (this.ViewMode.Equals(StringTable.wpn()))
				{
					this.Mode = 2;
				}
				else
				{
					this.Mode = 0;
				}
				this.Label = element.Attribute(StringTable.wpg()).Value;
				this.Options = options;
				this.userAnswer = StringTable.GetString3();
				return;
			}
			this.TypeCode = Convert.ToInt32(element.Attribute(XName.Get(StringTable.sup())).Value.Trim());
			this.OptionCount = Convert.ToInt32(element.Attribute(StringTable.wpo()).Value.Trim());
			this.Choices = new string[this.OptionCount];
			// A single-option question is a fill-in: its one choice becomes the correct answer
			// verbatim, the solution is prefixed with that answer, and no shuffle applies.
			if (this.OptionCount == 1)
			{
				this.Choices[0] = element.Elements(StringTable.sum()).ElementAt(0).Value;
				this.userAnswer = StringTable.GetString3();
				this.CorrectAnswer = this.Choices[0];
				this.Solution = StringTable.wpp() + this.CorrectAnswer + StringTable.til() + this.Solution;
				this.choiceOrder = new int[]
				{
					1
				};
				return;
			}
			int index = 0;
			foreach (XElement choiceElement in element.Elements(StringTable.sum()))
			{
				string choiceText = choiceElement.Value;
				this.Choices[index] = Question.ExpandReferences(choiceText, baseDirectory, embedFiles);
				index++;
			}
			// A saved order is reused only when it has one entry per option, and it is then always
			// applied, whatever shuffle says, so a resumed session sees the same layout.
			this.choiceOrder = savedOrder;
			if (savedOrder == null || savedOrder.Length != this.OptionCount)
			{
				// Without a usable saved order, the default order is not applied, so Choices stay
				// in document order unless shuffle is set.
				this.choiceOrder = EnumerableExtensions.Range(this.OptionCount);
				if (shuffle)
				{
					this.choiceOrder = EnumerableExtensions.Shuffle<int>(this.choiceOrder, 0).ToArray<int>();
					this.ApplyShuffle();
				}
			}
			else
			{
				this.ApplyShuffle();
			}
		}

		/// <summary>
		/// Every key read through the indexer must be present. Choices and CorrectAnswer are taken
		/// as stored, already in shuffled order, so ApplyShuffle is not called again and
		/// choiceOrder is kept only for saving back.
		/// </summary>
		public Question(Dictionary<string, object> data, bool isObjective)
		{
			this.isObjective = isObjective;
			this.Text = (string)data[StringTable.sul()];
			this.Choices = PracticeSession.ReadList<string>(data, StringTable.sum()).ToArray<string>();
			this.Solution = (string)data[StringTable.suo()];
			this.Comment = (string)data[StringTable.umr()];
			this.CorrectAnswer = (string)data[StringTable.sun()];
			this.Path = (string)data[StringTable.twr()];
			isObjective = (bool)data[StringTable.vxn()];
			this.Position = Convert.ToInt32(data[StringTable.wbl()]);
			this.userAnswer = data[StringTable.umn()].ToString();
			this.attempts = Convert.ToInt32(data[StringTable.umo()]);
			this.answerChanges = Convert.ToInt32(data[StringTable.ump()]);
			this.reviews = Convert.ToInt32(data[StringTable.umq()]);
			this.tag = data[StringTable.wpq()].ToString();
			this.Mode = Convert.ToInt32(data[StringTable.umx()]);
			this.Options = data[StringTable.wpr()].ToString();
			// The option count comes from the stored choices, not from a separate key.
			this.OptionCount = this.Choices.Length;
			if (data.ContainsKey(StringTable.ums()))
			{
				this.SetMarks(Convert.ToInt32(data[StringTable.ums()]));
			}
			// A stored order wins when present; otherwise a one-choice question gets {1} and a
			// larger one gets the default order.
			if (data.ContainsKey(StringTable.umt()) && this.OptionCount >= 1)
			{
				this.choiceOrder = PracticeSession.ReadList<int>(data, StringTable.umt()).ToArray<int>();
			}
			else if (this.OptionCount == 1)
			{
				this.choiceOrder = new int[]
				{
					1
				};
			}
			else if (this.OptionCount > 1)
			{
				this.choiceOrder = EnumerableExtensions.Range(this.OptionCount);
			}
			ParsePath();
		}

		/// <summary>
		/// Precondition: choiceOrder holds each of 1..OptionCount once, and Choices are still in
		/// original order; a missing number makes IndexOf return -1 and the write throws. Example:
		/// order {3,1,2} turns {A,B,C} into {C,A,B}, and correct answer 2 (B) becomes 3.
		/// </summary>
		public void ApplyShuffle()
		{
			if (this.OptionCount > 1)
			{
				// Skipped for a single option, whose CorrectAnswer is the choice text rather than
				// a number.
				this.CorrectAnswer = (Array.IndexOf<int>(this.choiceOrder, Convert.ToInt32(this.CorrectAnswer)) + 1).ToString();
			}
			// Copied first so that writes into Choices do not overwrite entries that have not been
			// moved yet.
			List<string> originalChoices = this.Choices.ToList<string>();
			for (int i = 0; i < originalChoices.Count; i++)
			{
				string choice = originalChoices[i];
				this.Choices[Array.IndexOf<int>(this.choiceOrder, i + 1)] = choice;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetAnswer()
		{
			return this.userAnswer;
		}

		/// <summary>
		/// Each call counts as a change, even when the same answer is set again.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetAnswer(string answer)
		{
			this.userAnswer = answer;
			this.answerChanges++;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetOptions()
		{
			return this.Options;
		}

		public void IncrementReviews()
		{
			this.reviews++;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetReviews()
		{
			return this.reviews;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetAnswerChanges()
		{
			return this.answerChanges;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetAttempts()
		{
			return this.attempts;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string GetTag()
		{
			return this.tag;
		}

		public void IncrementAttempts()
		{
			this.attempts++;
		}

		/// <summary>
		/// Correct means a positive score, so this follows the same branches as GetScore.
		/// </summary>
		public bool IsCorrect()
		{
			return this.GetScore() > 0.0;
		}

		public bool IsModeOne()
		{
			return this.Mode == 1;
		}

		public bool IsModeTwo()
		{
			return this.Mode == 2;
		}

		public bool IsModeZero()
		{
			return this.Mode == 0;
		}

		/// <summary>
		/// Multiple choice and single option are told apart only by the number of choices, not by
		/// TypeCode.
		/// </summary>
		public bool IsMultipleChoice()
		{
			return this.isObjective && this.Choices.Length > 1;
		}

		public bool IsSubjective()
		{
			return !this.isObjective;
		}

		public bool IsSingleOption()
		{
			return this.isObjective && this.Choices.Length == 1;
		}

		public string GetNormalizedChoice()
		{
			return ControlExtensions.StripHtml(this.Choices[0]);
		}

		/// <summary>
		/// Multiple choice compares strings exactly, so "02" does not match "2". Single option
		/// compares normalized text against the HTML-stripped choice. Everything else, including an
		/// objective question with no choices, goes to GetSubjectiveScore.
		/// </summary>
		public double GetScore()
		{
			double result;
			if (this.IsMultipleChoice())
			{
				if (!(this.userAnswer == this.CorrectAnswer))
				{
					result = 0.0;
				}
				else
				{
					result = this.Weight;
				}
			}
			else if (this.IsSingleOption())
			{
				if (!Question.TextEquals(this.GetNormalizedChoice(), this.userAnswer))
				{
					result = 0.0;
				}
				else
				{
					result = this.Weight;
				}
			}
			else
			{
				result = this.GetSubjectiveScore();
			}
			return result;
		}

		/// <summary>
		/// Lowercases both sides and removes every occurrence of the GetString49 value before
		/// comparing, so case and that substring are ignored.
		/// </summary>
		private static bool TextEquals(string expected, string actual)
		{
			string normalizedExpected = expected.ToLower().Replace(StringTable.GetString49(), StringTable.GetString3());
			string text = actual.ToLower().Replace(StringTable.GetString49(), StringTable.GetString3());
			return text.Equals(normalizedExpected);
		}

		/// <summary>
		/// Returns 0.0 for objective questions and for mode 0, so those are never scored here.
		/// </summary>
		private double GetSubjectiveScore()
		{
			double result;
			if (!this.IsSubjective())
			{
				result = 0.0;
			}
			else if (this.IsModeOne())
			{
				if (!Question.TextEquals(this.CorrectAnswer, this.userAnswer))
				{
					result = 0.0;
				}
				else
				{
					result = this.Weight;
				}
			}
			else if (this.IsModeTwo())
			{
				if (!Question.TextEquals(this.Solution, this.userAnswer))
				{
					result = 0.0;
				}
				else
				{
					result = this.Weight;
				}
			}
			else
			{
				result = 0.0;
			}
			return result;
		}

		/// <summary>
		/// For multiple choice the answer must parse as an integer above 0; Convert.ToInt32 throws
		/// on non-numeric text rather than returning false.
		/// </summary>
		public bool HasAnswer()
		{
			bool result;
			if (string.IsNullOrEmpty(this.userAnswer))
			{
				result = false;
			}
			else if (this.IsMultipleChoice())
			{
				result = (Convert.ToInt32(this.userAnswer) > 0);
			}
			else
			{
				result = (this.userAnswer.Length > 0);
			}
			return result;
		}

		public string GetChoice(int index)
		{
			return this.Choices[index];
		}

		/// <summary>
		/// Replaces each regex match with baseDirectory combined with the matched reference. With
		/// embedFiles, ImageExtensions.FileToBase64 inlines the file instead. A missing file or a
		/// conversion exception gives StringTable.GetString3(), so one bad reference does not abort
		/// the whole text. The regex is rebuilt on every call.
		/// </summary>
		public static string ExpandReferences(string text, string baseDirectory, bool embedFiles = false)
		{
			Regex regex = new Regex(StringTable.vxw());
			return regex.Replace(text, delegate(Match match)
			{
				string reference = match.Value;
				string filePath = StringHelpers.CombinePaths(new string[]
				{
					baseDirectory,
					reference
				});
				if (embedFiles)
				{
					if (File.Exists(filePath))
					{
						try
						{
							return ImageExtensions.FileToBase64(filePath, true);
						}
						catch
						{
						}
					}
					return StringTable.GetString3();
				}
				return filePath;
			});
		}

		/// <summary>
		/// Returns the first capture group of the wps pattern, or the text unchanged when the
		/// pattern does not match.
		/// </summary>
		private string ExtractTagContent(string text)
		{
			string input = StringTable.wps();
			Match match = Regex.Match(text, input);
			string result;
			if (match.Success)
			{
				result = match.Groups[1].Value;
			}
			else
			{
				result = text;
			}
			return result;
		}

		/// <summary>
		/// True only when the wps pattern matches and its captured content, with two separators
		/// replaced, changes length after HTML stripping. Text that does not match the pattern
		/// counts as having no markup.
		/// </summary>
		private bool ContainsMarkup(string text)
		{
			string input = StringTable.wps();
			Match match = Regex.Match(text, input);
			bool result;
			if (!match.Success)
			{
				result = false;
			}
			else
			{
				string content = match.Groups[1].Value.Replace(StringTable.til(), StringTable.GetString49()).Replace(StringTable.sxx(), StringTable.GetString49());
				string stripped = ControlExtensions.StripHtml(content);
				result = (content.Trim().Length != stripped.Trim().Length);
			}
			return result;
		}

		/// <summary>
		/// Accepts a question only when all of these hold: its comment is not the wpt value
		/// (ignoring case), the text has no markup, there are at least 4 choices, the stripped text
		/// is at most maxQuestionLength characters, and every choice has no markup and at most
		/// maxChoiceLength characters. Example: five plain choices where one strips to 41
		/// characters fail with the default 40.
		/// </summary>
		public bool IsShortEnough(int maxQuestionLength = 130, int maxChoiceLength = 40)
		{
			bool result;
			if (this.Comment.ToLower().Equals(StringTable.wpt()))
			{
				result = false;
			}
			else if (this.ContainsMarkup(this.Text))
			{
				result = false;
			}
			else if (this.Choices.Length < 4)
			{
				result = false;
			}
			else if (ControlExtensions.StripHtml(this.Text).Length > maxQuestionLength)
			{
				result = false;
			}
			else
			{
				string[] array = this.Choices;
				for (int i = 0; i < array.Length; i++)
				{
					string choice = array[i];
					if (this.ContainsMarkup(choice))
					{
						result = false;
						return result;
					}
					if (ControlExtensions.StripHtml(choice).Length > maxChoiceLength)
					{
						result = false;
						return result;
					}
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Strips HTML in place, which cannot be undone; the solution is left as is unless
		/// includeSolution is set.
		/// </summary>
		public void NormalizeText(bool includeSolution = false)
		{
			this.Text = ControlExtensions.StripHtml(this.Text);
			for (int i = 0; i < this.Choices.Length; i++)
			{
				this.Choices[i] = ControlExtensions.StripHtml(this.Choices[i]);
			}
			if (includeSolution)
			{
				this.Solution = ControlExtensions.StripHtml(this.Solution);
			}
		}

		/// <summary>
		/// CorrectAnswer is a 1-based number here, so "3" returns Choices[2]; a non-numeric answer
		/// throws.
		/// </summary>
		public string GetCorrectChoice()
		{
			return this.Choices[Convert.ToInt32(this.CorrectAnswer) - 1];
		}

		/// <summary>
		/// When the solution contains the wpu value, it is replaced by the question text followed
		/// by the correct choice's extracted content; HasSolution treats the same value as no
		/// solution.
		/// </summary>
		public string GetFullSolution()
		{
			string withCorrectChoice = string.Concat(new string[]
			{
				this.Text,
				StringTable.GetString49(),
				this.ExtractTagContent(this.GetCorrectChoice())
			});
			string result;
			if (this.Solution.Contains(StringTable.wpu()))
			{
				result = withCorrectChoice;
			}
			else
			{
				result = this.Solution;
			}
			return result;
		}

		/// <summary>
		/// Lowercases the stripped question text, optionally appends the stripped correct choice,
		/// and lets TextSimilarity.TextSimilarity2 compare the result with answer, which is passed
		/// as given.
		/// </summary>
		public double ScoreAnswer(string answer, bool includeCorrectChoice = true)
		{
			string text = ControlExtensions.StripHtml(this.Text).ToLower();
			if (includeCorrectChoice)
			{
				text = text + StringTable.GetString49() + ControlExtensions.StripHtml(this.GetCorrectChoice()).ToLower();
			}
			return TextSimilarity.TextSimilarity2(text, answer);
		}

		public string FormatForDisplay(int number)
		{
			string text = StringTable.wpv() + number.ToString() + StringTable.wpw() + this.Text;
			text += StringTable.wpw();
			int letterIndex = 0;
			foreach (string value in this.Choices)
			{
				// Code point 65 is 'A', so the first choice is labelled A, the second B, and so
				// on.
				text = text + StringTable.uqr() + char.ConvertFromUtf32(letterIndex + 65) + StringTable.uvi();
				text += value;
				letterIndex++;
			}
			// Ends with the choice letters joined by the sqa value.
			text = text + StringTable.wpx() + string.Join(StringTable.sqa(), this.GetChoiceLetters().ToArray());
			return text;
		}

		public string ToFullText()
		{
			string text = StringTable.wpy() + this.Text;
			text += StringTable.til();
			int letterIndex = 0;
			foreach (string value in this.Choices)
			{
				text = text + StringTable.uqr() + char.ConvertFromUtf32(letterIndex + 65) + StringTable.uvi();
				text += value;
				letterIndex++;
			}
			if (this.IsMultipleChoice())
			{
				// The correct letter is the 1-based answer plus 64, so "1" gives 'A'; only
				// multiple choice questions get this line.
				text = text + StringTable.wpz() + char.ConvertFromUtf32(Convert.ToInt32(this.CorrectAnswer) + 64) + StringTable.til();
			}
			text = text + StringTable.wqa() + this.Solution;
			if (!string.IsNullOrEmpty(this.Comment))
			{
				text = text + StringTable.wqb() + this.Comment;
			}
			// The difficulty line is added only when marks are above 0.
			if (this.HasMarks())
			{
				text = text + StringTable.wqc() + this.GetDifficultyName();
			}
			return text;
		}

		public List<string> GetChoiceLetters()
		{
			List<string> list = new List<string>();
			int letterIndex = 0;
			foreach (string value in this.Choices)
			{
				list.Add(char.ConvertFromUtf32(letterIndex + 65));
				letterIndex++;
			}
			return list;
		}

		public bool HasSolution()
		{
			string text = ControlExtensions.StripHtml(this.Solution).Trim();
			return text.Length > 0 && !text.Contains(StringTable.wpu());
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int GetMode()
		{
			return this.Mode;
		}

		/// <summary>
		/// Uses the keys the dictionary constructor reads back. Without includeAnswers, the
		/// solution, correctness and score are blanked and the correct answer becomes a
		/// placeholder. Choices and choiceOrder go in as the live arrays, in their current shuffled
		/// order.
		/// </summary>
		public Dictionary<string, object> ToDictionary(bool includeAnswers = false)
		{
			return new Dictionary<string, object>
			{
				{
					StringTable.sul(),
					this.Text
				},
				{
					StringTable.sum(),
					this.Choices
				},
				{
					StringTable.suo(),
					includeAnswers ? this.Solution : StringTable.GetString3()
				},
				{
					StringTable.umr(),
					this.Comment
				},
				{
					StringTable.sun(),
					includeAnswers ? this.CorrectAnswer : (this.IsMultipleChoice() ? StringTable.GetString11() : StringTable.GetString3())
				},
				{
					StringTable.twr(),
					this.Path
				},
				{
					StringTable.vxn(),
					this.isObjective
				},
				{
					StringTable.wbl(),
					this.Position
				},
				{
					StringTable.wpr(),
					this.Options
				},
				{
					StringTable.umn(),
					this.userAnswer
				},
				{
					StringTable.wqd(),
					includeAnswers ? this.IsCorrect() : false
				},
				{
					StringTable.umo(),
					this.attempts
				},
				{
					StringTable.ump(),
					this.answerChanges
				},
				{
					StringTable.umq(),
					this.GetReviews()
				},
				{
					StringTable.umu(),
					includeAnswers ? this.GetScore() : 0.0
				},
				{
					StringTable.wpq(),
					this.tag
				},
				{
					StringTable.umx(),
					this.GetMode()
				},
				{
					StringTable.ums(),
					this.GetMarks()
				},
				{
					StringTable.umt(),
					this.choiceOrder
				}
			};
		}

		/// <summary>
		/// Holds only progress, keyed by Path, which RestoreState and TryRestoreState read back
		/// later.
		/// </summary>
		public Dictionary<string, object> ToStateDictionary()
		{
			return new Dictionary<string, object>
			{
				{
					StringTable.twr(),
					this.Path
				},
				{
					StringTable.umn(),
					this.userAnswer
				},
				{
					StringTable.umo(),
					this.attempts
				},
				{
					StringTable.ump(),
					this.answerChanges
				},
				{
					StringTable.umq(),
					this.GetReviews()
				},
				{
					StringTable.umt(),
					this.choiceOrder
				},
				{
					StringTable.umx(),
					this.GetMode()
				}
			};
		}

		/// <summary>
		/// Overwrites Path and progress without checking that the state belongs to this question.
		/// The choice order is taken only when present and the question has options. Set
		/// applyShuffle only while Choices are still in original order, because ApplyShuffle
		/// permutes whatever it finds.
		/// </summary>
		public void RestoreState(Dictionary<string, object> state, bool applyShuffle = false)
		{
			this.Path = state[StringTable.twr()].ToString();
			this.userAnswer = state[StringTable.umn()].ToString();
			this.attempts = Convert.ToInt32(state[StringTable.umo()]);
			this.answerChanges = Convert.ToInt32(state[StringTable.ump()]);
			this.reviews = Convert.ToInt32(state[StringTable.umq()]);
			if (state.ContainsKey(StringTable.umt()) && this.OptionCount >= 1)
			{
				this.choiceOrder = PracticeSession.ReadList<int>(state, StringTable.umt()).ToArray<int>();
				if (applyShuffle)
				{
					this.ApplyShuffle();
				}
			}
		}

		public bool TryRestoreState(Dictionary<string, object> state)
		{
			bool result;
			// The state is applied only when its path matches this question, and the method
			// returns false otherwise.
			if (!state[StringTable.twr()].ToString().Equals(this.Path))
			{
				result = false;
			}
			else
			{
				this.userAnswer = state[StringTable.umn()].ToString();
				this.attempts = Convert.ToInt32(state[StringTable.umo()]);
				this.answerChanges = Convert.ToInt32(state[StringTable.ump()]);
				this.reviews = Convert.ToInt32(state[StringTable.umq()]);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Without includeResult every field keeps its default, so answers and scores are hidden.
		/// The defaults are int 0 and false, while the filled values are the double score and the
		/// answer string, so readers must accept both types.
		/// </summary>
		public Dictionary<string, object> ToResultDictionary(bool includeResult)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>
			{
				{
					StringTable.umu(),
					0
				},
				{
					StringTable.wqd(),
					false
				},
				{
					StringTable.suo(),
					StringTable.GetString3()
				},
				{
					StringTable.sun(),
					0
				},
				{
					StringTable.wpq(),
					StringTable.GetString3()
				}
			};
			if (includeResult)
			{
				dictionary[StringTable.umu()] = this.GetScore();
				dictionary[StringTable.wqd()] = this.IsCorrect();
				dictionary[StringTable.suo()] = this.Solution;
				dictionary[StringTable.sun()] = this.CorrectAnswer;
				dictionary[StringTable.wpq()] = StringTable.GetString3();
			}
			return dictionary;
		}

		public int GetCorrectIndex()
		{
			return Convert.ToInt32(this.CorrectAnswer);
		}

		/// <summary>
		/// Returns 0 both for no answer and for a non-numeric answer, because the conversion
		/// exception is swallowed; GetRandomFeedback treats 0 as unanswered.
		/// </summary>
		public int GetAnswerIndex()
		{
			int result;
			if (string.IsNullOrEmpty(this.GetAnswer()))
			{
				result = 0;
			}
			else
			{
				try
				{
					int index = Convert.ToInt32(this.GetAnswer());
					result = index;
					return result;
				}
				catch
				{
				}
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Cuts the choices down to count and keeps the correct one at a random 1-based position;
		/// the other slots are filled in original order. Example: {A,B,C,D,E} with answer 2, count
		/// 3 and random position 1 gives {B,A,C} and answer 1. When count is not below the current
		/// choice count, it returns false and changes nothing.
		/// </summary>
		public bool RandomizeChoices(int count)
		{
			bool result;
			if (count >= this.Choices.Length)
			{
				result = false;
			}
			else
			{
				string[] array = new string[count];
				string correctChoice = this.Choices[this.GetCorrectIndex() - 1];
				int newPosition = this.GetRandom().Next(count) + 1;
				array[newPosition - 1] = correctChoice;
				int correctIndex = this.GetCorrectIndex();
				int target = -1;
				for (int i = 0; i < this.Choices.Length; i++)
				{
					if (i == correctIndex - 1)
					{
						// When the correct choice sits at index count-1, the count-1 other choices
						// before it have already filled every free slot, so the loop can stop.
						if (i == count - 1)
						{
							break;
						}
					}
					else
					{
						target++;
						// Skips the slot reserved for the correct choice.
						if (target == newPosition - 1)
						{
							target++;
						}
						if (target >= count)
						{
							break;
						}
						array[target] = this.Choices[i];
					}
				}
				this.Choices = array;
				this.CorrectAnswer = (newPosition.ToString() ?? StringTable.GetString3());
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Picks a random phrase for a correct, an unanswered (answer index 0) or a wrong answer,
		/// then adds the right answer: the text of a single option, or otherwise the letter of the
		/// correct choice. Subjective questions get StringTable.GetString3() and no phrase.
		/// </summary>
		public string GetRandomFeedback()
		{
			string text = StringTable.GetString3();
			Random random = this.GetRandom();
			if (!this.IsSubjective())
			{
				string feedback;
				if (this.IsCorrect())
				{
					feedback = Question.correctFeedback[random.Next(0, Question.correctFeedback.Length)];
				}
				else if (this.GetAnswerIndex() == 0)
				{
					feedback = Question.unansweredFeedback[random.Next(0, Question.unansweredFeedback.Length)];
				}
				else
				{
					feedback = Question.wrongFeedback[random.Next(0, Question.wrongFeedback.Length)];
				}
				if (this.IsSingleOption())
				{
					text = feedback + StringTable.wqe() + this.Choices[0] + StringTable.GetString18();
				}
				else
				{
					string letter = char.ConvertFromUtf32(this.GetCorrectIndex() + 64);
					text = feedback + StringTable.wqf() + letter + StringTable.GetString18();
				}
			}
			return text;
		}

		/// <summary>
		/// Subjective questions split Options on three separators and drop empty parts; objective
		/// ones return only the 1-based form of index, so 0 gives "1".
		/// </summary>
		public string[] SplitOptions(int index)
		{
			string[] result;
			if (this.IsSubjective())
			{
				result = this.Options.Split(new string[]
				{
					StringTable.GetString5(),
					StringTable.GetString59(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
			}
			else
			{
				result = new string[]
				{
					(index + 1).ToString()
				};
			}
			return result;
		}

		/// <summary>
		/// Removes a prefix when present (7 characters for subjective paths, 10 for objective ones)
		/// and splits on three separators. With at least three parts, subject is the first part,
		/// season the second, and the rest are joined as remainder. Fewer parts leave the fields as
		/// initialized.
		/// </summary>
		private void ParsePath()
		{
			if (this.IsSubjective())
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wqg()))
				{
					text = text.Substring(7);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length >= 3)
				{
					this.season = array[1];
					this.subject = array[0];
					this.remainder = string.Join(StringTable.GetString59(), array.Skip<string>(2).Take(array.Length - 2));
				}
			}
			else
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wpi()))
				{
					text = text.Substring(10);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length >= 3)
				{
					this.season = array[1];
					this.subject = array[0];
					this.remainder = string.Join(StringTable.GetString59(), array.Skip<string>(2).Take(array.Length - 2));
				}
			}
		}

		/// <summary>
		/// Recomputes the season from the current Path rather than using the cached field, so it
		/// reflects a Path replaced by RestoreState; fewer than three parts give
		/// StringTable.GetString3().
		/// </summary>
		public string GetSeasonName()
		{
			string result;
			if (this.IsSubjective())
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wqg()))
				{
					text = text.Substring(7);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length < 3)
				{
					result = StringTable.GetString3();
				}
				else
				{
					result = array[1];
				}
			}
			else
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wpi()))
				{
					text = text.Substring(10);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length < 3)
				{
					result = StringTable.GetString3();
				}
				else
				{
					result = array[1];
				}
			}
			return result;
		}

		/// <summary>
		/// Parses the same way as ParsePath and returns the parts after the second, joined by the
		/// GetString59 value.
		/// </summary>
		public string GetRemainderPath()
		{
			string result;
			if (this.IsSubjective())
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wqg()))
				{
					text = text.Substring(7);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length < 3)
				{
					result = StringTable.GetString3();
				}
				else
				{
					result = string.Join(StringTable.GetString59(), array.Skip<string>(2).Take(array.Length - 2));
				}
			}
			else
			{
				string text = this.Path;
				if (text.StartsWith(StringTable.wpi()))
				{
					text = text.Substring(10);
				}
				string[] array = text.Split(new string[]
				{
					StringTable.GetString59(),
					StringTable.GetString5(),
					StringTable.GetString180()
				}, StringSplitOptions.RemoveEmptyEntries);
				if (array.Length < 3)
				{
					result = StringTable.GetString3();
				}
				else
				{
					result = string.Join(StringTable.GetString59(), array.Skip<string>(2).Take(array.Length - 2));
				}
			}
			return result;
		}

		/// <summary>
		/// Choices are listed only when there is more than one, so single-option questions show
		/// just the header and the text.
		/// </summary>
		public string ToDisplayText(string separator = "\n")
		{
			string text = StringTable.vbe() + separator;
			text += this.Text;
			int count = this.Choices.Length;
			if (count > 1)
			{
				for (int i = 0; i < count; i++)
				{
					text = text + StringTable.wqh() + char.ConvertFromUtf32(i + 65) + separator;
					text = text + this.Choices[i] + separator;
				}
			}
			return text;
		}

		/// <summary>
		/// Creates one Random lazily and shares it across all questions for RandomizeChoices and
		/// GetRandomFeedback.
		/// </summary>
		private Random GetRandom()
		{
			if (Question.sharedRandom == null)
			{
				Question.sharedRandom = new Random();
			}
			return Question.sharedRandom;
		}

		/// <summary>
		/// Splits the full Path without removing any prefix, title-cases each part, and joins the
		/// parts with the urx value.
		/// </summary>
		public string SplitAndNormalizeSource()
		{
			string[] array = this.Path.Split(new string[]
			{
				StringTable.GetString5(),
				StringTable.GetString59(),
				StringTable.GetString180()
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = StringHelpers.ToTitleCase(array[i]);
			}
			return string.Join(StringTable.urx(), array);
		}

		public string GetDifficultyName()
		{
			return Question.DifficultyName(this.GetMarks());
		}

		/// <summary>
		/// Levels 1 to 3 have their own names; 0 and any other value, such as 5 or -1, share the
		/// wje name.
		/// </summary>
		public static string DifficultyName(int level)
		{
			string result;
			switch (level)
			{
			case 0:
				result = StringTable.wje();
				break;
			case 1:
				result = StringTable.wqj();
				break;
			case 2:
				result = StringTable.wqk();
				break;
			case 3:
				result = StringTable.wql();
				break;
			default:
				result = StringTable.wje();
				break;
			}
			return result;
		}

		/// <summary>
		/// Starts from the state dictionary and adds the computed score, weight, parsed path parts,
		/// comment and marks.
		/// </summary>
		public Dictionary<string, object> ToFullDictionary()
		{
			Dictionary<string, object> dictionary = this.ToStateDictionary();
			dictionary[StringTable.umu()] = this.GetScore();
			dictionary[StringTable.suq()] = this.Weight;
			dictionary[StringTable.umv()] = this.GetSubject();
			dictionary[StringTable.umw()] = this.GetSeason();
			dictionary[StringTable.umr()] = this.Comment;
			dictionary[StringTable.ums()] = this.GetMarks();
			dictionary[StringTable.umm()] = this.GetRemainder();
			return dictionary;
		}

		/// <summary>
		/// Choices are included only for multiple choice questions, and comment and correct answer
		/// only when they are non-empty.
		/// </summary>
		public Dictionary<string, object> ToMinimalDictionary()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary[StringTable.sul()] = this.Text;
			if (this.IsMultipleChoice())
			{
				dictionary[StringTable.sum()] = this.Choices;
			}
			dictionary[StringTable.suo()] = this.Solution;
			if (!string.IsNullOrEmpty(this.Comment))
			{
				dictionary[StringTable.umr()] = this.Comment;
			}
			if (!string.IsNullOrEmpty(this.CorrectAnswer))
			{
				dictionary[StringTable.sun()] = this.CorrectAnswer;
			}
			return dictionary;
		}

		/// <summary>
		/// Phrase pools for GetRandomFeedback: seven for correct answers, seven for wrong ones and
		/// three for unanswered ones.
		/// </summary>
		private static string[] correctFeedback = new string[]
		{
			StringTable.wlr(),
			StringTable.wls(),
			StringTable.wlt(),
			StringTable.wqm(),
			StringTable.wqn(),
			StringTable.wlw(),
			StringTable.wlx()
		};

		private static string[] wrongFeedback = new string[]
		{
			StringTable.wly(),
			StringTable.wqo(),
			StringTable.wqp(),
			StringTable.wqq(),
			StringTable.wmd(),
			StringTable.wqr(),
			StringTable.wqs()
		};

		private static string[] unansweredFeedback = new string[]
		{
			StringTable.wqt(),
			StringTable.wqu(),
			StringTable.wmj()
		};

		private static Random sharedRandom = null;
	}
}
