/*
 * Runs a floating AI chat window and builds a device identity from hardware and environment
 * values. ChatPanel builds a borderless form with a row of icon buttons, a WebView2 message list
 * and an auto-growing input box, and sends typed text or attached images into a ChatSession. The
 * session reports back through OnMessageReceived, OnErrorOccurred and UpdateStatus, which
 * re-enable input, render HTML into the page by script, can speak replies aloud, and hand any
 * UiAction to ChatCallbacks to hide or reshow windows around it. DeviceInfo reads WMI, volume and
 * environment identifiers, hashes those that pass length and exclusion checks, and exposes them as
 * dictionaries through one shared instance.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Web;
using System.Net;
using System.Runtime.CompilerServices;

using Lib;
using Newtonsoft.Json;

using App;
using App.Controls;
using Dialogs;
using AiChat;
using Admissions;
using App.Navigation;
using App.Editors;
using IconButton = Dialogs.IconButton;

namespace Chat
{
// ____ － 채팅창 클래스

internal class ChatPanel {
	public const int MarginLarge = 10;
	public const int MarginSmall = 8;
	public const string PanelBackgroundHex = "#F5F5F5";
	public const int ButtonSize = 32;
	public const int InputMaxHeight = 120;
	public const int PanelOffset = 94;

	/// <summary>
	/// Set only by ShowAt and null until then; ChatCallbacks hides and reshows this window, and
	/// both of its methods check it for null first.
	/// </summary>
	private System.Windows.Forms.Form ownerForm;
	private FramelessForm chatForm;
	private const int TitleBarHeight = 30;
	private System.Windows.Forms.Panel bodyPanel;
	/// <summary>
	/// These are starting floors. Initialize raises them to a third of the working width and half
	/// of the working height; for a 1920x1040 working area, minWidth becomes max(600, 640) = 640
	/// and minHeight becomes max(400, 520) = 520.
	/// </summary>
	private int itemSpacing = 4, minHeight = 400, minWidth = 600, gutter = 0x2;
	private IconButton settingsButton;
	private IconButton speechButton;
	private IconButton clearButton;
	private IconButton attachButton;
	private IconButton closeButton;
	private ImageAttachmentPicker imagePicker;
	private bool speechEnabled;
	private WebViewHost webView;
	private ChatInputPanel inputPanel;
	/// <summary>
	/// Starts true, so SetVisible(true) before ShowAt raises Dismissed instead of showing the form.
	/// ShowAt clears it and Dismiss sets it again.
	/// </summary>
	private bool dismissed = true;
	/// <summary>
	/// Passed to onMessagesUpdated and onConversationCleared as the key for the conversation; set
	/// by LoadConversation or the CurrentText setter.
	/// </summary>
	private string currentText = StringTable.GetString3(); // 테스트 페이지명

	private System.Windows.Forms.ToolTip toolTip;
	private ChatSession session;
	private Action<string, List<ChatMessage>> onMessagesUpdated;
	private Action<string> onConversationCleared;

	private string pendingContext = StringTable.GetString3();
	/// <summary>
	/// While true, a submission renders pendingContext on the assistant side and sends no request.
	/// SetPendingContext sets it and LoadConversation clears it.
	/// </summary>
	private bool hasPendingContext;    // 특정 템플릿 추출 발신 여부

	public event Action Dismissed;
	public event Action VisibilityChanged;

	public string CurrentText { get { return currentText; } set { currentText = value; } }

	public System.Windows.Forms.Form Window { get { return chatForm; } }

	private SidebarManager sidebar;

	/// <summary>
	/// Creates the session with UpdateStatus as its status callback, takes the history limit from
	/// the stored max-context setting, subscribes to message and error events, and only then builds
	/// the form.
	/// </summary>
	public ChatPanel(Action<string, List<ChatMessage>> onMessagesUpdated, Action<string> onConversationCleared) {
		this.onMessagesUpdated = onMessagesUpdated; this.onConversationCleared = onConversationCleared;
		session = new ChatSession(StringTable.GetString3(), new Action<string, string, bool>(UpdateStatus));
		LectureSettingsModel settings = new LectureSettingsModel();
		session.SetHistoryLimit(settings.GetMaxContext());
		session.AddMessageReceivedHandler(new Action<ChatMessage, bool, UiAction>(OnMessageReceived));
		session.AddErrorOccurredHandler(new Action<string, UiAction>(OnErrorOccurred));
		Initialize();
	}
	private void Initialize()
	{
		minWidth = Math.Max(minWidth, UiMetrics.ScreenWorkingWidth() / 3);
		minHeight = Math.Max(minHeight, UiMetrics.ScreenWorkingHeight() / 2);
		BuildForm();
	}

	// ____ － 폼 생성
	private void BuildForm()
	{
		// 폼 구성
		chatForm = new FramelessForm {
			Width = Math.Max(minWidth, UiMetrics.ScreenWorkingWidth() / 3),
			Height = Math.Max(minHeight, UiMetrics.ScreenWorkingHeight() / 2),
			FormBorderStyle = FormBorderStyle.None,
			ShowIcon = false, ShowInTaskbar = false
		};
		// The gutter value and the theme button color are applied to the frameless form's own
		// border drawing.
		chatForm.Gutter(gutter);
		chatForm.BorderColor(Theme.ButtonColor);

		chatForm.MinimumSize = new Size(minWidth, minHeight);

		// 상단
		int iconSize = 28, iconPadding = 6;
		var botIcon = new System.Windows.Forms.PictureBox {
			Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.bot_black, System.Drawing.Color.Black),
			Size = new Size(iconSize, iconSize),
			SizeMode = PictureBoxSizeMode.Zoom
		};
		// AddControl places title-bar items by alignment: icon and title on the left, clear,
		// speech and settings in the centre in that order, close on the right.
		chatForm.AddControl(botIcon, HorizontalAlignment.Left);

		toolTip = new ToolTip { IsBalloon = true };

		var titleLabel = ControlFactory.CreateLabel(AppState.DefaultTitle + StringTable.GetString2327(),
			0, 0, iconSize, iconSize, FontSet.MediumBoldFont);
		titleLabel.AutoSize = true;
		titleLabel.MinimumSize = new System.Drawing.Size(0, iconSize);
		chatForm.AddControl(titleLabel, HorizontalAlignment.Left);

		settingsButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), iconSize, iconSize, 0, 0,
			System.Drawing.Color.WhiteSmoke, ZenteVia.Properties.Resources.settings);
		settingsButton.ImagePadding = iconPadding;
		toolTip.SetToolTip(settingsButton, StringTable.GetString2328());

		speechButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), iconSize, iconSize, 0, 0,
			System.Drawing.Color.WhiteSmoke, ZenteVia.Properties.Resources.speech_icon);
		speechButton.ImagePadding = iconPadding;
		speechButton.Click += SpeechButton_Click;
		toolTip.SetToolTip(speechButton, StringTable.GetString2329());

		clearButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), iconSize, iconSize, 0, 0,
			System.Drawing.Color.WhiteSmoke,
			ZenteVia.Properties.Resources.delete_trash);
		clearButton.ImagePadding = iconPadding;
		clearButton.Click += ClearButton_Click;
		toolTip.SetToolTip(clearButton, StringTable.GetString2330());

		closeButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), iconSize, iconSize, 0, 0,
			System.Drawing.Color.WhiteSmoke,
			ZenteVia.Properties.Resources.close);
		closeButton.ImagePadding = iconPadding;
		closeButton.Click += CloseButton_Click;
		toolTip.SetToolTip(closeButton, StringTable.GetString10());

		chatForm.AddControl(clearButton, HorizontalAlignment.Center);
		chatForm.AddControl(speechButton, HorizontalAlignment.Center);
		chatForm.AddControl(settingsButton, HorizontalAlignment.Center);
		chatForm.AddControl(closeButton, HorizontalAlignment.Right);

		sidebar = new SidebarManager();
		// The sidebar root is added before bodyPanel and brought to the front again at the end of
		// BuildForm, so it stays above the body and web view added later.
		chatForm.Controls.Add(sidebar.GetPanel().GetRootControl());

		// 본문 영역
		bodyPanel = new System.Windows.Forms.Panel {
			BackColor = System.Drawing.ColorTranslator.FromHtml(StringTable.GetString838()),
			Location = chatForm.GetClientArea().Location
		};
		// Only the location is set here; UpdateBodyBounds sets the size from the form's client
		// area.
		chatForm.Controls.Add(bodyPanel);

		// 상단 대화 리스트
		webView = new WebViewHost();
		// Initialization is asynchronous; WebView_Initialized applies the browser settings and
		// loads the chat page once it finishes.
		webView.InitializeAsync(new Action<bool, string>(WebView_Initialized)); // WebView2
		
		bodyPanel.Controls.Add(webView);

		// 하단 메세지 입력창
		inputPanel = new ChatInputPanel {
			MaximumSize = new Size(0, 120),          // 최대 120px 높이
			Padding = new Padding(8),                // 내부 여백
			Font = FontSet.MediumFont
		}; inputPanel.SendButton().Width = 32; inputPanel.SendButton().Height = 32;
		// Input is capped at 2000 characters, and the 120px MaximumSize limits how tall AutoGrow
		// can make the panel.
		inputPanel.InputBox().MaxLength = 2000; inputPanel.BottomMargin(8);

		inputPanel.Left = 8; inputPanel.BorderWidth(0);
		inputPanel.CornerRadius(10);
		inputPanel.BackgroundColor(System.Drawing.Color.White);
		inputPanel.AutoGrow(true);

		// 첨부 버튼
		attachButton = ControlFactory.CreateClickableLabel(StringTable.GetString3(), 32, 32, 0, 0, Theme.ProgressBaseColor, ZenteVia.Properties.Resources.attach);
		attachButton.CornerRadius = 4;

		inputPanel.SendButton().Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.send, System.Drawing.Color.White);
		inputPanel.Submitted(OnInputSubmitted);
		bodyPanel.Controls.Add(inputPanel);
		bodyPanel.Controls.Add(attachButton);
		// The web view stops 48px above the body's bottom edge, but the input can grow to 120px,
		// so it must sit in front to stay visible when it overlaps the message list.
		inputPanel.BringToFront(); // 다른 요소들 위에 표시

		// Resize
		bodyPanel.Resize += BodyPanel_Resize;
		chatForm.Resize += ChatForm_Resize;
		// Runs after the Resize handlers are attached, so the size it sets triggers LayoutWebView
		// and LayoutInput through BodyPanel_Resize.
		UpdateBodyBounds();
		inputPanel.UpdateHeight();

		settingsButton.Click += SettingsButton_Click;

		// 이미지 첨부 관리자
		imagePicker = new ImageAttachmentPicker(attachButton, SubmitMessages);

		// 멀티 라인 입력 텍스트상자 드래그 앤드 드랍
		toolTip.SetToolTip(imagePicker.GetHost(), StringTable.GetString2331());
		// Accepts dropped files with either of the two allowed extensions; dropped files go to
		// imagePicker.LoadImageFile and pasted images to imagePicker.PreviewImage.
		TextBoxDropHandler dropHandler = new TextBoxDropHandler(inputPanel.InputBox()) {
			allowedExtensions = { StringTable.GetString101(), StringTable.GetString102() }
		};
		dropHandler.FileAccepted += OnFileDropped;
		dropHandler.ImagePasted += OnImagePasted;

		sidebar.GetPanel().GetRootControl().BringToFront();
	}

	/// <summary>
	/// Sets only sizes; the children are laid out through the bodyPanel Resize chain. The sidebar
	/// width follows the client width.
	/// </summary>
	private void UpdateBodyBounds()
	{
		Rectangle area = chatForm.GetClientArea();
		bodyPanel.Size = area.Size;
		sidebar.GetPanel().GetRootControl().Width = area.Width;
	}

	// 본문 크기에 맞춰 대화 리스트 크기 조정
	private void LayoutWebView() { int x = bodyPanel.Width; int y = bodyPanel.Height;
		// The web view fills the body except a 48px bottom strip (32 for the button plus 16
		// margin); a 640x490 body gives a 640x442 view.
		webView.Width = x; webView.Height = y - 32 - 16;
		LayoutInput();
	}

	// 리사이징 시 하단 첨부 버튼, 메세지창 이동
	private void LayoutInput() {
		int x = bodyPanel.Width; int y = bodyPanel.Height;
		// For a 640x490 body and a 32x32 button: Top = 490-16-32 = 442, Left = 640-32-8 = 600, and
		// the input width is 600-8-8 = 584 because inputPanel.Left is 8.
		attachButton.Top = y - 16 - attachButton.Height; attachButton.Left = x - attachButton.Width - 8;
		inputPanel.Width = (attachButton.Left - inputPanel.Left) - 8;
		inputPanel.LayoutChildren();
	}

	/// <summary>
	/// Setting dismissed stops SetVisible(true) from reshowing the form until ShowAt is called
	/// again.
	/// </summary>
	public void Dismiss() { dismissed = true; chatForm.Hide(); Dismissed?.Invoke(); }

	/// <summary>
	/// For true it does nothing if the form is already visible, shows it and raises
	/// VisibilityChanged if not dismissed, and otherwise only raises Dismissed. For false it hides
	/// the form and raises VisibilityChanged.
	/// </summary>
	public void SetVisible(bool x) { if (x) { if (chatForm.Visible) return; if (dismissed == false) { chatForm.Show(); VisibilityChanged?.Invoke(); return; } Dismissed?.Invoke(); return; } chatForm.Hide(); VisibilityChanged?.Invoke(); }

	/// <summary>
	/// Renders the text on the user side and adds it to the session. With pending context, the
	/// context is rendered as a reply and input stays enabled; otherwise input is disabled until a
	/// final message or an error re-enables it.
	/// </summary>
	private void OnInputSubmitted(string x) { RenderMessage(x, false); session.AddUserMessage(x);
		if (hasPendingContext == true)
		{ RenderMessage(pendingContext, true); }
		else { SetInputEnabled(false); session.SendRequest(); }
	}

	/// <summary>
	/// Same flow as OnInputSubmitted for a list, used by the image picker and by
	/// ChatCallbacks.ShowWithMessage.
	/// </summary>
	private void SubmitMessages(List<string> x) { RenderMessages(x, false); session.AddUserMessages(x);
		if (hasPendingContext == true)
		{ RenderMessage(pendingContext, true); }
		else { SetInputEnabled(false); session.SendRequest(); }
	}

	private void SetInputEnabled(bool x) { inputPanel.Enabled = x; if (x) { inputPanel.InputBox().Focus(); }
		// Disabling adds a sidebar item under statusKey and enabling removes the item with that
		// same key, so the two calls must use one key.
		string statusKey = StringTable.GetString2332(); if (x == false) { sidebar.AddItem(StringTable.GetString2333(), ZenteVia.Properties.Resources.ai, Lib.ItemAlignment.Center, statusKey); } else { sidebar.RemoveItem(statusKey); }
	}

	private void AttachAction(UiAction x) { ChatCallbacks callbacks = new ChatCallbacks {
		Response = x,
		Owner = this };
		// Without an action there is nothing to wire. Otherwise OnDone and OnMessage are pointed
		// at the callbacks and Execute runs after a 1000 ms delay.
		if (callbacks.Response == null) return;
		callbacks.Response.OnDone = callbacks.HideWindows;
		callbacks.Response.OnMessage = callbacks.ShowWithMessage;
		AsyncInvoker.RunDelayedAsync(callbacks.CompleteRequest, 1000);
	}

	private void OnErrorOccurred(string x, UiAction y)
	{ SetInputEnabled(true); RenderMessage(x, true);
		if (session.HasUsage() == true && AppState.IsRegistered == true)
		{
			var settings = new LectureSettingsModel();
			if (settings.GetFreeTokens() == 0 && settings.GetPaidTokens() == 0) { ShowSettings(); }
		}
		else if (speechEnabled == true)
		{ AudioService.GetInstance().Speak(ControlExtensions.StripHtml(x), null); }
		AttachAction(y);
	}

	private void OnMessageReceived(ChatMessage x, bool y, UiAction z)
	{
		// Tool messages return before AttachAction, so any action that comes with them is not run.
		if (x.IsTool() == true) return;
		if (x.HasName() == true) { RenderMessage(x.Name(), true);
			// Speech gets the text with markup tags removed and HTML stripped.
			if (speechEnabled == true) { AudioService.GetInstance().Speak(ControlExtensions.StripHtml(MarkupRenderer.TagPattern.Replace(x.Name(), StringTable.GetString3())), null); }
		}
		// A true flag marks the end of a reply: input is re-enabled, recent messages are reported
		// under currentText, and the session's new-message count is reset.
		if (y == true) { SetInputEnabled(true); onMessagesUpdated?.Invoke(currentText, session.RecentMessages()); session.ResetNewMessageCount();
		}
		AttachAction(z);
	}

	// 대화정보 초기화
	public void LoadConversation(string x, string y, bool z = true) { currentText = y; session.Reset(x);
		if (z == true)
		{ ResetView(); } hasPendingContext = false; pendingContext = StringTable.GetString3();
	}

	// 대화 히스토리 불러오기
	public void LoadHistory(List<ChatMessage> x) {
		string html = StringTable.GetString3();
		// The session keeps at most HistoryLimit*10 of the newest messages; with a limit of 5 and
		// 80 messages, firstKept is 30, and with fewer than 50 messages it is 0.
		var firstKept = Math.Max(0, x.Count - (session.HistoryLimit() * 10));
		
		// Every named user or assistant message is rendered, including those before firstKept, and
		// the whole history goes to the page in one script call.
		for (var i = 0; i < x.Count; i++) {
		var message = x[i];
			if (i >= firstKept) { session.Messages().Add(message); }
			if (message.IsUser() || message.IsAssistant()) {
				if (message.HasName() == true) {
				html += EncodeMessage(message.Name(), message.IsAssistant());
				}
			}
		} webView.RunScriptAsync(StringTable.GetString2334() + html + StringTable.GetString1372());
	}

	private void ResetView() { webView.RunScriptAsync(StringTable.GetString2335()); }

	private void RenderMessage(string x, bool y) { RenderMessages(new List<string> { x }, y); }

	private void RenderMessages(List<string> x, bool y) { string html = StringTable.GetString3();
		// Encoded messages are joined and sent in one script between the same prefix and suffix
		// strings that LoadHistory uses.
		for (var i = 0; i < x.Count; i++) { html += EncodeMessage(x[i], y); } webView.RunScriptAsync(StringTable.GetString2334() + html + StringTable.GetString1372());
	}

	/// <summary>
	/// Tags are processed first, then the text is wrapped by speaker (WrapSpoken for assistant,
	/// WrapQuoted for user) and URL-encoded as a whole.
	/// </summary>
	public static string EncodeMessage(string x, bool y) { x = MarkupRenderer.ProcessTags(x, y);
    	return WebUtility.UrlEncode(y ? WrapSpoken(x) : WrapQuoted(x));
	}

	// 음성기능 수행 여부
	private void SetSpeechEnabled(bool x) { speechEnabled = x; if (speechButton.Image != null) { speechButton.Image.Dispose(); }
		if (speechEnabled == true) { speechButton.Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.speech_icon, Theme.ButtonColor); }
		else { AudioService.GetInstance().Stop(); speechButton.Image = ImageExtensions.ApplyColorOverlay(ZenteVia.Properties.Resources.speech_icon, System.Drawing.Color.Black); }
	}

	/// <summary>
	/// An empty session shows no dialog; confirming the dialog runs ClearConversation.
	/// </summary>
	private void ConfirmClear() { if (session.Messages().Count == 0) return;
		ControlFactory.ShowMessageDialog(StringTable.GetString2336(), StringTable.GetString2337(), StringTable.GetString1365(), ClearConversation, null); }

	/// <summary>
	/// Null or empty text clears the flag, so later submissions send requests again.
	/// </summary>
	public void SetPendingContext(string x) { hasPendingContext = !string.IsNullOrEmpty(x); pendingContext = x; }

	/// <summary>
	/// Only the max-context value from the settings dialog is applied, as the session history
	/// limit.
	/// </summary>
	private void ApplySettings(LectureSettingsModel x) { session.SetHistoryLimit(x.GetMaxContext()); }

	private void ShowSettings() { var dialog = new LectureSettingsDialog(ApplySettings); dialog.Show(); }

	/// <summary>
	/// WrapQuoted and WrapSpoken share the closing string and differ only in the opening one.
	/// </summary>
	public static string WrapQuoted(string x) { return StringTable.GetString2338() + x + StringTable.GetString2339(); }

	public static string WrapSpoken(string x) { return StringTable.GetString2340() + x + StringTable.GetString2339(); }

	public void ShowAt(Form x) { ownerForm = x; dismissed = false; chatForm.Show(x);
		int screenWidth = UiMetrics.ScreenWorkingWidth(); int screenHeight = UiMetrics.ScreenWorkingHeight();
		// The form is placed 20px in from the bottom-right of the working area after it is shown;
		// a 640px-wide form on a 1920px area gets Left = 1260.
		chatForm.Left = screenWidth - chatForm.Width - 20; chatForm.Top = screenHeight - chatForm.Height - 20;
		VisibilityChanged?.Invoke();
	}

	private void UpdateStatus(string x, string y, bool z)
	{
		// The arguments are captured in a StatusUpdater and applied through
		// AsyncInvoker.InvokeOnUiThread, so sidebar changes run on the UI thread.
		StatusUpdater updater = new StatusUpdater
		{ UseTitle = z,
		  Owner = this,
		  Text = x,
		  Title = y
		};
		AsyncInvoker.InvokeOnUiThread(updater.ApplyStatus);
	}

	private void SpeechButton_Click(object x, EventArgs y) { SetSpeechEnabled(!speechEnabled); }        // 음성 메세지 사용 가부

	private void ClearButton_Click(object x, EventArgs y) { ConfirmClear(); } // 모든 대화 초기화

	private void CloseButton_Click(object x, EventArgs y) { Dismiss(); }

	/// <summary>
	/// On failure the page is never loaded. The two virtual hosts are mapped to the template and
	/// export folders before navigation, so the page can refer to those folders by host name.
	/// </summary>
	private void WebView_Initialized(bool z, string message)
	{ if (!z) return;
		// 스크립트 경고 창 숨김
		webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
		webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
		// Developer Tools 차단
		webView.CoreWebView2.Settings.AreDevToolsEnabled = false;
		// 가상 호스트 명 => 특정 폴더 매핑 적용
		var templateHost = StringTable.GetString2341();
		var exportHost = StringTable.GetString2342();
		webView.CoreWebView2.SetVirtualHostNameToFolderMapping
		(templateHost, AppState.WebTemplatePath, Microsoft.Web.WebView2.Core.CoreWebView2HostResourceAccessKind.Allow);
		webView.CoreWebView2.SetVirtualHostNameToFolderMapping
		(exportHost, AppState2.ExportDir, Microsoft.Web.WebView2.Core.CoreWebView2HostResourceAccessKind.Allow);
		webView.NavigateToString(ZenteVia.Properties.Resources.ai_chat_html);
	}

	private void BodyPanel_Resize(object x, EventArgs y) { LayoutWebView(); }

	/// <summary>
	/// Only the body is resized here; the body's own Resize event lays out the web view and input.
	/// </summary>
	private void ChatForm_Resize(object x, EventArgs y) { UpdateBodyBounds(); }

	private void SettingsButton_Click(object x, EventArgs y) { ShowSettings(); }

	private void OnFileDropped(string x) { imagePicker.LoadImageFile(x, StringTable.GetString3()); }

	private void OnImagePasted(Image x) { imagePicker.PreviewImage(x, StringTable.GetString3()); }

	private async void ClearConversation(ModalDialog x) {
		// async void: the page script result goes to MarkupRenderer.CleanupInBackground before the
		// session is cleared, the view is reset and listeners are told the conversation was
		// cleared.
		var result = await webView.CoreWebView2.ExecuteScriptAsync(StringTable.GetString3820()); MarkupRenderer.CleanupInBackground(result); session.Messages().Clear(); ResetView();
		onConversationCleared?.Invoke(currentText); // 페이지명 뷰 갱신
	}

   	/// <summary>
   	/// Binds one UiAction to the panel. HideWindows hides the chat form for retryable or
   	/// cancellable actions and the owner form only for retryable ones; ShowWithMessage reverses
   	/// this, showing the owner before the chat.
   	/// </summary>
   	private sealed class ChatCallbacks
   	{
		public UiAction Response;
		public ChatPanel Owner;

		internal void HideWindows()
		{ if (Response.IsRetryable() || Response.IsCancellable())
			{ Owner.chatForm.Hide(); }

			if (Response.IsRetryable() && Owner.ownerForm != null)
			{ Owner.ownerForm.Hide(); }
		}

		internal void ShowWithMessage(string x)
		{ if (Response.IsRetryable() && Owner.ownerForm != null)
			{ Owner.ownerForm.Show(); }

			if (Response.IsRetryable() || Response.IsCancellable())
			{ Owner.chatForm.Show(); }

			// A non-empty message is submitted as a new user message, which sends another request
			// unless pending context is set.
			if (!string.IsNullOrEmpty(x)) { Owner.SubmitMessages(new List<string> { x }); }
		}

   	 	/// <summary>
   	 	/// Called by AsyncInvoker after the 1000 ms delay set in AttachAction.
   	 	/// </summary>
   	 	internal void CompleteRequest() { Response.Execute(); }
	}

   	private sealed class StatusUpdater
  	{
	  public bool UseTitle;
	  public ChatPanel Owner;
	  public string Text;
	  public string Title;

	  internal void ApplyStatus()
	  { if (UseTitle == false) {
			// UseTitle true adds an item showing Title and keyed by Text; false removes the item
			// keyed by Text.
			Owner.sidebar.RemoveItem(Text); } else { Owner.sidebar.AddItem(Title, ZenteVia.Properties.Resources.ai, Lib.ItemAlignment.Center, Text); }
	  }
    }
}

public class DeviceInfo {
	public static string ApplicationNameKey = StringTable.GetString1809();
	public static string HardwareIdKey = StringTable.GetString2344();
	public static string OsNameKey = StringTable.GetString2348();
	public static string NetworkNameKey = StringTable.GetString2349();
	public static string MachineNameKey = StringTable.GetString2350();
	public static string ComputerModelKey = StringTable.GetString2351();
	public static string DriveSerialKey = StringTable.GetString2352();
	public static string ChassisSerialKey = StringTable.GetString2353();
	public static string UserNameKey = StringTable.GetString2354();
	public static string DeviceHashKey = StringTable.GetString2345();
	public static string DriveKey = StringTable.GetString2355();
	public static string ReservedKey = StringTable.GetString2356();

	/// <summary>
	/// A network name equal to any entry here is left out of the hash inputs.
	/// </summary>
	public static string[] ExcludedNetworkNames = new string[] { StringTable.GetString2357(), StringTable.GetString2358(), StringTable.GetString2359(), StringTable.GetString2360(), StringTable.GetString14(), StringTable.GetString2361(), StringTable.GetString2362(), StringTable.GetString2363(), StringTable.GetString2364(), StringTable.GetString2365(), StringTable.GetString2366(), StringTable.GetString2367(), StringTable.GetString2368(), StringTable.GetString2369(), StringTable.GetString2370(), StringTable.GetString2371(), StringTable.GetString2372(), StringTable.GetString2373() };
	public static string[] ExcludedDriveSerials = new string[] { StringTable.GetString2374(), StringTable.GetString2375(), StringTable.GetString2376(), StringTable.GetString2377() };
	public static string[] ExcludedChassisSerials = new string[] { StringTable.GetString2378(), StringTable.GetString2379(), StringTable.GetString2380(), StringTable.GetString2381(), StringTable.GetString2382(), StringTable.GetString2383(), StringTable.GetString3() };
	private static DeviceInfo instance = null;

	private string applicationName = StringTable.GetString2343();
	private string deviceHash = StringTable.GetString3();
	private string hardwareId = StringTable.GetString3();
	private string osName = StringTable.GetString3();
	private string networkName = StringTable.GetString3();
	private string machineName = StringTable.GetString3();
	private string computerModel = StringTable.GetString3();
	private string driveSerial = StringTable.GetString3();
	private string chassisSerial = StringTable.GetString3();
	private string userName = StringTable.GetString3();
	private string deviceFingerprint = StringTable.GetString3();

	public string ApplicationName { get { return applicationName; } }
	public string HardwareId { get { return hardwareId; } }
	public string OsName { get { return osName; } }
	public string NetworkName { get { return networkName; } }
	public string MachineName { get { return machineName; } }
	public string ComputerModel { get { return computerModel; } }
	public string DriveSerial { get { return driveSerial; } }
	public string ChassisSerial { get { return chassisSerial; } }
	public string UserName { get { return userName; } }
	public string DeviceHash { get { return deviceHash; } }
	public string DeviceFingerprint { get { return deviceFingerprint; } }

	public DeviceInfo() {
		// Trimming the trailing backslash turns a drive-letter root such as "C:\" into "C:"; a root
		// without one, such as "/" under Mono, is kept whole. The same rule is used in GetAllInfo.
		var volume = VolumeInfo.FromDrive(Path.GetPathRoot(Application.StartupPath).TrimEnd('\\'));
		// Every WMI value is trimmed before the length and exclusion checks in the hash selection.
		hardwareId = WmiHelper.GetWmiValueFromClassG().Trim();
		osName = WmiHelper.GetAlternateWmiValue().Trim();
		networkName = WmiHelper.GetPrimaryWmiValue().Trim();
		machineName = System.Environment.MachineName;
		computerModel = WmiHelper.GetWmiValueFromClassH().Trim();
		driveSerial = volume.SerialNumber.Trim();
		chassisSerial = WmiHelper.GetWmiValueFromClassI().Trim();
		userName = Environment.UserName;

		deviceHash = StringTable.GetString3();
		List<string> parts = new List<string>();
		int minLength = 4; int minParts = 2;

		// Drive serial, chassis serial and network name each qualify only if at least 4 characters
		// long and not on their exclusion list.
		if (!string.IsNullOrEmpty(driveSerial) && driveSerial.Length >= minLength && !ExcludedDriveSerials.Contains(driveSerial))
		{parts.Add(driveSerial); }

		if (!string.IsNullOrEmpty(chassisSerial) && chassisSerial.Length >= minLength && !ExcludedChassisSerials.Contains(chassisSerial))
		{parts.Add(chassisSerial); }

		if (!string.IsNullOrEmpty(networkName) && networkName.Length >= minLength && !ExcludedNetworkNames.Contains(networkName))
		{parts.Add(networkName); }

		// With two or more qualifying values they alone form the hash. If only the drive serial
		// qualifies, the machine name is added; if none qualify, both the machine name and OS name
		// are used.
		if (parts.Count >= minParts) { ComputeHashes(parts); return; }
		parts.Add(machineName);
		if (parts.Count >= minParts) { ComputeHashes(parts); return; }
		parts.Add(osName);
        ComputeHashes(parts);
	}

	// 최종 동적 키 문자열 추출기
	private void ComputeHashes(List<string> x)
	{ deviceHash = Hasher.ComputeHash(string.Join(StringTable.GetString29(), x)).ToUpper();
	  deviceFingerprint = Hasher.ComputeHash(deviceHash + Environment.MachineName);
	}

	public Dictionary<string, string> GetAllInfo()
	{ Dictionary<string, string> info = new Dictionary<string, string>();
		string drive = Path.GetPathRoot(Application.StartupPath); // 현재 경로의 드라이브 (예: "C:\")
		drive = drive.TrimEnd('\\'); // 드라이브 이름만 추출 (예: "C:")
		info[DriveKey] = drive; info[ApplicationNameKey] = applicationName;
		info[HardwareIdKey] = hardwareId; info[OsNameKey] = osName;
		info[NetworkNameKey] = networkName; info[MachineNameKey] = machineName;
		info[ComputerModelKey] = computerModel; info[DriveSerialKey] = driveSerial;
		info[ChassisSerialKey] = chassisSerial; info[UserNameKey] = userName;
		info[DeviceHashKey] = deviceHash; return info;
	}

	public Dictionary<string, string> GetHardwareInfo()
	{ return new Dictionary<string, string>() { { OsNameKey, osName }, { NetworkNameKey, networkName },
		{ MachineNameKey, machineName }, { ComputerModelKey, computerModel }, { DriveSerialKey, driveSerial }, { ChassisSerialKey, chassisSerial }
		};
	}

	public Dictionary<string, string> BuildPayload()
	{ return new Dictionary<string, string>() { { StringTable.GetString1809(), applicationName }, { StringTable.GetString2344(), hardwareId }, { StringTable.GetString2345(), deviceHash }, { StringTable.GetString2346(), JsonConvert.SerializeObject(GetHardwareInfo()) }
		};
	}

	public Dictionary<string, string> GetUserInfo()
	{ return new Dictionary<string, string>() { 
		{ StringTable.GetString501(), userName }, { StringTable.GetString2347(), AppState.InstallId }
		};
	}

	public static DeviceInfo GetInstance()
	{ if (instance == null) { instance = new DeviceInfo(); } return instance;
	}
}
}
