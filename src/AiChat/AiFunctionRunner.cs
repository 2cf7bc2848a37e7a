using App;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AiChat
{
    /// <summary>
    /// Holds the tool definitions offered to the model and runs the tool calls the model returns.
    /// </summary>
    class AiFunctionRunner
    {
        /// <summary>
        /// The list of available functions that the model can utilize.
        /// </summary>
        List<ChatEntry> functions = new List<ChatEntry>();

        /// <summary>
        /// Action that will be executed by ai_function when tool handler is handled.
        /// Params: function id string, status text string, complete boolean.
        /// Usage: onBusy(call.id, 'text', true);
        /// </summary>
        Action<string, string, bool> busyCallback;

        /// <summary>
        /// Initializes the available functions list by loading the definition from the resource file.
        /// </summary>
        public void LoadFunctions()
        {
            // Clearing first means a failed load leaves an empty list rather than stale or
            // half-duplicated entries.
            functions.Clear();
            try
            {
                // Any parse or format error in the resource is swallowed, leaving only the
                // functions loaded before the failure.
                List<Dictionary<string, object>> jsonFunctions = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ZenteVia.Properties.Resources.ai_functions_file);
                foreach (var availFunc in jsonFunctions)
                {
                    ChatEntry newFunc = new ChatEntry();
                    newFunc.Role(StringTable.uls());
                    newFunc.Message(new ChatMessage(availFunc));
                    functions.Add(newFunc);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Executes the tool using the list of actions.
        /// </summary>
        /// <param name="toolActions"></param>
        /// <param name="onComplete">
        /// Delegate method called after all the toolActions are completed.
        /// Params: List of ToolResponse, resulting UI Action
        /// </param>
        public async void RunToolCalls(List<ToolCall> toolActions,
            Action<List<Chat.ChatMessage>, UiAction> onComplete)
        {
            UiAction uiAction = null;
            // All tool calls run sequentially on one background task; onComplete is invoked only
            // after every call has finished.
            List<Chat.ChatMessage> resultList = await Task.Run(() =>
            {
                List<Chat.ChatMessage> responseList = new List<Chat.ChatMessage>();
                // A failing call is skipped without adding a response, so the result list can be
                // shorter than the input list.
                foreach (ToolCall actions in toolActions)
                {
                    try
                    {
                        // A name with no matching class yields null, and the next line throws into
                        // the catch below.
                        ZenteVia.BaseAIFunction newFunction = ZenteVia.BaseAIFunction.InstantiateFromString(actions.FunctionName());
                        newFunction.SetParameters(actions);
                        busyCallback?.Invoke(actions.Id(), newFunction.GetBusyMessage(), true);
                        responseList.Add(newFunction.GetResponse());

                        // When several calls set a UI action, the last one wins.
                        if (newFunction.UIAction != null)
                        {
                            uiAction = newFunction.UIAction;
                        }
                    }
                    catch (Exception)
                    {
                       
                    }

                    // The busy indicator is always closed for each call, including ones that
                    // threw.
                    busyCallback?.Invoke(actions.Id(), StringTable.GetString3(), false);
                }

                return responseList;
            });

            onComplete?.Invoke(resultList, uiAction);
        }

        /// <summary>
        /// Gets or sets the list of available functions that the AI model can utilize.
        /// </summary>
        public List<ChatEntry> Functions() => functions;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Functions(List<ChatEntry> x) => functions = x;
        
        public Action<string, string, bool> BusyCallback() => busyCallback;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void BusyCallback(Action<string, string, bool> x) => busyCallback = x;
    }
}
