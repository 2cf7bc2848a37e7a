/*
 * Feeds a list view with one panel per notification and runs the actions those panels offer.
 * SetNotifications replaces the list, collects unread ids only while none are held, and then calls
 * NotifyChanged. GetItem builds each panel with an icon chosen by category, plus title, body,
 * date, unread badge and action buttons, and a Resize handler re-lays the children and resizes the
 * panel to fit. Clicking a button looks the action up again by notification and action index. It
 * then dispatches on the action type to in-app navigation, web links, an update check, share or
 * info dialogs, a posted form, or an application restart.
 */
using Admissions;
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using Newtonsoft.Json;
using NiceViews;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using ZenteVia;
using ZenteVia.Properties;
using UpdateChecker = Admissions.UpdateChecker;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace Practice.Views
{
    class NotificationMapper : DataSourceBase
    {
        /// <summary>
        /// Pixel sizes for the item layout; ItemHeight is only the starting height, because
        /// OnPanelResize sets the panel height to fit the body and buttons.
        /// </summary>
        const int ItemHeight = 70;
        const int IconSize = 40;
        const int Spacing = 6;
        const int LabelHeight = 26;
        const int DateWidth = 100;
        const int BadgeSize = 14;
        const int ColumnWidth = 150;
        const int ButtonHeight = 32;

        List<NotifyTable> notifications = new List<NotifyTable>();
        /// <summary>
        /// Ids that show the unread badge; CollectUnread fills this set and nothing in this class
        /// clears it.
        /// </summary>
        List<int> unreadIds = new List<int>();

        public override int GetCount()
        {
            return notifications.Count;
        }

        public override Control GetItem(int index)
        {
            NotifyTable notification = notifications[index];
            // The width of 200 is only a starting value, since the resize handler lays the
            // children out from whatever width the panel ends up with.
            Panel panel = new Panel { Width = 200, Height = ItemHeight, Margin = new Padding(Spacing, 3, Spacing, 3), BackColor = Color.Beige };

            PictureBox iconBox = new PictureBox();
            iconBox.Width = iconBox.Height = IconSize;
            iconBox.Left = iconBox.Top = Spacing;
            iconBox.SizeMode = PictureBoxSizeMode.Zoom;
            panel.Controls.Add(iconBox);

            Label lblTitle = ControlFactory.CreateLabel(notification.Title, Spacing, iconBox.Right + Spacing, 0, 0, FontSet.MediumBoldFont);

            lblTitle.Height = LabelHeight;
            lblTitle.Width = ColumnWidth;
            lblTitle.ForeColor = Theme.SecondaryColor;
            lblTitle.TextAlign = ContentAlignment.BottomLeft;
            panel.Controls.Add(lblTitle);

            Label lblBody = ControlFactory.CreateLabel(notification.Body, lblTitle.Bottom + Spacing, lblTitle.Left, 0, 0, FontSet.MediumFont);
            lblBody.AutoSize = true;
            lblBody.MinimumSize = new Size(0, LabelHeight);
            lblBody.MaximumSize = new Size(200, 0);
            lblBody.ForeColor = System.Drawing.Color.Black;
            lblBody.TextAlign = ContentAlignment.BottomLeft;
            panel.Controls.Add(lblBody);

            Label lblDate = ControlFactory.CreateLabel(notification.FormattedEntryDate(), iconBox.Top, lblTitle.Right, 0, 0, FontSet.MediumFont);
            lblDate.AutoSize = false;
            lblDate.Width = DateWidth;
            lblDate.Height = LabelHeight;
            lblDate.ForeColor = System.Drawing.Color.Black;
            lblDate.TextAlign = ContentAlignment.MiddleRight;
            panel.Controls.Add(lblDate);

            // The badge starts at the same coordinates as the date label, and OnPanelResize later
            // moves it to the right edge, centered on the body.
            Label lblIsUnRead = ControlFactory.CreateLabel(StringTable.GetString3(), iconBox.Top, lblTitle.Right, 0, 0, FontSet.MediumFont);
            lblIsUnRead.AutoSize = false;
            lblIsUnRead.Width = BadgeSize;
            lblIsUnRead.Height = BadgeSize;
            lblIsUnRead.BackColor = Theme.BackgroundColor;
            lblIsUnRead.Visible = unreadIds.Contains(notification.Id);
            panel.Controls.Add(lblIsUnRead);

            List<NotificationAction> actions = notification.GetActions();

            List<IconButton> buttons = new List<IconButton>();
            // Buttons are added only when the notification has actions and its deadline has not
            // passed, so an expired notification still shows but offers nothing to click.
            if (actions.Count > 0 && !notification.HasPastDeadline())
            {
                for (int actionIndex = 0; actionIndex < actions.Count; actionIndex++)
                {
                    NotificationAction action = actions[actionIndex];

                    // A copy of the loop counter is captured because a for-loop variable is shared
                    // by every closure; without it, each button would run with actions.Count as
                    // its index.
                    int actionNumber = actionIndex;

                    // Buttons sit in one row under the body, each shifted by ColumnWidth +
                    // Spacing, so the second starts 156 pixels to the right of the first.
                    IconButton button = ControlFactory.CreateClickableLabel(action.Value(), ColumnWidth, ButtonHeight, lblTitle.Left + actionIndex * (ColumnWidth + Spacing), lblBody.Bottom + Spacing, Theme.AccentColor, null);
                    button.ForeColor = Color.Black;

                    button.Click += (sender, e) => OnActionClick(button, index, actionNumber);
                    panel.Controls.Add(button);
                    buttons.Add(button);
                }
            }

            NotifyCategory category = NotifyCategory.OTHER;
            // The category text is matched to the enum case-insensitively; an unknown or null
            // value throws, the exception is swallowed, and OTHER remains, which maps to the info
            // icon.
            try
            {
                category = (NotifyCategory)Enum.Parse(typeof(NotifyCategory), notification.Category, true);
            }
            catch
            {
            }
            Image iconImage = Resources.ic_info;
            switch (category)
            {
                case NotifyCategory.CHALLENGE:
                    iconImage = Resources.cup; break;
                case NotifyCategory.YOUTUBE:
                    iconImage = Resources.ic_video; break;
                case NotifyCategory.PLAYSTORE:
                    iconImage = Resources.ic_google_play_gray; break;
                case NotifyCategory.LEADERBOARD:
                    iconImage = Resources.ic_leaderboard; break;
                case NotifyCategory.DOWNLOAD:
                    iconImage = Resources.ic_download; break;
                case NotifyCategory.UPDATE:
                    iconImage = Resources.update; break;
                case NotifyCategory.CAMPAIGN:
                    iconImage = Resources.ic_campaign; break;
                case NotifyCategory.CHATBOT:
                    iconImage = Resources.ic_chat; break;
                case NotifyCategory.WHATSAPP:
                    iconImage = Resources.ic_whatsapp; break;
                case NotifyCategory.NEW_SCORE:
                    iconImage = Resources.new_score; break;
                case NotifyCategory.GAME:
                    iconImage = Resources.games; break;
                case NotifyCategory.SHARE:
                    iconImage = Resources.share; break;
                default:
                    iconImage = Resources.ic_info; break;
            }

            // Every icon is tinted with the theme's secondary color before display.
            iconBox.Image = ImageExtensions.ApplyColorOverlay(iconImage, Theme.SecondaryColor);

            // The handler receives direct references to the panel's labels and buttons, so the
            // layout can change without searching the control tree.
            panel.Resize += (sender, e) => OnPanelResize(panel, lblDate, lblIsUnRead, lblTitle, lblBody, buttons);

            return panel;
        }

        /// <summary>
        /// Fetches the action again by index from the current notifications list at click time. Its
        /// usage counter is incremented before dispatch for every type, including types the switch
        /// does not handle.
        /// </summary>
        private void OnActionClick(IconButton sender, int itemIndex, int actionIndex)
        {
            NotificationAction action = notifications[itemIndex].GetActions()[actionIndex];
            UsageRepository.IncrementUsage(action.UniqueKey());
            switch (action.ActionType())
            {
                case NotifyActionType.INTENT:
                    ActivityNames.TryNavigate(action.Target(), action.RequestUrl());
                    break;
                case NotifyActionType.REDIRECT_URL:
                    OpenWebLink(action.Target());
                    break;
                case NotifyActionType.PLAYSTORE:
                    try
                    {
                        string target = action.Target();

                        string url = StringTable.GetString3();

                        // An empty target triggers an update check owned by the button's form
                        // instead of opening a store page.
                        if (string.IsNullOrEmpty(target))
                        {
                            UpdateChecker checker = new UpdateChecker(sender.FindForm());
                            checker.CheckForUpdate(false);
                        }
                        else
                        {
                            // A non-empty target is appended to a fixed prefix and passed to
                            // Process.Start; any exception from either branch is swallowed, so a
                            // failed launch leaves the list usable.
                            url = StringTable.xsy() + target;

                            if (!string.IsNullOrEmpty(url))
                            {
                                Process.Start(url);
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                case NotifyActionType.INAPP_URL:
                    OpenWebLink(action.Target());
                    break;
                case NotifyActionType.INFO:
                    ShowInfo(action, sender);
                    break;
                case NotifyActionType.RESTART:
                    System.Windows.Forms.Application.Restart();
                    break;
                case NotifyActionType.SHARE:
                    ShowShareDialog(action);
                    break;
            }
        }

        /// <summary>
        /// Opens the target only when it parses as an absolute http or https URI; anything else,
        /// including relative or other-scheme links, is ignored without feedback.
        /// </summary>
        private static void OpenWebLink(string target)
        {
            Uri uri;
            if (Uri.TryCreate(target, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                Process.Start(uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Shows the share text alongside a copy action, which puts the same text on the clipboard
        /// and closes the dialog.
        /// </summary>
        private void ShowShareDialog(NotificationAction action)
        {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.SMALL);

            dialog.AddLabel(action.Target(), true, ContentAlignment.TopLeft, 0f, 1f, false, StringTable.GetString3());
            dialog.Title = StringTable.xsz();

            dialog.AddCancelButton(StringTable.GetString130());

            dialog.PrependActionButton(StringTable.ucn(), null, (sender, e) =>
            {
                StringHelpers.CopyToClipboard(action.Target());

                dialog.Dismiss();
            }, StringTable.GetString3(), StringTable.GetString3());

            dialog.ShowDialog();
        }

        /// <summary>
        /// Shows stored info content directly when the action carries it; otherwise the target is
        /// treated as a form description and passed to ShowForm.
        /// </summary>
        private void ShowInfo(NotificationAction action, IconButton sender)
        {
            if (action.HasInfo())
            {
                ShowContent(action.InfoValue(), action.InfoType());
            }
            else
            {
                ShowForm(action, sender);
            }
        }

        /// <summary>
        /// Parses the target into form items; when there are no items, the action is submitted
        /// immediately without a dialog.
        /// </summary>
        private void ShowForm(NotificationAction action, IconButton sender)
        {
            ItemParser parser = new ItemParser(action.Target());

            if (parser.HasItems())
            {
                ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.MEDIUM);

                foreach (FormItem item in parser.GetItems())
                {
                    // Each item type maps to one kind of control, registered under the item's name
                    // so its value can be read back; items of any other type are left out of the
                    // dialog.
                    string itemType = item.GetItemType();
                    if (itemType == StringTable.uiw())
                    {
                        dialog.AddLabel(item.GetValue(), true, ContentAlignment.TopLeft, 0f, 1f, true, item.GetName());
                    }
                    else if (itemType == StringTable.tzv())
                    {
                        dialog.AddTextField(item.GetLabel(), 1f, item.GetValue(), true, item.GetName(), null);
                    }
                    else if (itemType == StringTable.xta())
                    {
                        dialog.AddDropDown(item.GetLabel(), item.GetOptions(), 1f, item.GetValue(), true, item.GetName(), null);
                    }
                    else if (itemType == StringTable.xtb())
                    {
                        // The checkbox's initial state comes from converting the item's value to
                        // bool.
                        CheckBox checkBox = new CheckBox() { Font = FontSet.MediumFont, Width = 100, Height = 30, Text = item.GetLabel(), Checked = Convert.ToBoolean(item.GetValue()) };
                        checkBox.ForeColor = Color.Black;

                        dialog.AddControl(checkBox, 1f, true, item.GetName());
                    }
                }

                dialog.Title = StringTable.xtc();

                dialog.AddCancelButton(StringTable.GetString130());

                dialog.PrependActionButton(StringTable.urr(), null, (s, e) =>
                {
                    // On submit, only named items receive the dialog's values, looked up by name,
                    // before the whole parser is sent and the dialog is dismissed.
                    foreach (FormItem item in parser.GetItems())
                    {
                        if (item.HasName())
                        {
                            item.SetValue(dialog.GetValues()[item.GetName()]);
                        }
                    }

                    SubmitForm(action, parser, sender);
                    dialog.Dismiss();
                }, StringTable.GetString3(), StringTable.GetString3());

                dialog.ShowDialog();
            }
            else
            {
                SubmitForm(action, parser, sender);
            }
        }

        /// <summary>
        /// Serializes the items' current values to JSON and disables the button until the fetch
        /// callback re-enables it, which blocks repeat submissions while the request runs.
        /// </summary>
        private void SubmitForm(NotificationAction action, ItemParser parser, IconButton sender)
        {
            string jsonData = JsonConvert.SerializeObject(parser.ToValueMap());

            sender.Enabled = false;
            action.Fetch(jsonData, () =>
            {
                sender.Enabled = true;
                // Info content set on the action takes priority. Otherwise a non-empty response is
                // shown with the type string that ShowContent renders as a label, and with
                // neither, nothing is shown.
                if (action.HasInfo())
                {
                    ShowContent(action.InfoValue(), action.InfoType());
                }
                else if (action.Response().Length > 0)
                {
                    ShowContent(action.Response(), StringTable.tzv());
                }
            });
        }

        /// <summary>
        /// Content whose type matches the text-field type string, ignoring case, is shown as a
        /// label. Any other type is loaded into an embedded browser as document text, sized to the
        /// dialog body, with script errors suppressed.
        /// </summary>
        private void ShowContent(string content, string contentType)
        {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.LARGE);

            if (contentType.Equals(StringTable.tzv(), StringComparison.OrdinalIgnoreCase))
            {
                dialog.AddLabel(content, true, ContentAlignment.TopLeft, 0f, 1f, false, StringTable.GetString3(), Color.Black);
            }
            else
            {
                WebBrowser browser = new WebBrowser() { ScrollBarsEnabled = true, ScriptErrorsSuppressed = true, WebBrowserShortcutsEnabled = false, DocumentText = content, Height = dialog.GetBodyBounds().Height };

                dialog.AddControl(browser, 1f, true, StringTable.GetString3());
            }
            dialog.AddCancelButton(StringTable.GetString10());
            dialog.ShowDialog();
        }

        /// <summary>
        /// Setting panel.Height below raises Resize again; the Tag marker set just before makes
        /// that nested call clear the marker and return instead of laying out a second time.
        /// </summary>
        private void OnPanelResize(Panel panel, Label lblDate, Label lblIsUnRead, Label lblTitle, Label lblBody, List<IconButton> buttons)
        {
            if (panel.Tag != null && panel.Tag.ToString().Equals(StringTable.xwb()))
            {
                panel.Tag = null;
                return;
            }

            int width = panel.ClientSize.Width;

            // Reserves 100 pixels plus Spacing on the right for the date; with a width of 400 and
            // a title left edge of 52, the title gets 242 pixels and the date moves to x = 288.
            lblTitle.Width = width - 100 - Spacing - lblTitle.Left;

            // Capping the body at the title width makes its auto-size wrap the text, so the body's
            // height, and with it the panel's, depends on the new width.
            lblBody.MaximumSize = new Size(lblTitle.Width, 0);

            lblDate.Left = width - 100 - 12;

            int height = lblBody.Bottom + Spacing;

            // All buttons share one row, so the loop leaves height at the bottom of that row plus
            // Spacing; without buttons, the body's bottom decides the height.
            foreach (Control button in buttons)
            {
                button.Top = lblBody.Bottom + Spacing;
                height = button.Bottom + Spacing;
            }
            panel.Tag = StringTable.xwb();
            panel.Height = height;

            // Centers the badge vertically on the body and pins it Spacing pixels from the right
            // edge.
            int badgeTop = (lblBody.Height - lblIsUnRead.Height) / 2 + lblBody.Top;

            lblIsUnRead.Left = width - Spacing - lblIsUnRead.Width;
            lblIsUnRead.Top = badgeTop;
            panel.Tag = null;
        }

        /// <summary>
        /// Replaces the list, updates the unread set, then calls NotifyChanged.
        /// </summary>
        public void SetNotifications(List<NotifyTable> items)
        {
            notifications = items;

            CollectUnread();

            NotifyChanged();
        }

        /// <summary>
        /// Collects ids only while the set is empty. Once any unread ids are held, later lists add
        /// none, and ids already held keep their badge even if those items are now read.
        /// </summary>
        private void CollectUnread()
        {
            if (unreadIds.Count == 0)
            {
                foreach (NotifyTable item in notifications)
                {
                    if (!item.IsRead())
                    {
                        unreadIds.Add(item.Id);
                    }
                }
            }
        }
    }
}
