using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using App;
using App.Controls;
using App.Editors;
using App.Navigation;
using Admissions;
using Dialogs;

namespace Chat {

	class CheckoutForm {
		private int headerHeight = 40; // INITIAL height of tab header panel.
		private int inputWidth = 270; // Width of control inputs
		Padding pad4_10_0 = new Padding(4, 10, 4, 0); // used as margin where padding is spacing between control border edge and user content
		Padding pad4 = new Padding(4);

		public TopBar HostView;
		public Control HostControl; // reference to real root panel used as control space
		private int panelWidth; // width of subpanel
		private int panelHeight; // height of subpanel
		// Controls below edited as needed within InitializeHost()
		private TabStrip mainTabs; // upper tab panel
		private TabStrip paymentTabs; // buy credit payment type tabs
		private Panel tabContent; // container for tab child panels
		private Control buyActionTab; // container for buy actions [key purchase] (tab1)
		private Control useKeyTab; // container for use generation [generate key] (tab2)
		private Control buyCreditsTab; // container for buy credits child tab (tab3)
		private Panel paymentContent; // container for buy credits  [payment type panels] (child of tab3)
		private Control cardPanel; // (pan) credit card, child of (tab3) intermediate container
		private Control bankPanel; // (pan) bank account (tab3)
		private Control cashPanel; // (pan) cash sale (tab3)
		private Label cashNotice; // cash success notice (child of tab3)
		private Label termsLabel; // terms & conditions
		private IconButton generateButton; // use generation (tab2) (on button)
		private IconButton cardButton; // make credcard (tab3, pan1) (on button)
		private IconButton cashButton; // make cashsale (tab3, pan3) (on button)
		private TextBox productKeyBox; // tab1, product key text
		private TextBox activationKeyBox; // tab2, activation key text
		private BackgroundWorker worker; // run thread actions via lookups requiring communication

		// ctor passed Form object used to generate Transaction gui
		public CheckoutForm(Form x) {
			int wid = 1000;
			int hei = 550;
			Form frm = new Form() {
				Width = wid,
				Height = hei,
				FormBorderStyle = FormBorderStyle.FixedSingle,
				ShowIcon = true,
				MaximizeBox = false,
				MinimizeBox = false,
				ShowInTaskbar = true,
				StartPosition = FormStartPosition.CenterScreen,
				BackColor = Color.White,
				Icon = AppState.AppIcon
			};

			Panel pan = new Panel() {// top header panel
				Width = wid,
				Height = headerHeight, // 40
				BackColor = Theme.BackgroundColor
			};
			Label lab = new Label() {
				Font = FontSet.MediumBoldFont,
				Text = StringTable.voi(),
				ForeColor = Theme.BackgroundShade,
				Dock = DockStyle.Fill,
				TextAlign = ContentAlignment.MiddleCenter
			};
			pan.Controls.Add(lab);

			Panel pan2 = new Panel() {
				Top = headerHeight,
				Left = 0,
				Width = wid,
				Height = hei - headerHeight,
				BackColor = Color.White
			};
			frm.Controls.Add(pan);
			frm.Controls.Add(pan2);
			InitializeHost(pan2);
			// ShowDialog blocks, so this constructor does not return until the window is closed.
			frm.ShowDialog(x);
		}

		// ctor passed host view used to generate Transaction gui
		public CheckoutForm(TopBar x) {
			HostView = x;
			x.Title.Text = StringTable.voi();
			InitializeHost(x.ContentControl);
		}

		// ctor passed Panel object used as control space
		public CheckoutForm(Panel x) {
			InitializeHost(x);
		}

