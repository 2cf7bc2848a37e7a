/*
 * Holds the picker's state: a title label, a flow panel for units, badge panels grouped by unit
 * key with a count per key, the list of unit keys, and the selected badge and current unit.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Chat;

namespace AnswerGrid
{
    internal partial class CategoryPicker
    {
        private Label m_Title;
        private FlowLayoutPanel m_UnitPanel;
        private Dictionary<string, List<BadgePanel>> m_Knobs;
        private BadgePanel m_SelectedKnob;
        private string m_CurrentUnit;
        private List<string> m_UnitKeys;
        private Dictionary<string, int> m_KnobCount;
    }
}
