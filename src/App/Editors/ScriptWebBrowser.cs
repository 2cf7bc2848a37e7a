/*
 * Hosts HTML content in a WinForms browser control and exposes it through the ContentViewer
 * interface. Calls that need a loaded document, LoadHtmlBody and InvokeScriptAsync, are queued in
 * pendingActions until OnDocumentCompleted fires; they are then replayed in order and the list is
 * emptied. Strings from page script reach DispatchMessage through the scripting object.
 * DispatchMessage parses them as a JSON object and routes each key to a registered script handler,
 * and messages that no handler claims go to the messageReceived subscribers. When autoSize is on,
 * document completion and the height script copy the body's scroll height into Height.
 */
using Dialogs;
using Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace App.Editors
{
    class ScriptWebBrowser : WebBrowser, Dialogs.ContentViewer
    {
        private bool autoSize;
        public bool GetAutoSize()
        {
            return autoSize;
        }
        public void SetAutoSize(bool value)
        {
            autoSize = value;
        }

        /// <summary>
        /// Set once the first DocumentCompleted fires and never cleared here; it decides whether a
        /// call runs now or is queued.
        /// </summary>
        private bool documentLoaded;

        private EventHandler<string> messageReceived;
        /// <summary>
        /// Adds the handler without a lock. The loop reads the field, builds the combined delegate
        /// and retries the compare-exchange until no other thread changed messageReceived between
        /// the read and the write.
        /// </summary>
        public void AddMessageHandler(EventHandler<string> value)
        {
            EventHandler<string> eventHandler = messageReceived;
            EventHandler<string> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<string> value2 = 
                    (EventHandler<string>)Delegate.Combine(eventHandler2, value);
                eventHandler = 
                    System.Threading.Interlocked.CompareExchange<EventHandler<string>>(
                        ref messageReceived, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Uses the same retry loop as AddMessageHandler but removes the handler; removing a
        /// handler that is not in the list leaves the list unchanged.
        /// </summary>
        public void RemoveMessageHandler(EventHandler<string> value)
        {
            EventHandler<string> eventHandler = messageReceived;
            EventHandler<string> eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                EventHandler<string> value2 =
                    (EventHandler<string>)Delegate.Remove(eventHandler2, value);
                eventHandler = 
                    System.Threading.Interlocked.CompareExchange<EventHandler<string>>(
                        ref messageReceived, value2, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Calls recorded while no document is loaded; OnDocumentCompleted runs them and then
        /// clears the list.
        /// </summary>
        private List<Action> pendingActions = new List<Action>();

        /// <summary>
        /// Maps a JSON property name to the action that DispatchMessage calls with that property's
        /// value.
        /// </summary>
        private Dictionary<string, Action<Dialogs.ContentViewer, object>> scriptHandlers =
            new Dictionary<string, Action<Dialogs.ContentViewer, object>>();
        public Dictionary<string, Action<Dialogs.ContentViewer, object>> GetScriptHandlers()
        {
            return scriptHandlers;
        }
        public void SetScriptHandlers(Dictionary<string, Action<Dialogs.ContentViewer, object>> value)
        {
            scriptHandlers = value;
        }

        public ScriptWebBrowser()
        {
            // Page script can reach this object as window.external, and the bridge is given a
            // callback that forwards strings into DispatchMessage.
            ObjectForScripting = new BrowserJsBridge((m) => DispatchMessage(m));
        }

        protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
        {
            base.OnDocumentCompleted(e);
            // The flag is set before the replay so that queued LoadHtmlBody calls take the direct
            // path instead of queuing themselves again.
            documentLoaded = true;
            foreach (Action action in pendingActions)
            {
                action?.Invoke();
            }
            // Clearing after the loop keeps replayed actions from running a second time on a later
            // DocumentCompleted, for example after SetDocumentText loads new text.
            pendingActions.Clear();

            // Uses the raw scroll height here, with no minimum, unlike FitHeight.
            if (GetAutoSize())
            {
                Height = Document.Body.ScrollRectangle.Height;
            }
        }

        public bool GetIsDocumentLoaded()
        {
            return documentLoaded;
        }

        public void DisableBrowserUi()
        {
            IsWebBrowserContextMenuEnabled = false;
            WebBrowserShortcutsEnabled = false;
        }

        public Control GetHostControl()
        {
            return this;
        }

        Control Dialogs.ContentViewer.GetControl()
        {
            return GetHostControl();
        }

        void Dialogs.ContentViewer.SetContent(string html, bool fitHeight)
        {
            LoadHtmlBody(html, fitHeight);
        }

        void Dialogs.ContentViewer.UpdateLayout()
        {
            RunHeightScript();
        }

        /// <summary>
        /// Turns on autoSize so that later document loads keep resizing, then sets Height to at
        /// least minHeight. For example, a 12px body with the default of 30 gives 30, and a 200px
        /// body gives 200. Exceptions, such as having no document yet, are swallowed and leave
        /// Height unchanged.
        /// </summary>
        public void FitHeight(int minHeight = 30)
        {
            SetAutoSize(true);
            try
            {
                Height = Math.Max(minHeight, Document.Body.ScrollRectangle.Height);
            }
            catch { }
        }

        /// <summary>
        /// Calls a page script function with one argument, then copies the body's scroll height to
        /// Height; any failure leaves Height as it was.
        /// </summary>
        public void RunHeightScript()
        {
            try
            {
                Document.InvokeScript(App.StringTable.xil(), new object[] { App.StringTable.xim() });
                Height = Document.Body.ScrollRectangle.Height;
            }
            catch { }
        }

        /// <summary>
        /// When the document is not ready, the arguments are captured in a closure and the replay
        /// calls this method again once loaded. Otherwise the html passes through the optional
        /// filter and replaces only the body's inner HTML.
        /// </summary>
        public void LoadHtmlBody(string html, bool fitHeight)
        {
            if (Document == null || !documentLoaded)
            {
                pendingActions.Add(() => LoadHtmlBody(html, fitHeight));
                return;
            }
            html = FilterHtml(html);
            // autoSize follows fitHeight, so a later DocumentCompleted resizes only when this call
            // asked for it.
            SetAutoSize(fitHeight);
            Document.Body.InnerHtml = html;
            if (fitHeight)
            {
                RunHeightScript();
            }
        }

        public void SetDocumentText(string text)
        {
            DocumentText = text;
        }

        private Func<string, string> htmlFilter;
        public void SetHtmlFilter(Func<string, string> filter)
        {
            htmlFilter = filter;
        }

        /// <summary>
        /// Before load, the call is queued and a fixed string is returned at once, and the queued
        /// replay's result goes nowhere. After load, the script's return value is turned into a
        /// string, or null when the script returns nothing. The method finishes synchronously
        /// despite its async signature.
        /// </summary>
        public async Task<string> InvokeScriptAsync(string script, object[] args)
        {
            if (Document == null || !documentLoaded)
            {
                pendingActions.Add(() => InvokeScriptAsync(script, args));
                return App.StringTable.GetString3();
            }
            object result = Document.InvokeScript(script, args);
            if (result == null)
            {
                return null;
            }
            return result.ToString();
        }

        public void ListenForMessages(EventHandler<string> handler)
        {
            AddMessageHandler(handler);
        }

        /// <summary>
        /// Replaces any handler already stored under the key.
        /// </summary>
        public void RegisterScriptHandler(string key, Action<Dialogs.ContentViewer, object> handler)
        {
            GetScriptHandlers()[key] = handler;
        }

        /// <summary>
        /// For example, the message {"resize":10,"x":1} with a handler only for "resize" calls that
        /// handler with 10 and counts as handled, so subscribers see nothing. Non-JSON text, a JSON
        /// array, an empty message or an empty handler table all fall through to messageReceived
        /// with the raw string. If a handler throws, the remaining keys are skipped, and the
        /// message still reaches subscribers unless an earlier key was handled.
        /// </summary>
        public void DispatchMessage(string message)
        {
            bool handled = false;
            if (GetScriptHandlers().Count > 0 && !string.IsNullOrEmpty(message))
            {
                try
                {
                    Dictionary<string, object> values =
                        JsonConvert.DeserializeObject<Dictionary<string, object>>(message);
                    if (values != null)
                    {
                        foreach (string key in values.Keys)
                        {
                            if (GetScriptHandlers().ContainsKey(key))
                            {
                                GetScriptHandlers()[key]?.Invoke(this, values[key]);
                                handled = true;
                            }
                        }
                    }
                }
                catch { }
            }
            if (!handled)
            {
                messageReceived?.Invoke(this, message);
            }
        }

        /// <summary>
        /// Returns the html unchanged when no filter is set.
        /// </summary>
        public string FilterHtml(string html)
        {
            if (htmlFilter == null)
            {
                return html;
            }
            return htmlFilter.Invoke(html);
        }
    }
}
