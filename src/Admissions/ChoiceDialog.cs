/*
 * Builds and runs a modal check-box picker. Show creates every control, hooks one shared refresh
 * closure to each item box, and runs it once before the dialog opens, so the count label and OK
 * state match the starting checks. The local chosen flag is set only by the OK handler; the
 * FormClosed handler reads it to tell an OK close from any other close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using App;
using App.Navigation;
using Dialogs;
using NiceViews;

namespace Admissions
{
    /// <summary>
    /// A modal list of check boxes. Locked items are checked and can't be unchecked; the OK
    /// button is enabled only while the number checked meets MinSelection, MaxSelection and
    /// ExactSelection (each ignored while 0). OK passes the checked items, in list order, to the
    /// chosen callback; closing the dialog any other way calls the cancel callback.
    /// </summary>
    class ChoiceDialog
    {
        private string title;
        private List<string> items;
        private Action<List<string>> onChosen;
        private Action onCancel;

        public List<string> SelectedItems = new List<string>();
        public List<string> LockedItems = new List<string>();
        public int MinSelection;
        public int MaxSelection;
        public int ExactSelection;
        public bool ShowSelectAll;
        public string UnitLabel = StringTable.GetString3();
        public float ItemWeight = 1f;

        public ChoiceDialog(string title, List<string> items, Action<List<string>> onChosen, Action onCancel)
        {
            this.title = title;
            this.items = items;
            this.onChosen = onChosen;
            this.onCancel = onCancel;
        }

        /// <summary>
        /// MinSelection needs no zero guard, since a count is never below 0. With Min 2, Max 0 and
        /// Exact 0, a count of 1 fails and a count of 5 passes.
        /// </summary>
        private bool IsAllowed(int count)
        {
            if (count < MinSelection) return false;
            if (MaxSelection > 0 && count > MaxSelection) return false;
            if (ExactSelection > 0 && count != ExactSelection) return false;
            return true;
        }

        public void Show(ModalSize width, ModalSize height)
        {
            ModalDialog dialog = ControlFactory.CreateModal(width, height);
            dialog.Title = title;
            bool chosen = false;
            List<CheckBox> boxes = new List<CheckBox>();
            Label countLabel = new Label() { AutoSize = true };
            // Stays null until PrependActionButton returns, and refresh dereferences it, so
            // refresh must not run before then.
            ActionButton okButton = null;

            Action refresh = () =>
            {
                int count = boxes.Count(box => box.Checked);
                countLabel.Text = count + " " + UnitLabel;
                okButton.Enabled = IsAllowed(count);
            };

            if (ShowSelectAll)
            {
                CheckBox allBox = new CheckBox() { AutoSize = true };
                allBox.CheckedChanged += (sender, args) =>
                {
                    foreach (var box in boxes)
                    {
                        // Locked boxes are disabled, so select-all leaves them checked. Each box
                        // it changes raises that box's own handler, so refresh runs once per
                        // changed box.
                        if (box.Enabled) box.Checked = allBox.Checked;
                    }
                };
                dialog.AddControl(allBox, 0.1f);
            }
            dialog.AddControl(countLabel, ShowSelectAll ? 0.9f : 1f, true);

            foreach (var item in items)
            {
                // A null list counts as empty, and locking outranks SelectedItems. Repeated item
                // texts each get their own box.
                bool locked = LockedItems != null && LockedItems.Contains(item);
                CheckBox box = new CheckBox()
                {
                    Text = item,
                    AutoEllipsis = true,
                    Checked = locked || (SelectedItems != null && SelectedItems.Contains(item)),
                    Enabled = !locked,
                };
                // Attached after the initializer sets Checked, so building a box does not call
                // refresh while okButton is still null.
                box.CheckedChanged += (sender, args) => refresh();
                boxes.Add(box);
                dialog.AddControl(box, ItemWeight);
            }

            dialog.AddCancelButton(StringTable.GetString130());
            okButton = dialog.PrependActionButton(StringTable.Ok(), null, (sender, args) =>
            {
                // Set first, so the FormClosed handler never treats an OK close as a cancel.
                chosen = true;
                dialog.Dismiss();
                // The list is read after Dismiss from each box's Text, in the order of items.
                onChosen?.Invoke(boxes.Where(box => box.Checked).Select(box => box.Text).ToList());
            });
            dialog.FormClosed += (sender, args) =>
            {
                if (!chosen) onCancel?.Invoke();
            };
            // Sets the initial count text and OK state once okButton exists.
            refresh();
            dialog.ShowDialog();
        }
    }
}