		// passed Control; Create SubPanel for buttons and one for subpanel selections
		public void InitializeHost(Control x) {

			HostControl = x;
			HostControl.BackColor = Theme.WhiteColor;
			panelWidth = HostControl.Width;
			panelHeight = HostControl.Height;
			worker = new BackgroundWorker();
			worker.DoWork += new DoWorkEventHandler(DoWorkHandler);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(WorkCompletedHandler);

			// tabContent sits below the tab strip. For the form constructor, the host is 550 - 40
			// = 510 high, so this gives 470.
			tabContent = new Panel() {// container for child subpanels
				Width = panelWidth,
				Height = panelHeight - headerHeight,
				Top = headerHeight
			};

			// The payment panels must exist before MakeBuyCreTab runs. Its SelectTab(0) raises
			// OnPaymentTabChanged, which adds cardPanel, bankPanel or cashPanel to paymentContent
			// straight away.
			if (AppState.AllowCardPay) { // [Credit Card Tab]
				cardPanel = MakeCardTab();
			}
			if (AppState.AllowBankPay) { // [Bank Account Tab]
				bankPanel = MakeBankTab();
			}
			if (AppState.AllowSalesPointPay) { // [Cash Payment Tab]
				cashPanel = MakeCashTab();
			}
			// activationKeyBox is created only in MakeUseTab, that is, only when AllowPin is set.
			// CheckProductKey reads it only under the same flag.
			buyActionTab = MakeBuyActTab(); // [Buy Action tab]
			if (AppState.AllowPin) { // [Use Activation Key Tab]
				useKeyTab = MakeUseTab();
			}
			buyCreditsTab = MakeBuyCreTab(); // Buy Credit tab
			// Height 0 in MaximumSize leaves the height unlimited, so only the width wraps. For a
			// 1000-wide host the text wraps at 800.
			termsLabel = new Label() {// Terms & Conditions message
				AutoSize = true,
				MaximumSize = new Size(panelWidth * 4 / 5, 0),
				Text = AppState.ApplyPlaceholders(UiStrings.ProviderLabel),
				Font = FontSet.MediumFont
			};

			// main tab header panel
			mainTabs = new TabStrip(panelWidth, headerHeight, Theme.BackgroundColor, Color.White, FontSet.MediumBoldFont, 1, TabStrip.TabStyle.BACKGROUND, Color.WhiteSmoke, Theme.DarkGrayShade, false); // header width, height, headerBackColor, headerForeColor, font, borderSize, tabType, tabBackColor, closeReqColor, closeReq)
			mainTabs.AddTab(StringTable.voj(), new EventHandler(OnMainTabChanged), 0, ZenteVia.Properties.Resources.key); // always present
			if (AppState.AllowPin) {
				mainTabs.AddTab(StringTable.vok(), new EventHandler(OnMainTabChanged), 0, ZenteVia.Properties.Resources.pin);
			}
			if (AppState.AllowBuy) {
				mainTabs.AddTab(StringTable.vol(), new EventHandler(OnMainTabChanged), 0, ZenteVia.Properties.Resources.buy);
			}
			mainTabs.AddTab(StringTable.vom(), new EventHandler(OnMainTabChanged), 0, ZenteVia.Properties.Resources.terms); // always present

			// The strip's container is added before tabContent. tabContent's Top of headerHeight
			// keeps it from overlapping the strip.
			HostControl.Controls.Add(mainTabs.Container); // panel with wid, ht, tabType
			HostControl.Controls.Add(tabContent); // panel

			// Selecting raises OnMainTabChanged, which puts the first tab's panel into tabContent.
			// Before this call tabContent is empty.
			mainTabs.SelectTab(0); // force open on tab 1
		}
		// passed the control passed to event and subsequent controls; add appropriate tab panel to
		// contained panel, clear gui bounds as necessary
		private void OnMainTabChanged(object x, EventArgs y) {
			// Tabs are matched by their Key against the same string table calls used when they
			// were added. A key matching no case leaves tabContent empty.
			TabItem ctrl = x as TabItem;
			// Cleared panels are only detached. The same instances are added back on each tab
			// switch.
			tabContent.Controls.Clear();
			switch (ctrl.Key) {
				case string txt when txt == StringTable.voj():
					tabContent.Controls.Add(buyActionTab);
					break;
				case string txt when txt == StringTable.vok():
					tabContent.Controls.Add(useKeyTab);
					break;
				case string txt when txt == StringTable.vol():
					tabContent.Controls.Add(buyCreditsTab);
					// This returns instead of breaking, so the centering below is skipped. The buy
					// credits panel is already sized to fill tabContent and placed at 0,0.
					return;
				case string txt when txt == StringTable.vom():
					tabContent.Controls.Add(termsLabel);
					break;
			}
			ControlLayoutHelpers.CenterFirstChildHorizontally(tabContent, null);
			ControlLayoutHelpers.CenterFirstChildVertically(tabContent, null);
		}

