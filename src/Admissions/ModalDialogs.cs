/*
 * Builds the modal dialogs for sending a message and opens the help link. Both dialog methods
 * follow the same flow. A modal is built with a text field, a label and a cancel button, then a
 * send button is prepended whose handler ignores blank messages, collects the inputs into a string
 * dictionary, dismisses the modal and posts the dictionary through ApiClient. The response
 * callback opens a second small modal showing the response's message. ShowSelectionDialog also
 * offers a drop-down of options, while ShowFeedbackDialog attaches the category, title, body and
 * source its caller passes in.
 */
using App.Controls;
using Dialogs;
using AiChat;
using App.Navigation;
using App.Editors;
using App;
using ZenteVia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace Admissions
{
    class ModalDialogs
    {
        public static void ShowSelectionDialog()
        {
            // Options come from splitting one table string on commas; String.Split keeps empty
            // segments, so they would appear as options too.
            string[] options = StringTable.GetString2522().Split(',');

            ModalDialog dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.MEDIUM);
            ComboBoxField optionField = dialog.AddDropDown(StringTable.GetString2523(), options.ToList(), 1f, StringTable.GetString2524(), true, StringTable.GetString3());
            TextInputPanel messageField = dialog.AddTextField(StringTable.GetString2525(), 1f, StringTable.GetString3());
            dialog.AddLabel(StringTable.GetString2526());
            dialog.AddCancelButton(StringTable.GetString130());

            
            dialog.PrependActionButton(StringTable.GetString2321(), null, (sender, e) =>
            {
                // A blank or whitespace-only message leaves the dialog open and sends nothing.
                if (string.IsNullOrWhiteSpace(messageField.GetInputText()))
                {
                    return;
                }

                Dictionary<string, string> fields = new Dictionary<string, string>();
                fields[StringTable.GetString1815()] = optionField.GetInputText();
                fields[StringTable.GetString83()] = messageField.GetInputText();
                ApiClient client = new ApiClient();
                // The input dialog is dismissed before the post starts, so the result is shown in
                // a new modal rather than in the same one.
                dialog.Dismiss();
                client.PostDictionary(fields, response => {
                    
                    ModalDialog resultDialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.SMALL);
                    resultDialog.AddLabel(response.GetMessage(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString3(), Color.Black);
                    resultDialog.AddLabel(StringTable.GetString2526());
                    resultDialog.AddCancelButton(StringTable.GetString10());
                    resultDialog.ShowDialog();
                });
            }, StringTable.GetString3());

            dialog.ShowDialog();
        }

        public static void ShowFeedbackDialog(string category, string title, string body, string source)
        {

            ModalDialog dialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.MEDIUM);
            TextInputPanel messageField = dialog.AddTextField(StringTable.GetString2525(), 1f, StringTable.GetString3());
            dialog.AddLabel(StringTable.GetString1956());
            dialog.AddCancelButton(StringTable.GetString130());


            dialog.PrependActionButton(StringTable.GetString2321(), null, (sender, e) =>
            {
                if (string.IsNullOrWhiteSpace(messageField.GetInputText()))
                {
                    return;
                }

                Dictionary<string, string> fields = new Dictionary<string, string>();
                fields[StringTable.GetString83()] = messageField.GetInputText();
                // Unlike the indexer above, Add throws ArgumentException if a key is already
                // present in the dictionary.
                fields.Add(StringTable.GetString3127(), category);
                fields.Add(StringTable.GetString1667(), title);
                fields.Add(StringTable.GetString1668(), body);
                fields.Add(StringTable.GetString1716(), source);
                ApiClient client = new ApiClient();
                dialog.Dismiss();
                // Uses PostDictionaryAlt, unlike the selection dialog's PostDictionary; the result
                // is handled the same way.
                client.PostDictionaryAlt(fields, response =>
                {
                    ModalDialog resultDialog = ControlFactory.CreateModal(NiceViews.ModalSize.SMALL, NiceViews.ModalSize.SMALL);
                    resultDialog.AddLabel(response.GetMessage(), false, ContentAlignment.MiddleCenter, 1f, 1f, false, StringTable.GetString3(), Color.Black);
                    resultDialog.AddLabel(StringTable.GetString1956());
                    resultDialog.AddCancelButton(StringTable.GetString10());
                    resultDialog.ShowDialog();
                });
            }, StringTable.GetString3());

            dialog.ShowDialog();
        }

        public static void OpenHelpLink()
        {
            // Passes AppState.ProductVersion to Process.Start, which hands it to the operating
            // system to open.
            System.Diagnostics.Process.Start(AppState.ProductVersion);
        }
    }
}
