using App;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AiChat
{
    /// <summary>
    /// One notepad entry: the text recognised from its sketch pad, parsed as it arrives
    /// (PendingChanges), and the values of the text last committed for recalculation
    /// (CommittedChanges), worked out from the variable values known to the whole notepad.
    /// </summary>
    internal class AnimatedText
    {
        private TextLayout layout;

        private SketchPanel canvas;

        private Action<AnimatedText> changed;

        public string Text { get; private set; } = StringTable.GetString3();

        public ChangeTracker PendingChanges { get; private set; }

        public ChangeValues CommittedChanges { get; private set; }

        public AnimatedText(TextLayout layout, SketchPanel canvas, Action<AnimatedText> changed)
        {
            this.layout = layout;
            this.canvas = canvas;
            this.changed = changed;
            PendingChanges = new ChangeTracker(Text);
            CommittedChanges = new ChangeValues(PendingChanges);
        }

        /// <summary>
        /// The new text is parsed at once, and the change callback then recalculates the notepad.
        /// </summary>
        public void SetText(string text)
        {
            Text = text;
            PendingChanges = new ChangeTracker(text);
            changed?.Invoke(this);
        }

        public void ClearText()
        {
            SetText(StringTable.GetString3());
        }

        public void CommitCurrentText()
        {
            CommittedChanges = new ChangeValues(PendingChanges);
        }

        public void SetChangeValues(Dictionary<string, double> values)
        {
            CommittedChanges.SetValues(values);
        }

        /// <summary>
        /// Renders the pad again; only the entry that triggered the recalculation repaints at once.
        /// </summary>
        public void Refresh(bool isChanged)
        {
            canvas.Redraw(isChanged);
        }

        public Control GetCanvas()
        {
            return canvas;
        }

        /// <summary>
        /// The label is the entry's text; the page styles it with the layout's current page style,
        /// so the theme flag is not needed here.
        /// </summary>
        public string GetLabel(bool light)
        {
            return Text;
        }
    }
}
