/*
 * Holds the settings of a test entry with their defaults and offers mode checks. LectureEntry
 * copies it through Clone and stores it whole in its dictionary.
 */
namespace ZenteVia;

using System.Reflection;
using App;

class LectureTestAttribute
{
    /// <summary>
    /// Copies every public instance property by reflection, so new settable properties are included
    /// automatically. Values are assigned, not deep-copied, which is enough while they are strings,
    /// ints and bools.
    /// </summary>
    public LectureTestAttribute Clone()
    {
        LectureTestAttribute RESULT = new LectureTestAttribute();

        PropertyInfo[] myPropertyInfo = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
        foreach (PropertyInfo prop in myPropertyInfo)
        {
            if (prop != null)
            {
                prop.SetValue(RESULT, prop.GetValue(this, null), null);
            }
        }

        return RESULT;
    }

    public const string PRACTICE_MODE = "PRACTICE";
    public const string MOCK_MODE = "MOCK";
    public const string PASS_MODE = "PASS";
    public const string STUDY_MODE = "STUDY";
    public bool IsObjective { get; set; } = true;
    public string Subject { get; set; } = StringTable.GetString3();
    public string Season { get; set; } = StringTable.GetString3();
    public string QuestionNumber { get; set; } = StringTable.DefaultQuestionNumber();
    public int Duration { get; set; } = 1800;
    public string Mode { get; set; } = PRACTICE_MODE;
    public int ObtainableMark { get; set; } = 100;
    public int PassMark { get; set; } = 50;
    public bool Retake { get; set; } = true;
    public bool ShuffleQuestion { get; set; } = true;
    public bool ShuffleOption { get; set; } = true;
    public bool EnableChatBot { get; set; } = true;
    /// <summary>
    /// Mode checks compare ordinally and case-sensitively, unlike LectureEntry's kind checks.
    /// </summary>
    public bool IsPracticeMode()
    {
        return Mode.Equals(PRACTICE_MODE);
    }
    public bool IsPassMode()
    {
        return Mode.Equals(PASS_MODE);
    }
    public bool IsStudyMode()
    {
        return Mode.Equals(STUDY_MODE);
    }
    public bool IsMockMode()
    {
        return Mode.Equals(MOCK_MODE);
    }
}
