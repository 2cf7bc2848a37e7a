/*
 * Form whose DialogKeyHandler event, when subscribed, replaces the built-in dialog-key processing.
 */
using System;
using System.Windows.Forms;

namespace Dialogs
{
    class KeyAwareForm : Form
    {
        public event Func<Keys, bool> DialogKeyHandler;

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (DialogKeyHandler != null)
            {
                // The base method is skipped, and with several subscribers only the last one's
                // return value is used.
                return DialogKeyHandler.Invoke(keyData);
            }
            return base.ProcessDialogKey(keyData);
        }
    }
}
