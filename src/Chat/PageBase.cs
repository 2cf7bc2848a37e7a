/*
 * TutorChatStore opens chat panels for tutor conversations and persists their messages through
 * TutorChatRepository as records keyed by thread, user and material, storing each message as a
 * JSON dictionary. When a dialog opens, it shows the panel, loads the opening text and then fills
 * in stored history read back from those records. PageMetrics is a plain holder for fourteen
 * integer metrics, a weight and a title. PageBase is the abstract base of the content pages: it
 * stores the host and builds the controls before any derived constructor body runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Admissions;
using App.Controls;
using App.Navigation;
using App;
using ZenteVia;

namespace Chat
{
    internal class TutorChatStore
    {
        private const string GeneralThread = "GENERAL";
        
        private const string HomeThread = "HOME";

        /// <summary>
        /// Opens a chat that starts with a full report for the current user, under thread and
        /// material codes taken from StringTable.
        /// </summary>
        public static void OpenCurrentChat(System.Action onClosed = null)
        {
            string report = ReportBuilder.BuildFullReport(UserRepository.GetCurrentUser().Name, AppState.SupportPhone);
            OpenChatDialog(StringTable.vmb(), StringTable.vmc(), report, UserRepository.GetCurrentUser().Name, onClosed);
        }

        public static void OpenChatThread(string threadCode, string materialCode, string text, System.Action onClosed = null)
        {
            OpenChatDialog(threadCode, materialCode, text, UserRepository.GetCurrentUser().Name, onClosed);
        }

        /// <summary>
        /// Builds a chat panel without showing it. The save callback turns each message into one
        /// record holding the JSON of its dictionary, its role and the current Unix seconds, and
        /// hands the whole batch to one AddChats call. The second callback reloads the thread's
        /// chats. onClosed is attached only when it is given.
        /// </summary>
        public static ChatPanel CreateChatDialog(string materialCode, string username, System.Action onClosed = null)
        {
            ChatPanel panel = new ChatPanel((threadCode, messages) =>
            {
                List<TutorChatTable> records = new List<TutorChatTable>();
                foreach(ChatMessage message in messages)
                {
                    TutorChatTable record = new TutorChatTable();
                    // Here the thread code comes from the callback argument, whereas
                    // OpenChatDialog uses its own parameter.
                    record.ThreadCode = threadCode;
                    record.Username = username;
                    record.MaterialCode = materialCode;
                    record.Data = Newtonsoft.Json.JsonConvert.SerializeObject(message.ToDictionary());
                    record.Role = message.Role();
                    record.EntryDate = FormatHelper.NowInUnixSeconds();
                    records.Add(record);
                }
                TutorChatRepository.AddChats(records);
            }, (threadCode) =>
            {
                TutorChatRepository.LoadThreadChats(threadCode);
            });
            if (onClosed != null)
            {
                panel.Dismissed += onClosed;
            }
            return panel;
        }

        /// <summary>
        /// Shows the panel over the active form, loads the opening text for the thread, and then
        /// requests the stored history, in that order.
        /// </summary>
        public static void OpenChatDialog(string threadCode, string materialCode, string text, string username, System.Action onClosed = null)
        {
            ChatPanel panel = new ChatPanel((savedThread, messages) =>
            {
                List<TutorChatTable> records = new List<TutorChatTable>();
                foreach(ChatMessage message in messages)
                {
                    TutorChatTable record = new TutorChatTable();
                    // Uses the method's threadCode rather than the callback's savedThread, so
                    // every saved message goes to the thread this dialog was opened for.
                    record.ThreadCode = threadCode;
                    record.Username = username;
                    record.MaterialCode = materialCode;
                    record.Data = Newtonsoft.Json.JsonConvert.SerializeObject(message.ToDictionary());
                    record.Role = message.Role();
                    record.EntryDate = FormatHelper.NowInUnixSeconds();
                    records.Add(record);
                }
                TutorChatRepository.AddChats(records);
            }, (clearedThread) =>
            {
                TutorChatRepository.LoadThreadChats(threadCode);
            });
            // On dismissal the panel's window is closed first, and the optional callback runs
            // after that.
            panel.Dismissed += () =>
            {
                panel.Window.Close();
                onClosed?.Invoke();
            };
            panel.ShowAt(Form.ActiveForm);
            panel.LoadConversation(text, threadCode, false);
            LoadChatRecords(threadCode, panel);
        }

        /// <summary>
        /// Reads the thread's records through a callback, rebuilds each ChatMessage from its stored
        /// JSON dictionary in record order, and passes the list to LoadHistory.
        /// </summary>
        public static void LoadChatRecords(string threadCode, ChatPanel panel)
        {
            TutorChatRepository.LoadThreadChats(threadCode, delegate(List<TutorChatTable> records)
            {
                List<ChatMessage> messages = new List<ChatMessage>();
                foreach(TutorChatTable record in records)
                {
                    messages.Add(new ChatMessage(Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(record.Data)));
                }
                panel.LoadHistory(messages);
            });
        }
    }

    /// <summary>
    /// A plain property bag with fourteen integer metrics, a weight and a title. The getters and
    /// setters add no logic.
    /// </summary>
    internal class PageMetrics
    {
        private int metric1;

        private int metric2;

        private int metric3;

        private int metric4;

        private int metric5;

        private int metric6;

        private int metric7;

        private int metric8;

        private int metric9;

        private int metric10;

        private int metric11;

        private int metric12;

        private int metric13;

        private int metric14;

        private double weight;

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public int Metric1
        {
            get { return this.metric1; }
            set { this.metric1 = value; }
        }

        public int Metric2
        {
            get { return this.metric2; }
            set { this.metric2 = value; }
        }

        public int Metric3
        {
            get { return this.metric3; }
            set { this.metric3 = value; }
        }

        public int Metric4
        {
            get { return this.metric4; }
            set { this.metric4 = value; }
        }

        public int Metric5
        {
            get { return this.metric5; }
            set { this.metric5 = value; }
        }

        public int Metric6
        {
            get { return this.metric6; }
            set { this.metric6 = value; }
        }

        public int Metric7
        {
            get { return this.metric7; }
            set { this.metric7 = value; }
        }

        public int Metric8
        {
            get { return this.metric8; }
            set { this.metric8 = value; }
        }

        public int Metric9
        {
            get { return this.metric9; }
            set { this.metric9 = value; }
        }

        public int Metric10
        {
            get { return this.metric10; }
            set { this.metric10 = value; }
        }

        public int Metric11
        {
            get { return this.metric11; }
            set { this.metric11 = value; }
        }

        public int Metric12
        {
            get { return this.metric12; }
            set { this.metric12 = value; }
        }

        public int Metric13
        {
            get { return this.metric13; }
            set { this.metric13 = value; }
        }

        public int Metric14
        {
            get { return this.metric14; }
            set { this.metric14 = value; }
        }

        public double Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

        /// <summary>
        /// This field initializer gives every new instance a StringTable title until Title is set.
        /// </summary>
        private string title = StringTable.GetString3();
    }

    /// <summary>
    /// Contract for a page hosted by PageHost: GetControl exposes its root control, Resize lays it
    /// out, LoadMaterial shows an entry, and Reset clears what that entry left behind.
    /// </summary>
    internal abstract class PageBase
    {
        protected PageHost host;

        protected abstract void BuildControls();

        public abstract Control GetControl();

        public abstract void Resize(int width, int height);

        public abstract void LoadMaterial(LectureEntry material);

        public abstract void Reset();

        public PageBase(PageHost host)
        {
            this.host = host;
            // BuildControls runs inside this constructor, before any derived constructor body. It
            // must not rely on fields that a subclass assigns in its own constructor, such as
            // SwipePage's sound player.
            this.BuildControls();
        }
    }
}
