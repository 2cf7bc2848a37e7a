/*
 * Fills a panel with a header holding refresh and clear buttons above a paged notification list.
 * Loading does two things at once: it asks NotificationStore for the stored notifications, which
 * arrive in ShowNotifications, and it uploads pending records through ApiClient. A loading entry
 * in the sidebar and a disabled refresh button remain until that upload answers. Showing the list
 * marks every unread notification as read and passes those back to the store, and an empty list
 * replaces the pager with a centred message.
 */
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using Practice.Views;
using NiceViews;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Admissions
{
    class NotificationPanel
    {
        public Panel Container;
        private Button refreshButton, clearButton;
        private Label emptyLabel;
        public TopBar Host;

        private PageNavigator pager;
        private NotificationMapper mapper;
        /// <summary>
        /// margin starts at 5 and drives all header spacing; Initialize reads width and height from
        /// the container only once, so later resizing does not move the buttons.
        /// </summary>
        private int width, height, itemWidth, margin = 5;
        private bool isLoading;
        /// <summary>
        /// Only this constructor sets Host and the title, so SetContent needs a panel built this
        /// way.
        /// </summary>
        public NotificationPanel(TopBar topBar) {
            Host = topBar;
            topBar.Title.Text = StringTable.vxe();
            Initialize(topBar.ContentControl as Panel);
            topBar.RightActivated += (sender, args) => {
                NotificationStore.idi(StringTable.vxe());
            };
        }

        public NotificationPanel(Panel panel) {
            Initialize(panel);
        }
        /// <summary>
        /// Container, width and height must be set before BuildLayout reads them, and BuildLayout
        /// must run before LoadNotifications, which uses refreshButton.
        /// </summary>
        private void Initialize(Panel x) {
            Container = x;
            width = Container.Width;
            height = Container.Height;
            BuildLayout();
            LoadNotifications();
        }

        public void BuildLayout() {
            #region Outer Layout
            var header = new Panel() {
                Width = width,
                BackColor = Theme.SecondaryColor,
                ForeColor = Theme.SecondaryShade,
            };
            refreshButton = ControlFactory.CreateButton(StringTable.GetString3(), 30, 30, 0, 0);
            refreshButton.Image = ImageExtensions.ApplyColorOverlay(ImageExtensions.ResizeImage(ZenteVia.Properties.Resources.update, new Size(20, 20), true), Theme.BackgroundShade);
            refreshButton.ImageAlign = ContentAlignment.MiddleCenter;
            // The buttons are placed from the right edge: with a width of 400, the refresh button
            // sits at 350 and the clear button at 300.
            refreshButton.Left = width - (4 * margin) - refreshButton.Width;
            refreshButton.Top = margin;
            refreshButton.Click += OnRefreshClick;

            clearButton = ControlFactory.CreateButton(StringTable.GetString3(), 30, 30, 0, 0);
            clearButton.Image = ImageExtensions.ApplyColorOverlay(ImageExtensions.ResizeImage(ZenteVia.Properties.Resources.delete_bin, new Size(20, 20), true), Theme.BackgroundShade);
            clearButton.ImageAlign = ContentAlignment.MiddleCenter;
            clearButton.Left = refreshButton.Left - (4 * margin) - clearButton.Width;
            clearButton.BackColor = Theme.ButtonColor;
            clearButton.Top = margin;
            clearButton.Click += OnClearClick;

            emptyLabel = ControlFactory.CreateLabel(StringTable.vxf(), (height - 60) / 2, 10, 0, 0, FontSet.LargeBoldFont);
            emptyLabel.Width = width - 20;
            emptyLabel.TextAlign = ContentAlignment.MiddleCenter;
            emptyLabel.Height = 60;
            emptyLabel.Font = new Font(FontSet.MediumBoldFont.FontFamily, 30, FontStyle.Bold);
            emptyLabel.ForeColor = Color.Gray;

            header.Controls.Add(refreshButton);
            header.Controls.Add(clearButton);
            // The header's height is the button's bottom, plus the same top gap again, plus 4: 35
            // + 5 + 4 = 44 pixels.
            header.Height = refreshButton.Bottom + refreshButton.Top + 4;
            #endregion

            pager = new PageNavigator() {
                Width = width,
                BackColor = Theme.WhiteColor,
                ForeColor = Theme.DarkPanelColor,
            };

            itemWidth = width - (8 * margin);
            Container.Controls.Add(header);
            // The pager is added after the header, so it is the container's last child when
            // StretchLastChildHeight runs.
            Container.Controls.Add(pager);
            pager.Top = header.Bottom;
            mapper = new NotificationMapper();
            pager.DataSource = mapper;

            ControlLayoutHelpers.StretchLastChildHeight(Container, null);
            NotificationStore.idi(StringTable.vxe(), OnNotificationsChanged);
        }

        private void OnRefreshClick(object sender, EventArgs args) {
            LoadNotifications();
        }

        private void OnClearClick(object sender, EventArgs args) {
            ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.MEDIUM);
            dialog.AddLabel(StringTable.vxg(), false, System.Drawing.ContentAlignment.MiddleCenter, 1, 1, false, StringTable.GetString3(), Color.Black);
            dialog.AddTextField(StringTable.vxh());
            dialog.AddCancelButton(StringTable.GetString130());
            // The cast to Action selects the idh overload that takes a plain callback rather than
            // the list handler used by RequestNotifications; the dialog is dismissed only after
            // that call returns.
            dialog.PrependActionButton(StringTable.urr(), null, (buttonSender, buttonArgs) => {
                NotificationStore.idh((Action)null);
                dialog.Dismiss();
            }, StringTable.GetString3(), StringTable.GetString3());
            dialog.ShowDialog();
        }

        private void RequestNotifications() {
            NotificationStore.idh(ShowNotifications);
        }

        private void ShowEmptyState() {
            pager.Visible = false;
            Container.Controls.Add(emptyLabel);
        }

        private void LoadNotifications() {
            // The flag drops clicks while a load is running; only the upload callback clears it,
            // so if that callback never arrives, refresh stays disabled.
            if (isLoading) {
                return;
            }
            isLoading = true;
            var loadingItem = SidebarManager.Instance().AddItem(StringTable.vxi(), ZenteVia.Properties.Resources.notification, Lib.ItemAlignment.Center, null);
            refreshButton.Enabled = false;
            RequestNotifications();
            ApiClient client = new ApiClient();
            client.UploadPendingRecords((response) => {
                isLoading = false;
                SidebarManager.Instance().RemoveItem(loadingItem);
                if (refreshButton != null) {
                    refreshButton.Enabled = true;
                }
                // The failure popup appears only while the panel is visible, so a failed upload
                // after the user navigates away stays silent.
                if (Container != null && Container.Visible && !response.IsSuccess()) {
                    var popup = new PopupDialog(null);
                    popup.ShowMessage(StringTable.xsx(), StringTable.vxe(), StringTable.wea(), null, null, null, null, null);
                }
            });
        }
        public void SetContent(AnimationBase content = null) {
            Host.Close(content);
        }
        private void OnNotificationsChanged() {
            RequestNotifications();
        }
        private void ShowNotifications(List<ZenteVia.NotifyTable> notifications) {
            mapper.SetNotifications(notifications);
            var unread = new List<ZenteVia.NotifyTable>();
            // Each unread item is set to read in memory and collected, and only those items are
            // passed to NotificationStore.idi; already read items are left out.
            foreach (var i in notifications) {
                if (i.IsRead()) {
                    continue;
                }
                i.Read = 1;
                unread.Add(i);
            }

            if (unread.Count > 0) {
                NotificationStore.idi(unread, null);
            }

            if (notifications.Count > 0) {
                // Setting Parent to null detaches the label added by ShowEmptyState, so the pager
                // can take its place when notifications appear after an empty load.
                emptyLabel.Parent = null;
                pager.Visible = true;
            } else {
                ShowEmptyState();
            }
        }
    }
}