		// 1.[TAB1] produce desired BUY ACTION gui 
		private Control MakeBuyActTab() {
			FlowLayoutPanel cover = new FlowLayoutPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.TopDown
			};
			// gui objects
			Label lab0 = new Label() {
				Font = FontSet.MediumFont,
				Text = StringTable.von(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			productKeyBox = new TextBox() {
				Width = inputWidth,
				Font = FontSet.MediumFont,
				Margin = pad4
			};
			IconButton label11 = ControlFactory.CreateClickableLabel(StringTable.uxp(), 0, 40, 0, 0, default(Color?), null);
			label11.Margin = pad4;
			label11.Width = inputWidth;
			label11.Click += new EventHandler(OnCheckKeyClick);
			LinkLabel lab111 = new LinkLabel() {
				Font = FontSet.MediumFont,
				Text = StringTable.voo(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			lab111.Click += new EventHandler(OnWhereKeysClick);
			cover.Controls.Add(lab0);
			cover.Controls.Add(productKeyBox);
			cover.Controls.Add(label11);
			cover.Controls.Add(lab111);
			return cover;
		}
		// call used to check passed key
		private void CheckProductKey(string str) {
			// Keys are compared trimmed and upper-cased, so " abc " and "ABC" are checked the same
			// way.
			str = str.Trim().ToUpper(); // normalize key typography
			PopupDialog gen = new PopupDialog(null) {
				Owner = HostControl.FindForm()
			}; // for possible gui display
			// A 10-character key is an activation key, not a product key. It is moved to the
			// activation tab instead of being activated. Index 1 is that tab only because the
			// AllowPin tab is added second, and the same flag is tested here.
			if (AppState.AllowPin && App.Navigation.DeviceInfo.IsValidKey10(str)) {
				mainTabs.SelectTab(1); // proceed to use generation screen
				activationKeyBox.Text = str;
				return;
			}
			// if key not of proper syntax cancel check
			if (!App.Navigation.DeviceInfo.IsValidKey12(str)) {
				string txt = StringTable.vop();
				gen.ShowMessage(txt, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
				return;
			}
			// try to activate key
			if (ActivationKey.TryActivate(str)) {
				AppState.StoredKey = str; // remember product key for future runs
				// StoredKey is set first, so the registered flag reflects the key just saved.
				AppState.IsRegistered = (AppState.StoredKey == ActivationKey.ValidKey);
				ApiClient dls0 = new ApiClient();
				dls0.UploadPendingRecords(null);
				gen.ShowMessage(AppState.ApplyPlaceholders(StringTable.vor()), StringTable.vos(), StringTable.vot()
					, StringTable.vou(), delegate (object evt, EventArgs arg) {
						// The restart lets the whole app start again with the new registration
						// state. Closing the dialog without this button leaves the current session
						// unregistered in memory.
						Application.Restart();
					}, null, null, null);
				return;
			}
			// else invalid prod key
			gen.ShowMessage(StringTable.vov(), StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
			return;
		}

		// 2.[TAB2]
		private Control MakeUseTab() {
			KeyEntryHandlers keysupp = new KeyEntryHandlers() { // handler class to access parent comp
				Parent = this
			};
			FlowLayoutPanel cover = new FlowLayoutPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.TopDown
			};
			// gui objects
			Label lab0 = new Label() {
				Font = FontSet.MediumFont,
				Text = string.Format(StringTable.vow(), 10),
				AutoSize = true,
				Margin = pad4_10_0
			};
			activationKeyBox = new TextBox() {
				Width = inputWidth,
				Font = FontSet.MediumFont,
				Margin = pad4
			};

			Label lab0b = new Label() {
				Font = FontSet.MediumFont,
				Text = StringTable.vox(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			keysupp.PhoneBox = new TextBox() {
				Width = inputWidth,
				Font = FontSet.MediumFont,
				Margin = pad4,
				Text = UserRepository.GetCurrentUser().Phone
			};

			Label lab1 = new Label() {
				Font = FontSet.MediumFont,
				Text = StringTable.voy(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			keysupp.CountryBox = ControlFactory.CreateComboBox(inputWidth, 0, 0, FontSet.MediumFont);
			keysupp.CountryBox.Items.AddRange(StringTable.voz().Split(','));
			keysupp.CountryBox.Margin = pad4;
			keysupp.CountryBox.SelectedIndex = 1; // default number of credits
			generateButton = ControlFactory.CreateClickableLabel(StringTable.urr(), 0, 40, 0, 0, default(Color?), null);
			generateButton.Margin = pad4_10_0;
			generateButton.Width = inputWidth;
			generateButton.Click += new EventHandler(keysupp.OnKeySubmit);

			LinkLabel lab2 = new LinkLabel() {
				Font = FontSet.MediumFont,
				Text = StringTable.vpa(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			lab2.Click += new EventHandler(keysupp.OnKeyHelpClick);

			cover.Controls.Add(lab0);
			cover.Controls.Add(activationKeyBox);
			cover.Controls.Add(lab0b);
			cover.Controls.Add(keysupp.PhoneBox);
			cover.Controls.Add(lab1);
			cover.Controls.Add(keysupp.CountryBox);
			cover.Controls.Add(generateButton);
			cover.Controls.Add(lab2);
			return cover;
		}

		// 3.[TAB3]
		private Panel MakeBuyCreTab() { // buy credit
			Panel pan1 = new Panel() {
				Width = panelWidth,
				Height = panelHeight - headerHeight,
				Left = 0,
				Top = 0
			};
			int objPadLef = 250; // construct LHS panel buttons
			paymentTabs = new TabStrip(objPadLef, pan1.Height, Color.White, Theme.DarkGrayShade, FontSet.MediumBoldFont, 1, TabStrip.TabStyle.BACKGROUND, Color.WhiteSmoke, Theme.DarkGrayShade, true) {
				BaseColor = Theme.PanelBaseColor
			};
			int objPadLef2 = 50;

			if (AppState.AllowCardPay) {
				paymentTabs.AddTab(StringTable.vpb(), new EventHandler(OnPaymentTabChanged), objPadLef2, ZenteVia.Properties.Resources.credit_card);
			}
			if (AppState.AllowBankPay) {
				paymentTabs.AddTab(StringTable.vpc(), new EventHandler(OnPaymentTabChanged), objPadLef2, ZenteVia.Properties.Resources.bank_transfer);
			}
			if (AppState.AllowSalesPointPay) {
				paymentTabs.AddTab(StringTable.vpd(), new EventHandler(OnPaymentTabChanged), objPadLef2, ZenteVia.Properties.Resources.store);
			}
			pan1.Controls.Add(paymentTabs.Container);

			// The payment panel takes what is left beside the 250-wide tab column. For a 1000-wide
			// host that is 750.
			paymentContent = new Panel() {
				Width = panelWidth - objPadLef, // subtract left panel width
				Height = pan1.Height,
				Left = objPadLef,
				Top = 0
			};
			pan1.Controls.Add(paymentContent);
			// force open on tab 1 -> load panel 1 items on paymentContent panel
			if (paymentTabs.TabCount > 0) {
				paymentTabs.SelectTab(0);
			}

			return pan1;
		}

		// 4.[TAB3, PAN1] MAKE CARD PAYMENT GUI as occupant of changeable panel [paymentContent]
		private Control MakeCardTab() { // card tab
			ContactFormHandlers cardsupp = new ContactFormHandlers() { // handler class to access parent comp
				Owner = this
			};
			// With inputWidth 270 this is 270 * 3 / 2 = 405.
			int lef = inputWidth * 3 / 2; // Width of Name Box
			FlowLayoutPanel tabCover = new FlowLayoutPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.TopDown
			};
			Label lab1 = new Label() {
				AutoSize = true,
				Font = FontSet.MediumFont,
				BackColor = Theme.PanelBaseColor,
				ForeColor = Color.White,
				Padding = new Padding(4),
				MaximumSize = new Size(lef, 0),
				Text = StringTable.vpe(),
				Margin = pad4_10_0
			};
			DualBar priceBar = new DualBar() { // message box
				Font = FontSet.MediumBoldFont
			};
			priceBar.LeftText = StringTable.vcq();
			priceBar.RightText = AppState.FormatLocalPrice();
			priceBar.LeftColor = Theme.BackgroundColor;
			priceBar.LeftBorderColor = Theme.BackgroundShade;
			priceBar.RightColor = Color.WhiteSmoke;
			priceBar.RightBorderColor = Color.Black;
			priceBar.Width = lef;
			priceBar.Height = 30;
			priceBar.Margin = pad4_10_0;

			TextInputPanel emailField = FieldFactory.CreateNumberField(StringTable.vke(), lef, 80, 4);
			emailField.Margin = pad4;
			cardsupp.EmailBox = emailField.GetTextBox();
			cardsupp.EmailBox.Text = UserRepository.GetCurrentUser().Email;
			TextInputPanel infoField = FieldFactory.CreateNumberField(StringTable.vpf(), lef, 80, 4);
			infoField.Margin = pad4;
			cardsupp.PhoneNumberBox = infoField.GetTextBox();
			cardButton = ControlFactory.CreateClickableLabel(StringTable.urr(), 0, 40, 0, 0, default(Color?), null);
			cardButton.Margin = pad4;
			cardButton.Width = lef;
			cardButton.Click += new EventHandler(cardsupp.OnContactSubmit);
			LinkLabel lab2 = new LinkLabel() {
				Font = FontSet.MediumFont,
				Text = StringTable.vpg(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			lab2.Click += new EventHandler(cardsupp.OnContactHelpClick);
			LinkLabel lab3 = new LinkLabel() {
				Font = FontSet.MediumFont,
				Text = StringTable.vph(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			lab3.Click += new EventHandler(cardsupp.OnContactTabClick);
			tabCover.Controls.Add(lab1);
			tabCover.Controls.Add(priceBar);
			tabCover.Controls.Add(emailField);
			tabCover.Controls.Add(infoField);
			tabCover.Controls.Add(cardButton);
			tabCover.Controls.Add(lab2);
			tabCover.Controls.Add(lab3);
			return tabCover;
		}

		// 5.[TAB3, PAN2] MAKE BANK PAYMENT GUI as occupant of changeable panel [paymentContent]
		private Control MakeBankTab() { // bank tab
			CardPaymentHandlers banksupp = new CardPaymentHandlers() { // handler class to access parent comp
				Owner = this
			};
			FlowLayoutPanel tabCover = new FlowLayoutPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.LeftToRight
			};
			// left sequence
			int objWid = 380;
			int objWid1 = 1;
			// For a host 510 high this is 510 - 40 - 40 = 430.
			int objHgt = panelHeight - headerHeight - 40;
			Padding objMarg = new Padding(4);
			Panel pan11 = new Panel() { // left panel of left panel
				Width = objWid,
				Height = objHgt,
				Margin = objMarg,
				AutoScroll = true
			};
			Label lab11 = new Label() { // instruction label in left panel
				Font = FontSet.MediumFont,
				Text = AppState.SmsNumberList,
				Margin = new Padding(0),
				MaximumSize = new Size(objWid - 20, 0),
				AutoSize = true
			};
			Label lab12 = new Label() { // default transfer info
				Font = FontSet.MediumFont,
				Text = AppState.ApplyPlaceholders(StringTable.vpi()),
				Margin = new Padding(0),
				MaximumSize = new Size(objWid - 20, 0),
				AutoSize = true,
				BackColor = Theme.ButtonColor,
				ForeColor = Color.White,
				Padding = new Padding(8)
			};
			pan11.Controls.Add(lab11);
			pan11.Controls.Add(lab12);
			// The Top is set after both labels are added, so it uses lab11's auto-sized height,
			// whatever length the runtime text has.
			lab12.Top = lab11.Bottom + 10; // let bottom add if text is larger at runtime
			// border between left panels
			Label borderLbl = new Label() { // changable border label
				Width = objWid1,
				Height = objHgt,
				Margin = objMarg,
				BackColor = Color.DarkGray
			};
			// right sequence in center
			FlowLayoutPanel cent12 = new WrapPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.TopDown,
				Margin = objMarg
			};
			DualBar priceBar = new DualBar() { // message box
				Font = FontSet.MediumBoldFont
			};
			priceBar.LeftText = StringTable.vcq();
			priceBar.RightText = AppState.FormatLocalPrice();
			priceBar.LeftColor = Theme.BackgroundColor;
			priceBar.LeftBorderColor = Theme.BackgroundShade;
			priceBar.RightColor = Color.WhiteSmoke;
			priceBar.RightBorderColor = Color.Black;
			priceBar.Width = inputWidth;
			priceBar.Height = 30;
			priceBar.Margin = pad4_10_0;
			Label lab21 = new Label() {
				Text = StringTable.vpj(),
				Font = FontSet.MediumFont,
				AutoSize = true,
				Margin = pad4_10_0
			};
			banksupp.CardCountryBox = ControlFactory.CreateComboBox(inputWidth, 0, 0, FontSet.MediumFont);
			banksupp.CardCountryBox.Items.AddRange(StringTable.vpk().Split(','));
			banksupp.CardCountryBox.Margin = pad4;

			Label lab22 = new Label() {
				Text = StringTable.vpl(),
				Font = FontSet.MediumFont,
				AutoSize = true,
				Margin = pad4_10_0
			};
			banksupp.CardAddressBox = new TextBox() {
				Width = inputWidth,
				Font = FontSet.MediumFont,
				Margin = pad4
			};
			Label lab23 = new Label() {
				Text = StringTable.vpm(),
				Font = FontSet.MediumFont,
				AutoSize = true,
				Margin = pad4_10_0
			};
			banksupp.CardRegionBox = ControlFactory.CreateComboBox(inputWidth, 0, 0, null);
			banksupp.CardRegionBox.Margin = pad4;
			banksupp.CardRegionBox.Items.AddRange(AppState.SmsSenderNumbers.ToArray());

			IconButton label11 = ControlFactory.CreateClickableLabel(StringTable.urr(), 0, 40, 0, 0, default(Color?), null);
			label11.Margin = pad4_10_0;
			label11.Width = inputWidth;
			label11.Click += new EventHandler(banksupp.OnCardSubmit);
			LinkLabel lab24 = new LinkLabel() {
				Font = FontSet.MediumFont,
				Text = StringTable.vpn(),
				AutoSize = true,
				Margin = pad4_10_0
			};
			lab24.Click += new EventHandler(banksupp.OnCardHelpClick);

			cent12.Controls.Add(priceBar);
			cent12.Controls.Add(lab21);
			cent12.Controls.Add(banksupp.CardCountryBox);
			cent12.Controls.Add(lab22);
			cent12.Controls.Add(banksupp.CardAddressBox);
			cent12.Controls.Add(lab23);
			cent12.Controls.Add(banksupp.CardRegionBox);
			cent12.Controls.Add(label11);
			cent12.Controls.Add(lab24);
			tabCover.Controls.Add(pan11);
			tabCover.Controls.Add(borderLbl);
			tabCover.Controls.Add(cent12);
			return tabCover;
		}
		// 6.[TAB3, PAN3] MAKE CASH PAYMENT GUI as occupant of changeable panel [paymentContent]
		private Control MakeCashTab() { // cash tab
			BankTransferHandlers casysupp = new BankTransferHandlers() { // handler class to access parent comp
				Owner = this
			};
			FlowLayoutPanel tabCover = new FlowLayoutPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.LeftToRight
			};
			// left sequence
			int objWid = 280;
			int objWid1 = 1;
			// For a host 510 high this is 510 - 40 - 50 = 420.
			int objHgt = panelHeight - headerHeight - 50;
			Padding objMarg = new Padding(4);
			cashNotice = new Label() { // payment notice
				Font = FontSet.MediumFont,
				Text = StringTable.GetString3(),
				Width = objWid,
				Height = objHgt,
				Margin = objMarg,
				AutoSize = false
			};
			// border between left panels
			Label borderLbl = new Label() { // changable border label
				Width = objWid1,
				Height = objHgt,
				Margin = objMarg,
				BackColor = Color.DarkGray
			};
			// right sequence
			FlowLayoutPanel tabset = new WrapPanel() {
				AutoSize = true,
				AutoSizeMode = AutoSizeMode.GrowAndShrink,
				FlowDirection = FlowDirection.TopDown,
				Margin = objMarg
			};
			DualBar priceBar = new DualBar() { // message box
				Font = FontSet.MediumBoldFont
			};
			priceBar.LeftText = StringTable.vcq();
			priceBar.RightText = AppState.FormatLocalPrice();
			priceBar.LeftColor = Theme.BackgroundColor;
			priceBar.LeftBorderColor = Theme.BackgroundShade;
			priceBar.RightColor = Color.WhiteSmoke;
			priceBar.RightBorderColor = Color.Black;
			priceBar.Width = inputWidth;
			priceBar.Height = 30;
			priceBar.Margin = pad4_10_0;
			Label lab21 = new Label() {
				Text = StringTable.vpo(),
				Font = FontSet.MediumFont,
				AutoSize = true,
				Margin = pad4_10_0
			};
			casysupp.BankCountryBox = ControlFactory.CreateComboBox(inputWidth, 0, 0, FontSet.MediumFont);
			casysupp.BankCountryBox.Items.AddRange(StringHelpers.SplitConfiguredList());
			casysupp.BankCountryBox.Margin = pad4;
			Label lab22 = new Label() {
				Text = StringTable.vpp(),
				Font = FontSet.MediumFont,
				AutoSize = true,
				Margin = pad4_10_0
			};
			casysupp.BankAccountBox = new TextBox() {
				Width = inputWidth,
				Font = FontSet.MediumFont,
				Margin = pad4
			};
			cashButton = ControlFactory.CreateClickableLabel(StringTable.urr(), 0, 40, 0, 0, default(Color?), null);
			cashButton.Margin = pad4;
			cashButton.Width = inputWidth;
			cashButton.Click += new EventHandler(casysupp.OnBankSubmit);
			tabset.Controls.Add(priceBar);
			tabset.Controls.Add(lab21);
			tabset.Controls.Add(casysupp.BankCountryBox);
			tabset.Controls.Add(lab22);
			tabset.Controls.Add(casysupp.BankAccountBox);
			tabset.Controls.Add(cashButton);
			// In a LeftToRight flow the first child added is placed leftmost. So tabset comes
			// first, then the border, then the notice.
			tabCover.Controls.Add(tabset); // to the right
			tabCover.Controls.Add(borderLbl);
			tabCover.Controls.Add(cashNotice); // to the left
			return tabCover;
		}

		// display selected payment panel on paymentContent panel
		public void OnPaymentTabChanged(object x, EventArgs y) { // show desired panel on paymentContent panel
			TabItem ctrl = x as TabItem;
			// Clearing detaches the previous payment panel without disposing it, so each panel is
			// reused when its tab is picked again.
			paymentContent.Controls.Clear();
			switch (ctrl.Key) {
				case string txt when txt == StringTable.vpb():
					paymentContent.Controls.Add(cardPanel);
					break;
				case string txt when txt == StringTable.vpc():
					paymentContent.Controls.Add(bankPanel);
					break;
				case string txt when txt == StringTable.vpd():
					paymentContent.Controls.Add(cashPanel);
					break;
			}
			ControlLayoutHelpers.CenterFirstChildVertically(paymentContent, null);
			ControlLayoutHelpers.CenterFirstChildHorizontally(paymentContent, null);
		}

		// NOTIFY OUTCOME OF LONG-RUNNING FUNCTION
		// 7.[WorkCompletedHandler]
		private void WorkCompletedHandler(object sender, RunWorkerCompletedEventArgs e) {
			if (e.Error != null) { // job failed, so e.Result cannot be read
				if (generateButton != null) { generateButton.Text = StringTable.urr(); generateButton.Enabled = true; }
				if (cardButton != null) { cardButton.Text = StringTable.urr(); cardButton.Enabled = true; }
				if (cashButton != null) { cashButton.Text = StringTable.urr(); cashButton.Enabled = true; }
				new PopupDialog(null) {
					Owner = HostControl.FindForm()
				}.ShowMessage(e.Error.Message, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
				return;
			}
			// One worker serves three kinds of job, so the completed handler tells them apart by
			// the runtime type of e.Result. DoWorkHandler always sets e.Result to the argument
			// object it was given. A new job type needs a branch in both handlers.
			if (e.Result.GetType().Equals(typeof(SearchRequest))) { // key check returned
				SearchRequest bksupp = e.Result as SearchRequest;
				generateButton.Text = StringTable.urr();
				generateButton.Enabled = true;
				if (!bksupp.isFound) {
					new PopupDialog(null) {
						Owner = HostControl.FindForm()
					}.ShowMessage(bksupp.statusMessage, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
					return;
				}
				// A found search result is passed to CheckProductKey, which applies the same
				// syntax checks and activation as a typed key.
				CheckProductKey(bksupp.lvx);
				return;
			}
			else if (e.Result.GetType().Equals(typeof(UpdateChecker))) {// card purchase returned
				UpdateChecker cardsupp = e.Result as UpdateChecker;
				cardButton.Text = StringTable.urr();
				cardButton.Enabled = true;
				PopupDialog cardGen = new PopupDialog(null) {
					Owner = HostControl.FindForm()
				};
				if (!cardsupp.succeeded) {
					cardGen.ShowMessage(cardsupp.statusMessage, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
					return;
				}
				cardGen.ShowMessage(StringTable.vpq(), StringTable.vpr()
					, StringTable.urr(), StringTable.GetString130()
					, new EventHandler(delegate (object x, EventArgs y) {
						UpdateChecker.Start();
						// Process.Start with a bare string lets the shell open it with its
						// associated program.
						Process.Start(cardsupp.userName);
					}), null, null, ContentAlignment.MiddleLeft);
				return;
			}
			else if (e.Result.GetType().Equals(typeof(LoginRequest))) { // cash sale returned
				LoginRequest cashsupp = e.Result as LoginRequest;
				cashButton.Text = StringTable.urr();
				cashButton.Enabled = true;
				// The cash outcome is shown in the notice label beside the form, not in a dialog,
				// and it overwrites the default notice text.
				cashNotice.Text = cashsupp.statusMessage;
			}
			return;
		}

		// 8.[DoWorkHandler] key check, card payment and cash payment run here
		private void DoWorkHandler(object sender, DoWorkEventArgs e) {
			// This runs on a pool thread, not the UI thread. It must not touch any control.
			// Results go back only through e.Result, which WorkCompletedHandler reads on the UI
			// thread.
			if (e.Argument.GetType().Equals(typeof(SearchRequest))) {
				SearchRequest bsp = e.Argument as SearchRequest;
				bsp.lwa(StringTable.GetString3());
				e.Result = bsp;
				return;
			}
			if (e.Argument.GetType().Equals(typeof(UpdateChecker))) {
				UpdateChecker suppccd = e.Argument as UpdateChecker;
				suppccd.Check(false);
				e.Result = suppccd;
				return;
			}
			if (e.Argument.GetType().Equals(typeof(LoginRequest))) {
				LoginRequest scsupp = e.Argument as LoginRequest;
				scsupp.LoginAsync();
				e.Result = scsupp;
				return;
			}
		}

		// allow callers to return to prior panel settings
		public void NavigateHost(AnimationBase x = null) {
			// HostView is set only by the TopBar constructor. With the other constructors it stays
			// null.
			HostView.Close(x);
		}

		// Product Key text check
		private void OnCheckKeyClick(object x, EventArgs y) {
			(x as Control).Enabled = false;
			Control ctrl1 = x as Control;
			CheckProductKey(productKeyBox.Text);
			ctrl1.Enabled = true;
		}
		private void OnWhereKeysClick(object x, EventArgs y) { // Where is my key?
			PopupDialog gen = new PopupDialog(null) {
				Owner = HostControl.FindForm()
			};
			gen.ShowMessage(StringTable.vhr(), StringTable.voo(), StringTable.vdc(), StringTable.vkk()
				, null, new EventHandler(OnWhereKeysClosed)
				, null, ContentAlignment.MiddleLeft);
		}
		private void OnWhereKeysClosed(object x, EventArgs y) {
			// The terms tab is always added last, so TabCount() - 2 is the tab just before it.
			// With every tab enabled that is the buy credits tab. With only the two fixed tabs it
			// is the product key tab.
			mainTabs.SelectTab(mainTabs.TabCount - 2);
		}

		// handlers of the activation key tab
		private sealed class KeyEntryHandlers {
			public CheckoutForm Parent;
			public TextBox PhoneBox;
			public ComboBox CountryBox;

			internal void OnKeySubmit(object x, EventArgs y) {
				string key = Parent.activationKeyBox.Text.Trim();
				// A product key typed on the activation tab is handed to the first tab and checked
				// there. The background search is not started.
				if (App.Navigation.DeviceInfo.IsValidKey12(key)) { // product key entered, check it on the first tab
					Parent.mainTabs.SelectTab(0);
					Parent.productKeyBox.Text = key;
					Parent.CheckProductKey(key);
					return;
				}
				SearchRequest request = new SearchRequest(key, PhoneBox.Text.Trim());
				PopupDialog gen = new PopupDialog(null) {
					Owner = Parent.HostControl.FindForm()
				};
				if (!request.Validate()) {
					gen.ShowMessage(request.statusMessage, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
					return;
				}
				// Index 0 is answered at once on the UI thread, and the result can be copied to
				// the clipboard. Any other index goes to the background worker. The combo box
				// defaults to index 1.
				if (CountryBox.SelectedIndex == 0) {
					request.GetResult();
					gen.ShowMessage(request.statusMessage, StringTable.xrp(), StringTable.xrq(), StringTable.GetString10(), delegate (object evt, EventArgs arg) {
						StringHelpers.CopyToClipboard(request.Highlight());
					}, null, null, null);
					return;
				}
				Parent.generateButton.Text = StringHelpers.ToTitleCase(StringTable.xrr());
				Parent.generateButton.Enabled = false;
				// This dialog is never shown on the background path, so it is disposed here. The
				// result dialog is made afresh in WorkCompletedHandler.
				gen.Dispose();
				// BackgroundWorker throws InvalidOperationException if RunWorkerAsync is called
				// while a job is still running. The button is disabled just before this call and
				// re-enabled only in WorkCompletedHandler.
				Parent.worker.RunWorkerAsync(request);
			}

			internal void OnKeyHelpClick(object x, EventArgs y) {
				new PopupDialog(null) {
					Owner = Parent.HostControl.FindForm()
				}.ShowMessage(StringTable.xrs(), StringTable.vpa(), StringTable.vdc(), StringTable.vkk(), null, new EventHandler(OnKeyHelpClosed), null, ContentAlignment.MiddleLeft);
			}

			internal void OnKeyHelpClosed(object x, EventArgs y) {
				// Same rule as OnWhereKeysClosed: this selects the tab just before the always-last
				// terms tab.
				Parent.mainTabs.SelectTab(Parent.mainTabs.TabCount - 2);
			}
		}

		// handlers of the card payment panel
		private sealed class ContactFormHandlers {
			public TextBox EmailBox;
			public TextBox PhoneNumberBox;
			public CheckoutForm Owner;

			internal void OnContactSubmit(object x, EventArgs y) {
				string phone = UserRepository.GetCurrentUser().Phone;
				string email = EmailBox.Text.Trim();
				string info = PhoneNumberBox.Text.Trim();
				UpdateChecker request = new UpdateChecker(phone, email, info);
				if (Owner.worker.IsBusy) { // another job is still running on the shared worker
					return;
				}
				Owner.cardButton.Enabled = false;
				Owner.cardButton.Text = StringHelpers.ToTitleCase(StringTable.xrr());
				// The card button stays disabled until the card branch of WorkCompletedHandler
				// runs.
				Owner.worker.RunWorkerAsync(request);
			}

			internal void OnContactHelpClick(object x, EventArgs y) {
				new PopupDialog(null) {
					Owner = Owner.HostControl.FindForm()
				}.ShowMessage(StringTable.xrt(), StringTable.vpg(), StringTable.vdc(), null, null, null, null, ContentAlignment.MiddleLeft);
			}

			internal void OnContactTabClick(object x, EventArgs y) {
				// Index 1 is the second payment tab that was added. It is the bank tab only when
				// both card and bank payment are allowed.
				Owner.paymentTabs.SelectTab(1);
			}
		}

		// handlers of the bank payment panel
		private sealed class CardPaymentHandlers {
			public ComboBox CardCountryBox;
			public TextBox CardAddressBox;
			public ComboBox CardRegionBox;
			public CheckoutForm Owner;

			internal void OnCardSubmit(object x, EventArgs y) {
				string country = CardCountryBox.Text.Trim();
				string address = CardAddressBox.Text.Trim();
				string region = CardRegionBox.Text.Trim();
				string price = AppState.ConvertPrice().ToString() ?? StringTable.GetString3();
				InputValidator request = new InputValidator(country, address, price, region);
				PopupDialog gen = new PopupDialog(null) {
					Owner = Owner.HostControl.FindForm()
				};
				// Submit returning true shows the result with a copy-to-clipboard action. False
				// shows errorMessage as an error.
				if (request.Submit()) {
					gen.ShowMessage(request.errorMessage, StringTable.xrp(), StringTable.xrq(), StringTable.GetString10(), delegate (object evt, EventArgs arg) {
						StringHelpers.CopyToClipboard(request.BuildParameters());
					}, null, null, null);
					return;
				}
				gen.ShowMessage(request.errorMessage, StringTable.voq(), StringTable.GetString129(), null, null, null, null, null);
			}

			internal void OnCardHelpClick(object x, EventArgs y) {
				new PopupDialog(null) {
					Owner = Owner.HostControl.FindForm()
				}.ShowMessage(StringTable.xru(), StringTable.vpn(), StringTable.vdc(), null, null, null, null, ContentAlignment.MiddleLeft);
			}
		}

		// handlers of the cash payment panel
		private sealed class BankTransferHandlers {
			public ComboBox BankCountryBox;
			public TextBox BankAccountBox;
			public CheckoutForm Owner;

			internal void OnBankSubmit(object x, EventArgs y) {
				string name = BankCountryBox.Text.Trim();
				string number = BankAccountBox.Text.Trim();
				LoginRequest request = new LoginRequest(name, number);
				if (Owner.worker.IsBusy) { // another job is still running on the shared worker
					return;
				}
				Owner.cashButton.Enabled = false;
				Owner.cashButton.Text = StringHelpers.ToTitleCase(StringTable.xrr());
				// The cash button stays disabled until the cash branch of WorkCompletedHandler
				// runs.
				Owner.worker.RunWorkerAsync(request);
			}
		}
	}
	
}
