/*
 * Holds a drill screen's state: the question display, exam section, slide transition player and
 * question deck, the dual score bar with its maximum-score table, a time limit, two images, two
 * cylinder controls and a pending colour.
 */
using System.Drawing;
using System.Windows.Forms;
using App.Editors;
using App.Navigation;
using Chat;
using Dialogs;
using ZenteVia;

namespace AnswerGrid
{
    internal partial class DrillScreen
    {
        private GameScreen m_QuestionDisplay;
        private ExamSection m_Section;
        private SlideTransition m_QuestionPlayer;
        private QuestionDeck m_Deck;
        private DualBar m_ScoreDisplay;
        private ScoreTable m_MaxScore;
        private int m_TimeLimit;
        private Image m_QuestionPicture;
        private Image m_HiddenKnobPicture;
        private Control m_MajorCylinder;
        private Control m_MinorCylinder;
        private Color m_PendingColor;
    }
}
