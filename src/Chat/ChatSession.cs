/*
 * Keeps an ordered chat history and drives a request loop against an API client. SendRequest
 * builds a payload off the calling thread and posts it, with HandleResponse as the callback.
 * HandleResponse stores token balances and appends the returned message. A reply without tool
 * calls is reported as final; a reply with tool calls goes to the function runner, whose results
 * are appended before another request is sent. newMessageCount counts the trailing messages added
 * since the last reset, so a failed exchange can be rolled back, and retryCount caps how many
 * tool-call rounds can chain before an error is raised.
 */
using Dialogs;
using AiChat;
using App.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static App.StringTable;

namespace Chat {
    class ChatSession {
        #region "Properties"
        List<ChatMessage> messages = [];
        public List<ChatMessage> Messages() => messages;
        public void SetMessages(List<ChatMessage> x) => messages = x;
        string systemPrompt = GetString3();
        public string SystemPrompt() => systemPrompt;
        public void SetSystemPrompt(string x) => systemPrompt = x;
        /// <summary>
        /// Number of history entries after which BuildRequestData stops walking back, checked only
        /// at non-tool messages.
        /// </summary>
        int historyLimit = 10;
        public int HistoryLimit() => historyLimit;
        public void SetHistoryLimit(int x) => historyLimit = x;

        Action<string, UiAction> errorOccurred;
        Action<ChatMessage, bool, UiAction> messageReceived;
        bool hasUsage;
        public bool HasUsage() => hasUsage;
        /// <summary>
        /// Raised by every Add method and by OnToolResults, and zeroed only by Reset and
        /// ResetNewMessageCount. RecentMessages and RemoveRecentMessages treat it as the number of
        /// trailing messages in the current turn.
        /// </summary>
        int newMessageCount = 0;

        float temperature = 0.1f;

        AiFunctionRunner functionRunner;
        /// <summary>
        /// Set by OnToolResults, then handed to the next error or final-message handler and
        /// cleared.
        /// </summary>
        UiAction pendingUiAction = null;

        int retryCount = 0;
        /// <summary>
        /// Example: tool-call replies one to four raise retryCount from 0 to 4 and run tools. A
        /// fifth consecutive tool-call reply finds 4 and raises the error instead.
        /// </summary>
        const int MaxRetryCount = 4;
        #endregion

        #region "Events"
        public void AddErrorOccurredHandler(Action<string, UiAction> handler) => errorOccurred += handler;
        public void RemoveErrorOccurredHandler(Action<string, UiAction> handler) => errorOccurred -= handler;
        public void AddMessageReceivedHandler(Action<ChatMessage, bool, UiAction> handler) => messageReceived += handler;
        public void RemoveMessageReceivedHandler(Action<ChatMessage, bool, UiAction> handler) => messageReceived -= handler;
        #endregion

        ApiClient apiClient;

        Action<string, string, bool> statusCallback { get; set; }

        public Action<string, string, bool> StatusCallback() => statusCallback;

        /// <summary>
        /// Also forwarded to the function runner, so busy status from tool execution goes to the
        /// same callback.
        /// </summary>
        public void SetStatusCallback(Action<string, string, bool> callback) {
            this.statusCallback = callback;
            functionRunner.BusyCallback(callback);
        }
        public ChatSession(string systemPrompt, Action<string, string, bool> statusCallback) {
            SetSystemPrompt(systemPrompt);
            this.statusCallback = statusCallback;

            apiClient = new();

            // 传入动作来源 & 注册事件委托
            functionRunner = new();
            // Functions are loaded once here, and BuildRequestData adds them to every request
            // while the list is non-empty.
            functionRunner.BusyCallback(this.statusCallback);
            functionRunner.LoadFunctions();
        }

        // 添加消息
        public ChatMessage AddUserMessage(string text) {
            ChatMessage message = new ChatMessage(text, uue());

            newMessageCount++;

            Messages().Add(message);

            return message;
        }
        public ChatMessage AddAssistantMessage(string text) {
            ChatMessage message = new ChatMessage(text, uud());

            newMessageCount++;

            Messages().Add(message);

            return message;
        }

        /// <summary>
        /// The count is raised once by texts.Count after the loop, which is the same as raising it
        /// per message.
        /// </summary>
        public void AddUserMessages(List<string> texts) {
            foreach (string text in texts) {
                ChatMessage message = new ChatMessage(text, uue());
                Messages().Add(message);
            }
            newMessageCount += texts.Count;
        }
        /// <summary>
        /// HandleResponse stores replies through here, so a reply counts as new and is rolled back
        /// together with the rest of the turn if a later step fails.
        /// </summary>
        public ChatMessage AddMessageFromData(Dictionary<string, object> data) {
            ChatMessage message = new ChatMessage(data);

            newMessageCount++;

            Messages().Add(message);

            return message;
        }


        #region "索引历史信息"
        Dictionary<string, object> BuildRequestData() {
            // 变量存储
            Dictionary<string, object> requestData = [];
            List<Dictionary<string, object>> history = [];

            if (functionRunner.Functions().Count > 0) {
                List<Dictionary<string, object>> functions = [];
                foreach (ChatEntry entry in functionRunner.Functions()) { functions.Add(entry.ToDictionary()); }
                requestData[vic()] = functions;
            }

            // 遍历消息找到用户最后的用户提问
            bool namedTurnsOnly = Messages().Count > 0 && LastMessage().IsNamedParticipantTurn();

            // 查找历史
            for (int index = Messages().Count - 1; index >= 0; index--) {
                // 获取一条消息
                ChatMessage message = Messages()[index];

                if (!namedTurnsOnly || message.IsNamedParticipantTurn()) {
                    history.Insert(0, message.ToDictionary());
                    // Example: with a limit of 10, the loop stops at the first non-tool message
                    // once 10 entries are collected, so tool messages at the boundary can push the
                    // history past 10.
                    if (history.Count >= HistoryLimit() && !message.IsTool()) { break; }
                }
            }

            // 最后的系统提示
            history.Insert(0, new() { { vid(), vie() }, { uin(), SystemPrompt() } });

            requestData[vif()] = history;

            return requestData;
        }

