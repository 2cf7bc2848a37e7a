/*
 * Shows a study plan as a month calendar and lets the user build a new plan when none is saved.
 * DaySchedule holds one planned day: its entries plus a Unix-seconds date, which round-trip
 * through a string-keyed dictionary. CalendarForm loads the plan stored under its title, or leads
 * the user through two dialogs, a lecture choice and then a date, weekday and time-slot editor,
 * whose inputs go to BlockScheduler. The resulting SessionSnapshot is saved under that title and
 * passed to ShowSchedule, which stores it in the shared schedule field. RefreshCalendar,
 * SelectCell, ShowReport and the New toolbar button all read that field, so ShowSchedule must run
 * first. SummaryReportForm is a separate modal with a report-type combo box and a printable
 * browser pane.
 */
namespace App.Navigation {
internal class DaySchedule {
 /// <summary>
 /// Unix-seconds timestamp of the planned day. IsOverdue and IsScheduled compare only its date
 /// part, and the report prints it as the day's date.
 /// </summary>
 private long expiry ;
 public long Expiry {
  get {
   return expiry ;
  }
  set {
   expiry = value ;
  }
 }
 /// <summary>
 /// Load clears and refills this list in place, so the reference stays the same across reloads.
 /// </summary>
 public readonly System.Collections.Generic.List < ResumeInfo > Entries = new System.Collections.Generic.List < ResumeInfo > (  ) ;
 public DaySchedule (  ) {
 }
 /// <summary>
 /// Because it goes through Load, a dictionary missing either key throws KeyNotFoundException from
 /// the indexer.
 /// </summary>
 public DaySchedule ( System.Collections.Generic.Dictionary < string , object > data ) {
  Load ( data ) ;
 }
 /// <summary>
 /// Reads the two keys that ToDictionary writes, so the two methods round-trip. Entries is cleared
 /// before anything is read. If the expiry key is missing, the throw comes after the entries were
 /// added, and the list stays filled. Convert.ToInt64 accepts the expiry whether it was boxed as
 /// int, long or a numeric string.
 /// </summary>
 public void Load ( System.Collections.Generic.Dictionary < string , object > data ) {
  Entries . Clear (  ) ;
  foreach ( System.Collections.Generic.Dictionary < string , object > entry in Dialogs.ListConverter . ToTypedList < System.Collections.Generic.Dictionary < string , object > > ( data [ StringTable . xgj (  ) ] ) ) {
   Entries . Add ( new ResumeInfo ( entry ) ) ;
  }
  Expiry = System . Convert . ToInt64 ( data [ StringTable . xgk (  ) ] ) ;
 }
 /// <summary>
 /// Builds the exact shape Load expects: a list of per-entry dictionaries under one key and the
 /// expiry as a long under the other.
 /// </summary>
 public System.Collections.Generic.Dictionary < string , object > ToDictionary (  ) {
  System.Collections.Generic.Dictionary < string , object > result = new System.Collections.Generic.Dictionary < string , object > (  ) ;
  System.Collections.Generic.List < System.Collections.Generic.Dictionary < string , object > > entries = new System.Collections.Generic.List < System.Collections.Generic.Dictionary < string , object > > (  ) ;
  foreach ( ResumeInfo entry in Entries ) {
   entries . Add ( entry . ToDictionary (  ) ) ;
  }
  result [ StringTable . xgj (  ) ] = entries ;
  result [ StringTable . xgk (  ) ] = Expiry ;
  return result ;
 }
 /// <summary>
 /// Returns true for an empty Entries list, so a day with no entries counts as done. In the
 /// calendar it gets a full fill band, and in the report it gets the done status.
 /// </summary>
 public bool AllDone (  ) {
  foreach ( ResumeInfo entry in Entries ) {
   if ( ! entry . IsComplete ) {
    return false ;
   }
  }
  return true ;
 }
 /// <summary>
 /// Sums each entry's Quantity. For example, quantities 2 and 3 give 5, and SelectCell and
 /// ShowReport then pass 5 * 60 = 300 to ToShortDuration.
 /// </summary>
 public int TotalHours (  ) {
  int total = 0 ;
  foreach ( ResumeInfo entry in Entries ) {
   total += entry . Quantity ;
  }
  return total ;
 }
 /// <summary>
 /// Both sides are truncated to the date, so the time of day is ignored. A day that expires today
 /// is never overdue. A day that expired yesterday is overdue only while at least one entry is
 /// incomplete.
 /// </summary>
 public bool IsOverdue (  ) {
  System.DateTime expiryDate = App.Controls.FormatHelper . TruncateToDate ( App.Controls.FormatHelper . FromUnixSeconds ( Expiry ) ) ;
  System.DateTime today = App.Controls.FormatHelper . TruncateToDate ( System . DateTime . Now ) ;
  if ( expiryDate < today && ! AllDone (  ) ) {
   return true ;
  }
  return false ;
 }
 /// <summary>
 /// Needs a date strictly after today and every entry complete. An empty future day qualifies
 /// because AllDone is true. Neither this method nor IsOverdue returns true for today.
 /// </summary>
 public bool IsScheduled (  ) {
  System.DateTime expiryDate = App.Controls.FormatHelper . TruncateToDate ( App.Controls.FormatHelper . FromUnixSeconds ( Expiry ) ) ;
  System.DateTime today = App.Controls.FormatHelper . TruncateToDate ( System . DateTime . Now ) ;
  if ( expiryDate > today && AllDone (  ) ) {
   return true ;
  }
  return false ;
 }
}
/// <summary>
/// Owns a maximized window: a toolbar, a 42-cell month grid with a progress ring, and a scrolling
/// details pane for the selected day.
/// </summary>
internal class CalendarForm {
 private const int CellSize = 50 ;
 private const int CellCount = 42 ;
 private System.Windows.Forms.Form form ;
 private System.Windows.Forms.Label monthLabel ;
 private Dialogs.IconButton nextButton ;
 private Dialogs.IconButton previousButton ;
 private System.Windows.Forms.Panel calendarPanel ;
 private System.Windows.Forms.Panel detailsPanel ;
 private System.Windows.Forms.Label dayTitleLabel ;
 private Dialogs.RoundedLabel daySummaryLabel ;
 private System.Windows.Forms.FlowLayoutPanel dayEntriesPanel ;
 /// <summary>
 /// Index i in this list is grid position i. CreateDayGrid stores i + 1 in each cell through
 /// SetCount, and GetCellDate reads that value back.
 /// </summary>
 private System.Collections.Generic.List < Chat.BadgePanel > dayCells = new System.Collections.Generic.List < Chat.BadgePanel > (  ) ;
 /// <summary>
 /// Assigned only in ShowSchedule. It stays null until then, and every method that reads it
 /// dereferences it directly.
 /// </summary>
 private SessionSnapshot schedule ;
 /// <summary>
 /// Starts as today's date. ChangeMonth later sets the day to 1, but RefreshCalendar, FindCell and
 /// GetCellDate use only its Year and Month.
 /// </summary>
 private System.DateTime displayedMonth = new System.DateTime ( System . DateTime . Now . Year , System . DateTime . Now . Month , System . DateTime . Now . Day ) ;
 private Chat.BadgePanel selectedCell ;
 private Admissions.LearnerSession session ;
 /// <summary>
 /// Built from year, month and day so its time is midnight. That lets FindCell match it with ==
 /// against grid dates, which are also midnight.
 /// </summary>
 private System.DateTime selectedDate = new System.DateTime ( System . DateTime . Now . Year , System . DateTime . Now . Month , System . DateTime . Now . Day ) ;
 private Dialogs.ItemLayoutPanel toolbar ;
 private App.Controls.ProgressBar2 progressRing ;
 private System.Windows.Forms.Label statusLabel ;
 private string title = StringTable . GetString3 (  ) ;
 /// <summary>
 /// Optional callback. When it is set, choosing an entry closes the form and then calls it with
 /// that entry.
 /// </summary>
 private System.Action < ResumeInfo > entrySelected ;
 private System.Action < ResumeInfo > EntrySelected {
  get {
   return entrySelected ;
  }
  set {
   entrySelected = value ;
  }
 }
 /// <summary>
 /// The title is assigned before BuildForm because the window caption is built from it. It is also
 /// the key for loading and saving the plan. The form is built here but not shown.
 /// </summary>
 public CalendarForm ( Admissions.LearnerSession session , string title , System.Action < ResumeInfo > onEntrySelected ) {
  this . session = session ;
  this . title = title ;
  EntrySelected = onEntrySelected ;
  BuildForm (  ) ;
 }
 /// <summary>
 /// A plan saved under this title always wins, and lectureKeys are then ignored. The keys are used
 /// only to preselect lectures when nothing is saved.
 /// </summary>
 public void OpenSchedule ( System.Collections.Generic.List < string > lectureKeys ) {
  SessionSnapshot saved = Chat.SavedAnswerStore . LoadSession ( title ) ;
  if ( saved != null ) {
   ShowSchedule ( saved ) ;
   return ;
  }
  ShowNewScheduleDialog ( lectureKeys ) ;
 }
 /// <summary>
 /// Lists the session's material names, preselects lectureKeys and requires at least one choice.
 /// Confirming leads to ShowScheduleEditor through OnLecturesChosen. The toolbar's New button also
 /// calls this, preselecting the current plan's materials.
 /// </summary>
 public void ShowNewScheduleDialog ( System.Collections.Generic.List < string > lectureKeys ) {
  Admissions.ChoiceDialog dialog = new Admissions.ChoiceDialog ( StringTable . vfe (  ) , session . GetMaterialNames (  ) , OnLecturesChosen , null ) ;
  dialog . SelectedItems = lectureKeys ;
  dialog . MinSelection = 1 ;
  dialog . ShowSelectAll = true ;
  dialog . UnitLabel = StringTable . uqg (  ) ;
  dialog . Show ( NiceViews.ModalSize.MEDIUM , NiceViews.ModalSize.LARGE ) ;
 }
 private void OnLecturesChosen ( System.Collections.Generic.List < string > lectureKeys ) {
  ShowScheduleEditor ( lectureKeys ) ;
 }
 /// <summary>
 /// Collects a start date, an end date, a set of weekdays and any number of time slots. Only the
 /// confirm button turns them into a plan, so cancelling changes nothing.
 /// </summary>
 private void ShowScheduleEditor ( System.Collections.Generic.List < string > lectureKeys ) {
  Dialogs.ModalDialog dialog = ControlFactory . CreateModal ( NiceViews.ModalSize.MEDIUM , NiceViews.ModalSize.LARGE ) ;
  dialog . Title = StringTable . xgl (  ) ;
  System.Windows.Forms.DateTimePicker startPicker = new System.Windows.Forms.DateTimePicker (  ) { Font = Admissions.FontSet . MediumFont } ;
  System.Windows.Forms.DateTimePicker endPicker = new System.Windows.Forms.DateTimePicker (  ) { Font = Admissions.FontSet . MediumFont } ;
  dialog . AddHostedField ( StringTable . vfa (  ) , startPicker , 1f , StringTable . GetString3 (  ) , false , StringTable . GetString3 (  ) , null ) ;
  dialog . AddHostedField ( StringTable . vfb (  ) , endPicker , 1f , StringTable . GetString3 (  ) , false , StringTable . GetString3 (  ) , null ) ;
  dialog . AddLabel ( StringTable . xgm (  ) , false , System.Drawing.ContentAlignment.TopLeft , 0f , 1f , false , StringTable . GetString3 (  ) , null ) ;
  // Built in the same order as dayNames. The confirm handler maps checkbox i back to dayNames[i],
  // so the two lists must stay in step.
  System.Collections.Generic.List < System.Windows.Forms.CheckBox > dayCheckBoxes = new System.Collections.Generic.List < System.Windows.Forms.CheckBox > (  ) ;
  string [] dayNames = new string [] { StringTable . xgn (  ) , StringTable . xgo (  ) , StringTable . xgp (  ) , StringTable . xgq (  ) , StringTable . xgr (  ) , StringTable . xgs (  ) , StringTable . xgt (  ) } ;
  Dialogs.IconButton addButton , clearButton ;
  foreach ( string dayName in dayNames ) {
   System.Windows.Forms.CheckBox checkBox = ControlFactory . CreateCheckBox ( dayName , 30 , 0 , 0 , true ) ;
   dayCheckBoxes . Add ( checkBox ) ;
   // The third argument is true when the name equals the last element of dayNames, which sets that
   // flag on the final weekday checkbox.
   dialog . AddControl ( checkBox , 0.5f , dayName . Equals ( dayNames [ dayNames . Length - 1 ] ) , StringTable . GetString3 (  ) ) ;
  }
  dialog . AddLabel ( StringTable . xgu (  ) , false , System.Drawing.ContentAlignment.TopLeft , 0f , 0.5f , false , StringTable . GetString3 (  ) , null ) ;
  addButton = ControlFactory . CreateClickableLabel ( StringTable . ubb (  ) , 90 , 32 , 0 , 0 , Theme . LinkColor , null ) ;
  clearButton = ControlFactory . CreateClickableLabel ( StringTable . ubd (  ) , 90 , 32 , 0 , 0 , Theme . ButtonColor , null ) ;
  dialog . AddControl ( addButton , 0f , false , StringTable . GetString3 (  ) ) ;
  dialog . AddControl ( clearButton , 0f , false , StringTable . GetString3 (  ) ) ;
  // Shared by the add, clear and confirm handlers. Each add appends the picker's full date and
  // time as Unix seconds. Clear empties both this list and the badge panel, so badges and
  // timestamps always match.
  System.Collections.Generic.List < long > timeSlots = new System.Collections.Generic.List < long > (  ) ;
  // Starts with a 200 by 100 minimum size. The first added badge makes it auto-size within a width
  // cap through OnSlotPanelControlAdded.
  System.Windows.Forms.FlowLayoutPanel slotPanel = new System.Windows.Forms.FlowLayoutPanel (  ) { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight , AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink , MinimumSize = new System.Drawing.Size ( 200 , 100 ) } ;
  slotPanel . ControlAdded += OnSlotPanelControlAdded ;
  dialog . AddControl ( slotPanel , 1f , true , StringTable . GetString3 (  ) ) ;
  addButton . Click += ( sender , args ) => {
   Dialogs.ModalDialog timeDialog = ControlFactory . CreateModal ( NiceViews.ModalSize.SMALL , NiceViews.ModalSize.SMALL ) ;
   timeDialog . AddLabel ( StringTable . xuf (  ) , false , System.Drawing.ContentAlignment.TopLeft , 0f , 1f , false , StringTable . GetString3 (  ) , null ) ;
   System.Windows.Forms.DateTimePicker timePicker = new System.Windows.Forms.DateTimePicker (  ) { Font = Admissions.FontSet . MediumFont } ;
   timeDialog . AddControl ( timePicker , 1f , true , StringTable . GetString3 (  ) ) ;
   timeDialog . AddCancelButton ( StringTable . GetString130 (  ) ) ;
   timeDialog . AnimateOnLoad = false ;
   timeDialog . AnimateOnClose = false ;
   // Only this button records a slot. It appends the timestamp and a formatted badge, then
   // dismisses. Cancelling the small dialog leaves timeSlots unchanged.
   timeDialog . PrependActionButton ( StringTable . ubb (  ) , null , ( timeSender , timeArgs ) => {
    timeSlots . Add ( App.Controls.FormatHelper . ToUnixSeconds ( timePicker . Value ) ) ;
    Dialogs.RoundedLabel slotLabel = ControlFactory . CreateTextBadge ( timePicker . Value . ToString ( StringTable . upv (  ) ) , null , null ) ;
    slotLabel . Margin = new System.Windows.Forms.Padding ( 4 ) ;
    slotPanel . Controls . Add ( slotLabel ) ;
    timeDialog . Dismiss (  ) ;
   } , StringTable . GetString3 (  ) , StringTable . GetString3 (  ) ) ;
   timeDialog . Title = StringTable . xug (  ) ;
   timeDialog . ShowDialog (  ) ;
  } ;
  clearButton . Click += ( sender , args ) => {
   slotPanel . Controls . Clear (  ) ;
   timeSlots . Clear (  ) ;
  } ;
  dialog . AddCancelButton ( StringTable . GetString130 (  ) ) ;
  dialog . AnimateOnClose = false ;
  // Runs on confirm. It reads the pickers, gathers the checked weekday names, dismisses the editor
  // and then plans. A failed plan therefore shows its message with the editor already closed.
  dialog . PrependActionButton ( StringTable . xgv (  ) , null , ( sender , args ) => {
   int start = ( int ) App.Controls.FormatHelper . ToUnixSeconds ( startPicker . Value ) ;
   int end = ( int ) App.Controls.FormatHelper . ToUnixSeconds ( endPicker . Value ) ;
   System.Collections.Generic.List < string > days = new System.Collections.Generic.List < string > (  ) ;
   // Collects the names of the checked boxes in dayNames order. With none checked, an empty list
   // is passed to the scheduler.
   for ( int i = 0 ; i < dayCheckBoxes . Count ; i ++ ) {
    if ( dayCheckBoxes [ i ] . Checked ) {
     days . Add ( dayNames [ i ] ) ;
    }
   }
   dialog . Dismiss (  ) ;
   System.Collections.Generic.List < Admissions.LectureFolder > folders = new System.Collections.Generic.List < Admissions.LectureFolder > (  ) ;
   foreach ( string key in lectureKeys ) {
    // Resolves each chosen key to its folder in selection order and passes the results to
    // BlockScheduler unchecked.
    folders . Add ( session . FindFolder ( key ) ) ;
   }
   BlockScheduler scheduler = new BlockScheduler ( start , end , days , timeSlots , folders ) ;
   // When planning fails, only the scheduler's status message is shown. Nothing is saved, and the
   // current schedule field is left as it was.
   if ( ! scheduler . TryPlan (  ) ) {
    ControlFactory . ShowMessageDialog ( scheduler . GetStatusMessage (  ) , StringTable . xqz (  ) , StringTable . GetString3 (  ) , null , null ) ;
    return ;
   }
   SessionSnapshot plan = scheduler . GetPlan (  ) ;
   // Saving under the title means the next OpenSchedule with the same title loads this plan
   // instead of asking again.
   Chat.SavedAnswerStore . SaveSession ( plan , title ) ;
   ShowSchedule ( plan ) ;
  } , StringTable . GetString3 (  ) , StringTable . GetString3 (  ) ) ;
  dialog . ShowDialog (  ) ;
 }
 /// <summary>
 /// Fires for every added badge but acts only on the first, when Count is 1. It switches on
 /// AutoSize and caps the width at the parent's width minus the panel's left offset minus 24, with
 /// height 0 meaning no cap. For example, parent 600 and left 20 give 556. The panel is added to
 /// the dialog before any badge, so Parent is set.
 /// </summary>
 private void OnSlotPanelControlAdded ( object sender , System.Windows.Forms.ControlEventArgs e ) {
  System.Windows.Forms.FlowLayoutPanel panel = sender as System.Windows.Forms.FlowLayoutPanel ;
  if ( panel . Controls . Count > 1 ) {
   return ;
  }
  panel . AutoSize = true ;
  panel . MaximumSize = new System.Drawing.Size ( panel . Parent . Width - panel . Left - 24 , 0 ) ;
 }
 /// <summary>
 /// The plan is stored before ApplyTablesAsync so that the callback's RefreshCalendar and
 /// SelectCell read this plan. Show uses ShowDialog, so the first call blocks until the window
 /// closes. A later call while the window is visible only refreshes it.
 /// </summary>
 public void ShowSchedule ( SessionSnapshot plan ) {
  schedule = plan ;
  plan . ApplyTablesAsync ( session , (  ) => {
   // Jumps back to today's month and selects today. Both are midnight values, so FindCell can
   // locate today's cell.
   displayedMonth = new System.DateTime ( System . DateTime . Now . Year , System . DateTime . Now . Month , System . DateTime . Now . Day ) ;
   selectedDate = displayedMonth ;
   RefreshCalendar (  ) ;
   SelectCell ( FindCell ( selectedDate ) ) ;
   // The ring is given the value of CompletionRate() multiplied by 100, as an integer. The text shows the
   // same scaled value.
   progressRing . Value = System . Convert . ToInt32 ( plan . CompletionRate (  ) * 100 ) ;
   progressRing . Text = AiChat.NumericHelpers . FormatNumber ( plan . CompletionRate (  ) * 100 , 3 ) + StringTable . typ (  ) ;
   // A nonzero CompletedCount() takes priority over PartialCount(). The last branch is reached only when both
   // are zero.
   if ( plan . CompletedCount (  ) > 0 ) {
    // Chooses a different suffix string when the count is above one. The same rule applies in the
    // partial branch.
    string suffix = plan . CompletedCount (  ) > 1 ? StringTable . GetString72 (  ) : StringTable . GetString3 (  ) ;
    statusLabel . Text = string . Format ( StringTable . xuh (  ) , plan . CompletedCount (  ) , suffix ) ;
    statusLabel . ForeColor = Theme . GridColor ;
   } else if ( plan . PartialCount (  ) > 0 ) {
    string suffix = plan . PartialCount (  ) > 1 ? StringTable . GetString72 (  ) : StringTable . GetString3 (  ) ;
    statusLabel . Text = string . Format ( StringTable . xui (  ) , plan . PartialCount (  ) , suffix ) ;
    statusLabel . ForeColor = Theme . HoverColor ;
   } else {
    statusLabel . Text = StringTable . xuj (  ) ;
    statusLabel . ForeColor = Theme . HoverColor ;
   }
   // Colours the ring to match the status label, so its colour follows the branch taken above.
   progressRing . ProgressColor = statusLabel . ForeColor ;
   progressRing . ForeColor = statusLabel . ForeColor ;
  } ) ;
  if ( ! form . Visible ) {
   Show (  ) ;
  }
 }
 private void BuildForm (  ) {
  // Built maximized with a 900 by 600 minimum size. The caption is the title plus a fixed suffix.
  form = new System.Windows.Forms.Form (  ) { Width = 600 , Height = 500 , Icon = Admissions.ImageCatalog . BrandIcon , Text = string . Concat ( title , StringTable . xgw (  ) ) , WindowState = System.Windows.Forms.FormWindowState.Maximized , BackColor = System.Drawing.Color.White , MinimumSize = new System.Drawing.Size ( 900 , 600 ) } ;
  System.Drawing.Color toolbarColor = Theme . SecondaryColor ;
  toolbar = new Dialogs.ItemLayoutPanel ( toolbarColor , 36 , 8 ) ;
  Dialogs.EventSlot newButton = ControlFactory . CreateImageMenuItem ( StringTable . xgx (  ) , ZenteVia.Properties.Resources.create_new , Lib.ItemAlignment.Left , StringTable . xgy (  ) , 26 , 36 ) ;
  toolbar . AddItem ( ( Dialogs.ItemBase ) newButton ) ;
  newButton . SetClickHandler ( new System.EventHandler ( OnNewScheduleClick ) ) ;
  Dialogs.EventSlot reportButton = ControlFactory . CreateImageMenuItem ( StringTable . xgz (  ) , ZenteVia.Properties.Resources.table , Lib.ItemAlignment.Left , StringTable . xha (  ) , 26 , 36 ) ;
  toolbar . AddItem ( ( Dialogs.ItemBase ) reportButton ) ;
  reportButton . SetClickHandler ( new System.EventHandler ( OnReportClick ) ) ;
  form . Controls . Add ( toolbar . GetRootControl (  ) ) ;
  int margin = 20 ;
  // The width is 350 + 2 * 20 = 390, so the 350-wide grid and header fit between the left and
  // right margins.
  calendarPanel = new System.Windows.Forms.Panel (  ) { Width = 350 + margin * 2 , Height = 400 , Top = toolbar . GetRootControl (  ) . Bottom } ;
  form . Controls . Add ( calendarPanel ) ;
  System.Windows.Forms.Panel header = CreateMonthHeader ( margin ) ;
  calendarPanel . Controls . Add ( header ) ;
  System.Windows.Forms.Panel grid = CreateDayGrid ( margin ) ;
  grid . Left = margin ;
  grid . Top = header . Bottom ;
  calendarPanel . Controls . Add ( grid ) ;
  System.Windows.Forms.Panel progressPanel = CreateProgressPanel ( margin ) ;
  // The grid auto-sizes as its cells are added, so its Bottom is final by now and the progress
  // panel sits 20 pixels below it.
  progressPanel . Top = grid . Bottom + margin ;
  calendarPanel . Controls . Add ( progressPanel ) ;
  // Placed directly right of the calendar panel. LayoutControls later fixes its width and both
  // panels' heights on Load and on every Resize.
  detailsPanel = new System.Windows.Forms.Panel (  ) { Width = 500 , Height = 400 , Left = calendarPanel . Right , Top = toolbar . GetRootControl (  ) . Bottom } ;
  detailsPanel . AutoScroll = true ;
  form . Controls . Add ( detailsPanel ) ;
  CreateDayDetails ( margin ) ;
  form . Resize += OnFormResize ;
  form . Load += OnFormLoad ;
 }
 /// <summary>
 /// With margin 20 the header is 350 wide and 40 + 10 = 50 tall. Next sits at 350 - 40 = 310, and
 /// Previous at 310 - 40 - 10 = 260, so both arrows are right-aligned. The month label stays at the
 /// left.
 /// </summary>
 private System.Windows.Forms.Panel CreateMonthHeader ( int margin ) {
  int width = calendarPanel . Width - margin * 2 ;
  int buttonSize = 40 ;
  int height = buttonSize + margin / 2 ;
  System.Windows.Forms.Panel header = new System.Windows.Forms.Panel (  ) { Width = width , Height = height , Left = margin , Top = margin } ;
  monthLabel = ControlFactory . CreateLabel ( StringTable . xhb (  ) , 0 , 0 , 0 , 0 , Admissions.FontSet . LargeBoldFont ) ;
  monthLabel . AutoSize = true ;
  header . Controls . Add ( monthLabel ) ;
  previousButton = ControlFactory . CreateClickableLabel ( StringTable . GetString3 (  ) , buttonSize , buttonSize , 0 , 0 , Theme . ProgressBaseColor , Admissions.ImageCatalog . PreviousArrowImage (  ) ) ;
  nextButton = ControlFactory . CreateClickableLabel ( StringTable . GetString3 (  ) , buttonSize , buttonSize , 0 , 0 , Theme . ProgressBaseColor , Admissions.ImageCatalog . ArrowRightImage (  ) ) ;
  nextButton . Left = width - nextButton . Width ;
  header . Controls . Add ( nextButton ) ;
  previousButton . Left = nextButton . Left - previousButton . Width - 10 ;
  header . Controls . Add ( previousButton ) ;
  previousButton . Click += ( sender , args ) => {
   ChangeMonth ( -1 ) ;
  } ;
  nextButton . Click += ( sender , args ) => {
   ChangeMonth ( 1 ) ;
  } ;
  return header ;
 }
 private System.Windows.Forms.Panel CreateDayGrid ( int margin ) {
  // The grid width is capped at 350. Seven cells of 44 plus 2+2 margin take 336, so exactly seven
  // fit per row; a WrapPanel, since Mono measures a plain flow panel as one row.
  System.Windows.Forms.FlowLayoutPanel grid = new Dialogs.WrapPanel (  ) { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight , AutoSize = true , AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink , MaximumSize = new System.Drawing.Size ( calendarPanel . Width - margin * 2 , 0 ) } ;
  int spacing = 2 ;
  System.Windows.Forms.Padding cellMargin = new System.Windows.Forms.Padding ( spacing ) ;
  // Gives 50 - 4 - 2 = 44 pixels per cell, leaving room for the 2-pixel margin on each side.
  int cellSize = 50 - spacing * 2 - 2 ;
  int headerHeight = 30 ;
  // The seven weekday headers are added first, so they fill the first row. The 42 day cells follow
  // as six week rows, with index 0 at the top left.
  foreach ( string dayName in new string [] { StringTable . xhc (  ) , StringTable . xhd (  ) , StringTable . xhe (  ) , StringTable . xhf (  ) , StringTable . xhg (  ) , StringTable . xhh (  ) , StringTable . xhi (  ) } ) {
   System.Windows.Forms.Label dayLabel = ControlFactory . CreateLabel ( dayName , 0 , 0 , cellSize , headerHeight , Admissions.FontSet . MediumBoldFont ) ;
   dayLabel . TextAlign = System.Drawing.ContentAlignment.MiddleCenter ;
   dayLabel . Margin = cellMargin ;
   grid . Controls . Add ( dayLabel ) ;
  }
  dayCells = new System.Collections.Generic.List < Chat.BadgePanel > (  ) ;
  // Six rows of seven cover any month: a start offset of up to 6 plus up to 31 days needs at most
  // 37 cells.
  for ( int i = 0 ; i < 42 ; i ++ ) {
   Chat.BadgePanel cell = new Chat.BadgePanel (  ) { Width = cellSize , Height = cellSize , Margin = cellMargin } ;
   cell . SetSelectedBorderColor ( Theme . LinkColor ) ;
   cell . SetHighlightColor ( CellHighlightColor ) ;
   cell . SetNormalColor ( System.Drawing.Color.WhiteSmoke ) ;
   cell . SetFillBandColor ( Theme . LightestColor ) ;
   cell . SetEmptyBandColor ( Theme . InputColor ) ;
   cell . SetShowCount ( false ) ;
   cell . SetCornerRadius ( 6 ) ;
   cell . Cursor = System.Windows.Forms.Cursors.Hand ;
   // Stores the 1-based grid position. SetShowCount(false) keeps it from being drawn, and
   // GetCellDate uses it to tell leading and trailing days apart.
   cell . SetCount ( i + 1 ) ;
   cell . Font = Admissions.FontSet . MediumFont ;
   grid . Controls . Add ( cell ) ;
   cell . Invalidate (  ) ;
   dayCells . Add ( cell ) ;
   // cell is declared inside the loop body, so each handler captures its own cell.
   cell . Click += ( sender , args ) => {
    SelectCell ( cell ) ;
   } ;
  }
  return grid ;
 }
 private System.Windows.Forms.Panel CreateProgressPanel ( int margin ) {
  int width = calendarPanel . Width - margin * 2 ;
  int ringSize = 80 ;
  System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel (  ) { Left = margin , Width = width , Height = ringSize } ;
  CalendarForm self = this ;
  App.Controls.ProgressBar2 ring = new App.Controls.ProgressBar2 (  ) ;
  ring . Shape = App.Controls.ProgressBar2.ProgressBarShape.RING ;
  ring . Width = ringSize ;
  ring . Height = ringSize ;
  ring . Top = 0 ;
  ring . ShowNeedle = false ;
  ring . TrackColor = Theme . ProgressBaseColor ;
  ring . ProgressColor = Theme . HoverColor ;
  ring . StartCap = System . Drawing . Drawing2D . LineCap . NoAnchor ;
  ring . EndCap = System . Drawing . Drawing2D . LineCap . NoAnchor ;
  ring . OutlineWidth = 0 ;
  ring . BarThickness = 10 ;
  ring . Font = Admissions.FontSet . MediumBoldFont ;
  ring . ForeColor = Theme . HoverColor ;
  ring . Value = 0 ;
  ring . Text = StringTable . GetString3 (  ) ;
  self . progressRing = ring ;
  panel . Controls . Add ( progressRing ) ;
  // Placed at the ring's right edge plus 10, which is 90, with width 350 - 80 = 270, and as tall
  // as the ring.
  statusLabel = ControlFactory . CreateLabel ( StringTable . GetString49 (  ) , 0 , progressRing . Right + 10 , width - ringSize , ringSize , Admissions.FontSet . LargeBoldFont ) ;
  statusLabel . TextAlign = System.Drawing.ContentAlignment.MiddleLeft ;
  statusLabel . ForeColor = System.Windows.Forms.ControlPaint . Dark ( Theme . GridColor ) ;
  panel . Controls . Add ( statusLabel ) ;
  return panel ;
 }
 /// <summary>
 /// Stacks the day title, the summary badge and the entries panel from top to bottom. Each Top is
 /// taken once from the Bottom of the control above it.
 /// </summary>
 private void CreateDayDetails ( int margin ) {
  System.DateTime now = System.DateTime.Now ;
  dayTitleLabel = ControlFactory . CreateLabel ( now . ToString ( StringTable . xhj (  ) ) , margin , margin , 0 , 0 , Admissions.FontSet . LargeBoldFont ) ;
  dayTitleLabel . AutoSize = true ;
  detailsPanel . Controls . Add ( dayTitleLabel ) ;
  daySummaryLabel = ControlFactory . CreateTextBadge ( StringTable . xhk (  ) , Theme . LightColor , null ) ;
  daySummaryLabel . Width = 320 ;
  daySummaryLabel . Left = dayTitleLabel . Left ;
  daySummaryLabel . Top = dayTitleLabel . Bottom + 6 ;
  daySummaryLabel . Text = StringTable . GetString3 (  ) ;
  detailsPanel . Controls . Add ( daySummaryLabel ) ;
  dayEntriesPanel = new System.Windows.Forms.FlowLayoutPanel (  ) { FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight , AutoSize = true , AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink , Left = margin , Top = daySummaryLabel . Bottom + 4 } ;
  detailsPanel . Controls . Add ( dayEntriesPanel ) ;
 }
 /// <summary>
 /// Handles steps of one month. For example, December plus 1 gives month 13, which becomes January
 /// of the next year. The selection is then reapplied. If the selected date is not among the 42
 /// cells shown, FindCell returns null, SelectCell clears the highlight, and the details pane keeps
 /// its old content.
 /// </summary>
 private void ChangeMonth ( int offset ) {
  int year = displayedMonth . Year ;
  int month = displayedMonth . Month + offset ;
  if ( month < 1 ) {
   year -- ;
   month = 12 ;
  } else if ( month > 12 ) {
   year ++ ;
   month = 1 ;
  }
  displayedMonth = new System.DateTime ( year , month , 1 ) ;
  RefreshCalendar (  ) ;
  SelectCell ( FindCell ( selectedDate ) ) ;
 }
 /// <summary>
 /// The grid starts on the Sunday on or before the 1st, because DayOfWeek counts Sunday as 0. If
 /// the 1st is a Wednesday (3), cells 0 to 2 show the previous month, drawn white and disabled. A
 /// day with a plan shows a fill band when it is done (level 1) or already past (level 0). Future
 /// unfinished days show no band.
 /// </summary>
 private void RefreshCalendar (  ) {
  int year = displayedMonth . Year ;
  int month = displayedMonth . Month ;
  System.DateTime firstDay = new System.DateTime ( year , month , 1 ) ;
  int offset = ( int ) firstDay . DayOfWeek ;
  System.DateTime day = firstDay . AddDays ( - offset ) ;
  System.DateTime today = new System.DateTime ( System . DateTime . Now . Year , System . DateTime . Now . Month , System . DateTime . Now . Day ) ;
  for ( int i = 0 ; i < 42 ; i ++ ) {
   Chat.BadgePanel cell = dayCells [ i ] ;
   cell . Text = day . Day . ToString (  ) ;
   cell . SetNormalColor ( day . Month == month ? System.Drawing.Color.WhiteSmoke : System.Drawing.Color.White ) ;
   cell . Enabled = day . Month == month ;
   cell . SetIsHighlighted ( today . Equals ( day ) ) ;
   if ( schedule . HasDay ( day . Year , day . Month , day . Day ) ) {
    bool isDone = schedule . FindDay ( day . Year , day . Month , day . Day ) . AllDone (  ) ;
    // The non-short-circuit | evaluates both sides here, with the same result as ||.
    if ( day < today | isDone ) {
     cell . SetShowFillBand ( true ) ;
     cell . SetFillLevel ( isDone ? 1f : 0f ) ;
    } else {
     cell . SetShowFillBand ( false ) ;
    }
   } else {
    cell . SetShowFillBand ( false ) ;
   }
   day = day . AddDays ( 1 ) ;
   cell . Invalidate (  ) ;
  }
  monthLabel . Text = displayedMonth . ToString ( StringTable . xhl (  ) ) ;
 }
 /// <summary>
 /// Walks the same 42 dates as RefreshCalendar from the same starting Sunday, so both methods must
 /// compute that start identically. It returns null for a date outside the grid or one with a
 /// nonzero time.
 /// </summary>
 private Chat.BadgePanel FindCell ( System.DateTime date ) {
  int year = displayedMonth . Year ;
  int month = displayedMonth . Month ;
  System.DateTime firstDay = new System.DateTime ( year , month , 1 ) ;
  int offset = ( int ) firstDay . DayOfWeek ;
  System.DateTime day = firstDay . AddDays ( - offset ) ;
  for ( int i = 0 ; i < 42 ; i ++ ) {
   Chat.BadgePanel cell = dayCells [ i ] ;
   if ( day == date ) {
    return cell ;
   }
   day = day . AddDays ( 1 ) ;
  }
  return null ;
 }
 /// <summary>
 /// Works out the month from the stored 1-based position and the shown day number. If the day
 /// number is larger than the position, the cell is a leading day of the previous month, for
 /// example position 2 showing 30. If the position minus the day number exceeds 28, the cell is a
 /// trailing day of the next month, for example position 40 showing 5 gives 35. Month 0 or 13 then
 /// wraps the year.
 /// </summary>
 private System.DateTime GetCellDate ( Chat.BadgePanel cell ) {
  int index = cell . GetCount (  ) ;
  int dayNumber = System . Convert . ToInt32 ( cell . Text ) ;
  int year = displayedMonth . Year ;
  int month = displayedMonth . Month ;
  if ( dayNumber > index ) {
   month -- ;
  } else if ( index - dayNumber > 28 ) {
   month ++ ;
  }
  if ( month < 1 ) {
   year -- ;
   month = 12 ;
  } else if ( month > 12 ) {
   year ++ ;
   month = 1 ;
  }
  return new System.DateTime ( year , month , dayNumber ) ;
 }
 /// <summary>
 /// Moves the highlight and rebuilds the details pane for the new date. A null cell only removes
 /// the highlight and leaves selectedDate and the pane untouched.
 /// </summary>
 private void SelectCell ( Chat.BadgePanel cell ) {
  if ( selectedCell != null ) {
   selectedCell . SetIsSelected ( false ) ;
   selectedCell . Invalidate (  ) ;
  }
  if ( cell == null ) {
   selectedCell = cell ;
   return ;
  }
  cell . SetIsSelected ( true ) ;
  cell . Invalidate (  ) ;
  selectedCell = cell ;
  System.DateTime date = GetCellDate ( cell ) ;
  dayTitleLabel . Text = date . ToString ( StringTable . xhm (  ) ) ;
  int year = date . Year ;
  int month = date . Month ;
  int day = date . Day ;
  System.Windows.Forms.Padding entryMargin = new System.Windows.Forms.Padding ( 4 ) ;
  selectedDate = date ;
  // The old entry views are removed before the HasDay check, so a day without a plan shows an
  // empty list under the no-plan text.
  dayEntriesPanel . Controls . Clear (  ) ;
  if ( ! schedule . HasDay ( year , month , day ) ) {
   daySummaryLabel . Text = StringTable . xhk (  ) ;
   return ;
  }
  DaySchedule daySchedule = schedule . FindDay ( year , month , day ) ;
  daySummaryLabel . Text = StringTable . xhn (  ) + App.Controls.FormatHelper . ToShortDuration ( daySchedule . TotalHours (  ) * 60 ) ;
  System.DateTime today = new System.DateTime ( System . DateTime . Now . Year , System . DateTime . Now . Month , System . DateTime . Now . Day ) ;
  // Today and later days are editable and past days are read-only. The flag and the entry index go
  // to each ActivityRecordPanel.
  bool editable = date >= today ;
  for ( int i = 0 ; i < daySchedule . Entries . Count ; i ++ ) {
   ActivityRecordPanel item = new ActivityRecordPanel ( daySchedule . Entries [ i ] , OnEntryChosen ) ;
   System.Windows.Forms.Control view = item . BuildPanel ( i , editable ) ;
   view . Margin = entryMargin ;
   dayEntriesPanel . Controls . Add ( view ) ;
  }
 }
 /// <summary>
 /// Does nothing unless a callback was supplied. The form is closed before the callback runs.
 /// </summary>
 private void OnEntryChosen ( ResumeInfo entry ) {
  if ( EntrySelected != null ) {
   form . Close (  ) ;
   try {
    EntrySelected ?. Invoke ( entry ) ;
   } catch {
   }
  }
 }
 /// <summary>
 /// Sizes the panels to the client area. For example, with an 1200 by 800 client and the calendar
 /// panel ending at 390, the details pane is 810 wide. The entries panel is then capped at 810 - 44
 /// = 766 wide, with no height cap, so it wraps downward.
 /// </summary>
 public void LayoutControls (  ) {
  int width = form . ClientSize . Width ;
  int height = form . ClientSize . Height ;
  int margin = 22 ;
  toolbar . GetRootControl (  ) . Width = width ;
  calendarPanel . Height = height - calendarPanel . Top ;
  detailsPanel . Height = height - detailsPanel . Top ;
  detailsPanel . Width = width - calendarPanel . Right ;
  dayEntriesPanel . MaximumSize = new System.Drawing.Size ( detailsPanel . Width - margin * 2 , 0 ) ;
 }
 public void Show (  ) {
  form . ShowDialog (  ) ;
 }
 /// <summary>
 /// Builds one table row per day in schedule.Days order. Each row holds the 1-based number, the
 /// date, each entry's name, title and note, the total duration and a status. The rows are wrapped
 /// with a style, a header and the page shell, all taken from StringTable, and rendered in a
 /// WebBrowser through DocumentText.
 /// </summary>
 private void ShowReport (  ) {
  string rows = StringTable . xho (  ) ;
  int dayCount ;
  string style , header ;
  {
   dayCount = schedule . Days . Count ;
   int index = 0 ;
   for ( ; index < dayCount ; index ++ ) {
    string row = StringTable . urg (  ) + ( index + 1 ) + StringTable . tct (  ) ;
    DaySchedule day = schedule . Days [ index ] ;
    System.DateTime date = App.Controls.FormatHelper . FromUnixSeconds ( day . Expiry ) ;
    row = row + StringTable . urg (  ) + date . ToString ( StringTable . xhp (  ) ) + StringTable . tct (  ) ;
    string entries = StringTable . GetString3 (  ) ;
    string status ;
    foreach ( ResumeInfo entry in day . Entries ) {
     entries = entries + StringTable . uvp (  ) + entry . Name + StringTable . sub (  ) + entry . Title + StringTable . til (  ) + entry . Note + StringTable . uvq (  ) ;
    }
    row = row + StringTable . xhq (  ) + entries + StringTable . xhr (  ) ;
    row = row + StringTable . urg (  ) + App.Controls.FormatHelper . ToShortDuration ( day . TotalHours (  ) * 60 ) + StringTable . tct (  ) ;
    // Done is checked first, so a finished past day is reported as done and never as overdue. The
    // third status covers days that are neither done nor overdue.
    status = day . AllDone (  ) ? StringTable . xga (  ) : day . IsOverdue (  ) ? StringTable . xfz (  ) : StringTable . ury (  ) ;
    row = row + StringTable . urg (  ) + status + StringTable . tct (  ) ;
    rows = rows + StringTable . tco (  ) + row + StringTable . tcr (  ) ;
   }
  }
  style = StringTable . xhs (  ) ;
  // The header carries the value from AppState.BuildBaseUrl, the selected country and this form's
  // title.
  header = StringTable . xht (  ) + AppState . BuildBaseUrl (  ) + StringTable . xhu (  ) ;
  header = header + StringTable . xhv (  ) + AppState . SelectedCountry + StringTable . xhu (  ) ;
  header = header + StringTable . xhw (  ) + title + StringTable . xhx (  ) ;
  rows = StringTable . xhy (  ) + style + StringTable . xhz (  ) + header + StringTable . xia (  ) + rows + StringTable . xib (  ) ;
  System.Windows.Forms.WebBrowser reportBrowser = new System.Windows.Forms.WebBrowser (  ) { ScrollBarsEnabled = true } ;
  reportBrowser . DocumentText = rows ;
  Dialogs.ModalDialog report = ControlFactory . CreateModal ( NiceViews.ModalSize.LARGE , NiceViews.ModalSize.LARGE ) ;
  report . AddSizedControl ( reportBrowser , 1f , 1f , false , StringTable . GetString3 (  ) ) ;
  report . Title = StringTable . xic (  ) ;
  report . AddCancelButton ( StringTable . GetString10 (  ) ) ;
  // The print action opens the browser's own print dialog for the rendered report.
  report . PrependActionButton ( StringTable . GetString51 (  ) , null , ( sender , args ) => {
   reportBrowser . ShowPrintDialog (  ) ;
  } , StringTable . GetString3 (  ) , StringTable . GetString3 (  ) ) ;
  report . ShowDialog (  ) ;
 }
 /// <summary>
 /// Computed once when the type is initialised, as Theme.IconColor lightened by half. Every cell
 /// uses it as the highlight for today.
 /// </summary>
 private static System.Drawing.Color CellHighlightColor = System.Windows.Forms.ControlPaint . Light ( Theme . IconColor , 0.5f ) ;
 private void OnNewScheduleClick ( object sender , System.EventArgs e ) {
  // Preselects the materials of the current plan, so this needs schedule to be set.
  ShowNewScheduleDialog ( schedule . MaterialCodes (  ) ) ;
 }
 private void OnReportClick ( object sender , System.EventArgs e ) {
  ShowReport (  ) ;
 }
 private void OnFormResize ( object sender , System.EventArgs e ) {
  LayoutControls (  ) ;
 }
 private void OnFormLoad ( object sender , System.EventArgs e ) {
  // Runs the first layout once the real client size is known. OnFormResize repeats it after every
  // size change.
  LayoutControls (  ) ;
 }
}
/// <summary>
/// Opens a large modal with a report-type combo box holding one option and a browser pane whose
/// height follows its loaded document.
/// </summary>
internal class SummaryReportForm {
 private const string ReportTitle = "Summary Report" ;
 private string title ;
 private Admissions.LectureFolder folder ;
 private Dialogs.ModalDialog dialog ;
 private System.Windows.Forms.ComboBox reportTypeBox ;
 private System.Windows.Forms.WebBrowser reportBrowser ;
 public SummaryReportForm ( string title , Admissions.LectureFolder folder ) {
  this . title = title ;
  this . folder = folder ;
 }
 public void ShowReportDialog (  ) {
  dialog = ControlFactory . CreateModal ( NiceViews.ModalSize.LARGE , NiceViews.ModalSize.LARGE ) ;
  reportTypeBox = ControlFactory . CreateComboBox ( 100 , 0 , 0 , null ) ;
  System.Windows.Forms.ComboBox.ObjectCollection items = reportTypeBox . Items ;
  object [] options = new string [] {
   StringTable . xid (  )
  } ;
  items . AddRange ( options ) ;
  dialog . AddControl ( reportTypeBox , 0.5f , false , StringTable . GetString3 (  ) ) ;
  reportBrowser = ControlFactory . CreateWebBrowser ( 0 , 0 , 100 , 200 ) ;
  dialog . AddControl ( reportBrowser , 1f , false , StringTable . GetString3 (  ) ) ;
  dialog . AddCancelButton ( StringTable . GetString10 (  ) ) ;
  dialog . PrependActionButton ( StringTable . GetString51 (  ) , null , ( sender , args ) => {
   reportBrowser . ShowPrintDialog (  ) ;
  } , StringTable . GetString3 (  ) , StringTable . GetString3 (  ) ) ;
  // Attached before any document is loaded, so each completed load resizes the browser.
  reportBrowser . DocumentCompleted += App.Controls.ControlLayoutHelpers . FitWebBrowserHeight ;
  dialog . Title = folder . Name + StringTable . vir (  ) ;
  // Subscribing before setting SelectedIndex makes the handler run once for the initial selection,
  // before the dialog is shown.
  reportTypeBox . SelectedIndexChanged += OnReportTypeChanged ;
  reportTypeBox . SelectedIndex = 0 ;
  dialog . ShowDialog (  ) ;
 }
 private void OnReportTypeChanged ( object sender , System.EventArgs e ) {
  if ( reportTypeBox . SelectedIndex < 0 ) {
   return ;
  }
  // Matches the combo text against the same StringTable option that was added to the list.
  if ( reportTypeBox . Text == StringTable . xid (  ) ) {
   LoadSummary (  ) ;
  }
 }
 private void LoadSummary (  ) {
 }
}
}
