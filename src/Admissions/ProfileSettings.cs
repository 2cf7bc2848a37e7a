  /*
   * Keeps a learner profile (a practice username, a classroom username and guardian codes), lets
   * the user edit it in a modal dialog, and uploads a JSON report built from that learner's stored
   * results. The constructor loads the profile and a classroom-to-folder map from KeyStore.
   * SaveProfile writes the three profile values back under the same keys the constructor reads.
   * Upload runs CollectUploadData to fill the shared uploadData dictionary, then serializes it and
   * posts it through ApiClient. AutoUploadIfDue starts a silent upload when more than
   * UploadIntervalSeconds have passed since the timestamp KeyStore holds.
   */
  using AiChat;
  using Lib;
  using Newtonsoft.Json;
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Drawing;
  using System.Linq;
  using System.Windows.Forms;
  using App;
  using App.Controls;
  using App.Editors;
  using App.Navigation;
  using Chat;
  using Dialogs;
  using NiceViews;
  using ZenteVia;
  using ZenteVia.Properties;
  using IconButton = Dialogs.IconButton;

  namespace Admissions {
    class ProfileSettings {
      private const string PracticeUsernameKey = "PracticeUsername";
      private const string ClassroomUsernameKey = "ClassroomUsername";
      private const string GuardianCodesKey = "GuardianCodes";
      /// <summary>
      /// 12 * 60 * 60 = 43200 seconds, which is twelve hours.
      /// </summary>
      private const int UploadIntervalSeconds = 12 * 60 * 60;
      /// <summary>
      /// Filled by CollectUploadData and serialized whole by Upload; keys are overwritten on each
      /// collection rather than the dictionary being recreated.
      /// </summary>
      private Dictionary<string, object> uploadData = new Dictionary<string, object>();
      private string practiceUsername = StringTable.GetString3();
      public string PracticeUsername { get => practiceUsername; set => practiceUsername = value; }
      private string classroomUsername = StringTable.GetString3();
      public string ClassroomUsername { get => classroomUsername; set => classroomUsername = value; }
      private List<string> guardianCodes = new List<string>();
      public List<string> GuardianCodes { get => guardianCodes; set => guardianCodes = value; }
      /// <summary>
      /// Maps a classroom username to the folder names whose entries are uploaded for it;
      /// CollectUploadData falls back to every folder when there is no entry or the list is empty.
      /// </summary>
      private Dictionary<string, List<string>> classroomFolders = new Dictionary<string, List<string>>();
      public ProfileSettings() {
        try {
          // Unreadable JSON, or JSON that yields null, leaves an empty map, so a missing or
          // corrupt store never stops construction.
          classroomFolders = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(KeyStore.ifa()) ?? new Dictionary<string, List<string>>();
        } catch {
          classroomFolders = new Dictionary<string, List<string>>();
        }
        string json = KeyStore.iex();
        // With nothing stored, the profile keeps its field defaults.
        if(string.IsNullOrEmpty(json)) return;
        // Each key is optional; if parsing or conversion throws partway, values already read are
        // kept and the rest stay at their defaults.
        try {
          var values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
          if(values.ContainsKey(StringTable.wcg())) PracticeUsername = values[StringTable.wcg()].ToString();
          if(values.ContainsKey(StringTable.wch())) ClassroomUsername = values[StringTable.wch()].ToString();
          if(values.ContainsKey(StringTable.wci())) GuardianCodes = ListConverter.ToTypedList<string>(values[StringTable.wci()]);
        } catch {
        }
      }
      /// <summary>
      /// Writes the same three keys the constructor reads, so a saved profile round-trips through
      /// KeyStore.
      /// </summary>
      private void SaveProfile() {
        KeyStore.iew(JsonConvert.SerializeObject(new Dictionary<string, object>() { [StringTable.wcg()] = PracticeUsername, [StringTable.wch()] = ClassroomUsername, [StringTable.wci()] = GuardianCodes, }));
      }
      private void CollectUploadData() {
        string practiceName = PracticeUsername;
        string classroomName = ClassroomUsername;
        // Upper-casing is skipped for null or empty names to avoid calling ToUpper on null; rows
        // are matched case-insensitively by upper-casing both sides.
        string practiceNameUpper = string.IsNullOrEmpty(practiceName) ? practiceName : practiceName.ToUpper();
        using(ZenteViaContext context = new ZenteViaContext()) {
          uploadData[StringTable.wcg()] = PracticeUsername;
          uploadData[StringTable.wch()] = ClassroomUsername;
          uploadData[StringTable.wci()] = GuardianCodes;
          List<string> subjects = new List<string>();
          List<ResultTable> results = new List<ResultTable>();
          results = context.ResultTable.Where(row => row.Username.ToUpper() == practiceNameUpper).ToList();
          // Builds the distinct subjects across all matching results in first-seen order.
          foreach(var result in results) foreach(string subject in result.SubjectList()) {
            if(!subjects.Contains(subject)) subjects.Add(subject);
          }
          var statistics = new Dictionary<string, Dictionary<string, List<string>>>();
          var breakdowns = new Dictionary<string, Dictionary<string, List<string>>>();
          foreach(var subject in subjects) {
            statistics[subject] = AiChat.ReportBuilder.BuildItemStatistics(results, subject);
            breakdowns[subject] = AiChat.ReportBuilder.BuildAnswerBreakdown(results, subject);
          }
          uploadData[StringTable.wcj()] = subjects;
          uploadData[StringTable.wck()] = AiChat.ReportBuilder.BuildSummaryTable(results);
          uploadData[StringTable.wcl()] = AiChat.ReportBuilder.BuildScoreTable(results, true, StringTable.upy());
          uploadData[StringTable.wcm()] = statistics;
          uploadData[StringTable.wcn()] = breakdowns;
          uploadData[StringTable.wco()] = FormatHelper.NowInUnixSeconds();
          // Runs only after the statistics, breakdowns, summary and score tables above are built
          // from the rows, so those still see the original Data; the rows placed in the payload
          // carry StringTable.GetString3() instead.
          foreach(var result in results) result.Data = StringTable.GetString3();
          uploadData[StringTable.wcp()] = results;
          if(AppState.HasTemplateFolder) {
            var entries = new List<LectureEntry>();
            var session = AppServices.GetActiveContent().ExtraContent;
            // Only folder names the session actually finds are used; names that no longer exist
            // are skipped.
            if(classroomFolders.ContainsKey(classroomName) && classroomFolders[classroomName].Count > 0) {
              foreach(var folderName in classroomFolders[classroomName]) if(session.FindFolder(folderName) != null) entries.AddRange(session.FindFolder(folderName).Entries);
            } else session.Folders.ForEach(folder => entries.AddRange(folder.Entries));
            // The lecture table is added only when at least one entry was gathered.
            if(entries.Count > 0) uploadData[StringTable.wcq()] = TableService.iad(classroomName, entries);
          }
          uploadData[StringTable.wcr()] = context.QuestionAttemptTable.Where(attempt => attempt.Username.ToUpper() == practiceNameUpper).ToList();
          // The saved session is loaded by classroom username and has the active content's tables
          // applied before its day summaries are exported.
          SessionSnapshot snapshot = SavedAnswerStore.LoadSession(classroomName);
          if(snapshot != null) {
            snapshot.ApplyTables(AppServices.GetActiveContent().ExtraContent);
            uploadData[StringTable.wcs()] = snapshot.ExportDaySummaries();
          }
        }
      }
      /// <summary>
      /// Refuses to open for unregistered users or without an exam folder, showing a message
      /// instead.
      /// </summary>
      public void ShowProfileDialog() {
        string title = StringTable.wct();
        if(!AppState.IsRegistered) {
          ControlFactory.ShowMessageDialog(StringTable.uxn(), title, StringTable.GetString3(), null, null);
          return;
        }
        if(!AppState.HasExamFolder) {
          ControlFactory.ShowMessageDialog(StringTable.wcu(), title, StringTable.GetString3(), null, null);
          return;
        }
        List<string> practiceNames = AppState.LoadNameList();
        List<string> classroomNames = new List<string>();
        try {
          classroomNames = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(KeyStore.ifa()).Keys.ToList();
        } catch {
          classroomNames = new List<string>();
        }
        // With no stored classroom map, the practice names double as classroom choices.
        if(classroomNames.Count == 0) classroomNames = new List<string>(practiceNames);
        // An empty username defaults to the first available name so each drop-down starts with a
        // selection.
        if(string.IsNullOrEmpty(PracticeUsername) && practiceNames.Count > 0) PracticeUsername = practiceNames[0];
        if(string.IsNullOrEmpty(ClassroomUsername) && classroomNames.Count > 0) ClassroomUsername = classroomNames[0];
        ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.MEDIUM);
        dialog.Title = title;
        ComboBox practiceCombo = dialog.AddDropDown(StringTable.wcv(), practiceNames, 0.5f, PracticeUsername, false, StringTable.GetString3(), null).Selector;
        ComboBox classroomCombo = dialog.AddDropDown(StringTable.wcw(), classroomNames, 0.5f, ClassroomUsername, false, StringTable.GetString3(), null).Selector;
        dialog.AddControl(ControlFactory.CreateTextBox(StringTable.wcx(), 100, 0, 0), 1f, false, StringTable.GetString3());
        IconButton addButton = ControlFactory.CreateClickableLabel(StringTable.ubb(), 100, 32, 0, 0, Theme.LinkColor, ImageCatalog.PlusImage);
        dialog.AddControl(addButton, 0f, true, StringTable.GetString3());
        FlowLayoutPanel guardianPanel = new FlowLayoutPanel() { FlowDirection = FlowDirection.LeftToRight, AutoSizeMode = AutoSizeMode.GrowAndShrink, MinimumSize = new System.Drawing.Size(200, 50), };
        // Turns on auto-size and caps the panel's width to its parent's width minus its left
        // offset minus 24, so chips wrap to new rows inside the dialog; after the first chip, once
        // parented, it returns early.
        guardianPanel.ControlAdded += (sender, args) => {
          if(guardianPanel.Controls.Count > 1 && guardianPanel.Parent != null) return;
          guardianPanel.AutoSize = true;
          guardianPanel.MaximumSize = new System.Drawing.Size(guardianPanel.Parent.Width - guardianPanel.Left - 24, 0);
        };
        dialog.AddControl(guardianPanel, 1f, false, StringTable.GetString3());
        addButton.Click += (sender, args) => ShowGuardianCodeDialog(guardianPanel);
        dialog.AddCancelButton(StringTable.GetString130());
        dialog.AnimateOnClose = false;
        // Saving reads the combo text, closes the dialog, persists the profile and starts a
        // visible upload. Guardian-code edits change GuardianCodes in memory straight away but
        // reach KeyStore only through this SaveProfile call.
        dialog.PrependActionButton(StringTable.wcy(), null, (sender, args) => {
          PracticeUsername = practiceCombo.Text;
          ClassroomUsername = classroomCombo.Text;
          dialog.Dismiss();
          SaveProfile();
          Upload(false);
        }, StringTable.GetString3(), StringTable.GetString3());
        // Chips are added on Shown so the panel is already parented when the ControlAdded handler
        // sizes it.
        dialog.Shown += (sender, args) => {
          foreach(string code in GuardianCodes) AddGuardianChip(code, guardianPanel);
        };
        dialog.ShowDialog();
      }
      private void ShowGuardianCodeDialog(FlowLayoutPanel panel) {
        ModalDialog dialog = ControlFactory.CreateModal(ModalSize.SMALL, ModalSize.SMALL);
        FieldValidator validator = new FieldValidator(StringTable.wcz(), false, true);
        validator.AddRule(new RegexRule(StringTable.wda(), StringTable.GetString3()));
        TextBox codeBox = dialog.AddTextField(StringTable.wdb(), 1f, StringTable.GetString3(), false, StringTable.GetString3(), validator).GetTextBox();
        dialog.AddCancelButton(StringTable.GetString130());
        dialog.PrependActionButton(StringTable.ubb(), null, (sender, args) => {
          if(!dialog.AreInputsValid()) return;
          // Codes are trimmed and upper-cased, so " ab12" and "AB12" count as the same code; a
          // duplicate leaves the dialog open and adds nothing.
          string code = codeBox.Text.Trim().ToUpper();
          if(GuardianCodes.Contains(code)) return;
          GuardianCodes.Add(code);
          AddGuardianChip(code, panel);
          dialog.Dismiss();
        }, StringTable.GetString3(), StringTable.GetString3());
        dialog.ShowDialog();
      }
      /// <summary>
      /// Creates a removable chip; activating it removes both the chip and its code, keeping the
      /// panel and GuardianCodes in step.
      /// </summary>
      private CircleCloseLabel AddGuardianChip(string code, FlowLayoutPanel panel) {
        CircleCloseLabel chip = ControlFactory.CreateBadge(code, Theme.LightestColor, null);
        chip.Width += 60;
        chip.Margin = new Padding(8);
        chip.Activated += (sender, args) => {
          panel.Controls.Remove(chip);
          GuardianCodes.Remove(code);
        };
        panel.Controls.Add(chip);
        return chip;
      }
      public static void OpenWebsite() {
        if(!AppState.HasExamFolder) {
          ControlFactory.ShowMessageDialog(StringTable.wcu(), StringTable.wdd(), StringTable.GetString3(), null, null);
          return;
        }
        // Process.Start hands the exam folder name to the shell to open.
        Process.Start(AppState.ExamFolderName);
      }
      public static void AutoUploadIfDue() {
        if(!AppState.IsRegistered || !AppState.HasExamFolder) return;
        long lastUpload = KeyStore.iey();
        // With no stored timestamp, it makes the same KeyStore.iez() call Upload makes and skips
        // uploading, so the first upload waits a full interval.
        if(lastUpload == 0) {
          KeyStore.iez();
          return;
        }
        // Example: stored 1000, now 44201, difference 43201 > 43200, so a fresh ProfileSettings
        // uploads silently after a 5000 ms delay.
        if(FormatHelper.NowInUnixSeconds() - lastUpload > UploadIntervalSeconds) AsyncInvoker.RunDelayedAsync(() => {
          ProfileSettings settings = new ProfileSettings();
          settings.Upload(true);
        }, 5000);
      }
      /// <summary>
      /// When silent is true, no dialogs or sidebar items are shown, including on failure or when
      /// unregistered.
      /// </summary>
      public void Upload(bool silent) {
        string title = StringTable.wct();
        if(!AppState.IsRegistered) {
          if(!silent) ControlFactory.ShowMessageDialog(StringTable.uxn(), title, StringTable.GetString3(), null, null);
          return;
        }
        string uploadMessage = StringTable.GetString3();
        if(!silent) {
          uploadMessage = SidebarManager.Instance().AddItem(StringTable.wdc(), (System.Drawing.Image)Resources.upload, ItemAlignment.Center, null);
        }
        // Data is collected in the first callback; the second calls KeyStore.iez() before posting,
        // then posts the serialized uploadData and reports the response only when not silent.
        AsyncInvoker.RunThenAsync(async () => {
          CollectUploadData();
        }, () => {
          KeyStore.iez();
          ApiClient client = new ApiClient();
          client.PostQuery(JsonConvert.SerializeObject(uploadData), response => {
            if(!silent) SidebarManager.Instance().RemoveItem(uploadMessage);
            if(!silent) {
              if(response.IsSuccess()) {
                NoticeDialog.ShowNotice(title, response.GetMessage());
                return;
              }
              ControlFactory.ShowMessageDialog(response.GetMessage(), title, StringTable.GetString3(), null, null);
            }
          });
        });
      }
    }
  }