        public ChatMessage LastMessage() {
            // Returns null on an empty history, which is why BuildRequestData checks Count before
            // calling it.
            if (Messages().Count == 0) { return null; }

            return Messages()[Messages().Count - 1];
        }

        public List<ChatMessage> LastTwoMessages() {
            List<ChatMessage> result = [];

            // Kept in chronological order, with fewer items when fewer than two messages exist.
            if (Messages().Count > 1) { result.Add(Messages()[Messages().Count - 2]); }

            if (Messages().Count > 0) { result.Add(Messages()[Messages().Count - 1]); }

            return result;
        }

        /// <summary>
        /// 最后操作的消息
        /// </summary>
        /// <returns></returns>
        public List<ChatMessage> RecentMessages() {
            List<ChatMessage> result = [];

            // 遍历消息找到用户最后的用户提问
            int count = Messages().Count;
            // Example: with 5 messages and newMessageCount 2, indexes 3 and 4 are returned.
            // Negative starting indexes are skipped when the count exceeds the list length.
            for (int index = count - newMessageCount; index < count; index++) {
                if (index >= 0) {
                    result.Add(Messages()[index]);
                }
            }

            return result;
        }
        public void RemoveRecentMessages() {
            int count = Messages().Count;
            // Removing from the end backwards keeps the lower indexes valid while items are
            // deleted.
            for (int index = count - 1; index >= count - newMessageCount; index--) {
                if (index >= 0) {
                    Messages().RemoveAt(index);
                }
            }
        }
        public void ResetNewMessageCount() {
            newMessageCount = 0;
        }

        /// <summary>
        /// Clears history, new-message count and retry count together, so no rollback or retry
        /// state survives into the next conversation.
        /// </summary>
        public void Reset(string prompt) {
            Messages().Clear();

            SetSystemPrompt(prompt);

            newMessageCount = 0;
            retryCount = 0;
        }
        #endregion


        #region "接口请求"
        public async void SendRequest() {
            // The payload is built on a thread-pool thread via Task.Run, and the post happens
            // after the await completes.
            Dictionary<string, object> requestData = await Task.Run(CreateRequestData);
            apiClient.PostAmount(requestData, temperature, HandleResponse);
        }
        Dictionary<string, object> CreateRequestData() {
            return BuildRequestData();
        }
        void HandleResponse(ApiResponse response) {
            // Cleared on every response and set again only when the usage keys are found.
            hasUsage = false;
            Dictionary<string, object> data = new();
            if (response.HasKey(tjx())) {
                data = response.GetValue<Dictionary<string, object>>(tjx());

                // 更新额度信息
                LectureSettingsModel settings = new();
                // Both token counts are read once the free-token key is present, and they are
                // written to settings and saved.
                if (data.ContainsKey(vig())) {
                    settings.SetFreeTokens(Convert.ToInt32(data[vig()]));
                    settings.SetPaidTokens(Convert.ToInt32(data[vih()]));

                    hasUsage = true;
                    settings.SaveSettings();
                }
            }

            // On failure, everything added since the last ResetNewMessageCount is removed before
            // the handler runs, which includes the user's message and any tool exchange from this
            // turn.
            if (!response.IsSuccess()) {
                retryCount = 0;
                RemoveRecentMessages();
                
                errorOccurred?.Invoke(response.GetMessage(), pendingUiAction); pendingUiAction = null;
                return;
            } else {
                try {
                    // Any exception here, including a missing message key, reaches the catch,
                    // which rolls back just like a failed response.
                    Dictionary<string, object> messageData = ListConverter.ConvertTo<Dictionary<string, object>>(data[vii()]);

                    ChatMessage message = AddMessageFromData(messageData);

                    if (message.HasAttachments()) {
                        // False marks the reply as non-final, and no UI action is passed while
                        // tools are still running.
                        messageReceived?.Invoke(message, false, null);

                        // 如果超过最大重试次数
                        if (retryCount == MaxRetryCount) {
                            retryCount = 0;
                            errorOccurred(vij(), pendingUiAction); pendingUiAction = null;
                            return;
                        }

                        // 否则，重试
                        retryCount ++;
                        // The runner executes the tool calls and delivers their results to
                        // OnToolResults, which continues the loop.
                        functionRunner.RunToolCalls(message.Attachments(), OnToolResults);

                        return;
                    } else {
                        retryCount = 0;
                        // A final reply clears the retry count and delivers the pending UI action
                        // once.
                        messageReceived?.Invoke(message, true, pendingUiAction); pendingUiAction = null;
                    }
                } catch {
                    retryCount = 0;
                    RemoveRecentMessages();

                    errorOccurred?.Invoke(vik(), pendingUiAction); pendingUiAction = null;
                }
            }
        }

        /// <summary>
        /// Each result is counted as new so a later failure removes it too. Sending again then
        /// includes these results in the history.
        /// </summary>
        void OnToolResults(List<ChatMessage> results, UiAction uiAction) {
            pendingUiAction = uiAction;
            foreach (ChatMessage result in results) {
                Messages().Add(result);
                newMessageCount ++;
            }

            // 再次发送
            SendRequest();
        }
        #endregion
    }
}
