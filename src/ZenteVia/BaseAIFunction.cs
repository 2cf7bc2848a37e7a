using Dialogs;
using System;
using System.Collections.Generic;
using System.Reflection;
using App;
using App.Navigation;
using Chat;
using System.Linq;
using AiChat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZenteVia
{
    /// <summary>
    /// Base model class for ai_functions tool calls, 
    /// instantiated via ai_tool_handler on ResponseMessage.ToolCalls.
    /// 
    /// Used by ai_functions_file.json as a way to expose app internal methods.
    /// Requires a class name version of the ai_function from ai_functions_file.json, 
    /// with the same namespace as this class.
    /// </summary>
    abstract class BaseAIFunction
    {
        public UiAction UIAction { get; set; }
        public Dictionary<string, object> ParameterData { get; set; }
            = new Dictionary<string, object>();

        /// <summary>
        /// The Id of the function, corresponding to the Id of the function call.
        /// </summary>
        protected string Id { get; set; } = StringTable.GetString3();

        /// <summary>
        /// Empty arguments keep the previous ParameterData, which starts as an empty dictionary.
        /// </summary>
        public void SetParameters(ToolCall toolCall)
        {
            Id = toolCall.Id();
            if (!string.IsNullOrEmpty(toolCall.Arguments()))
            {
                ParameterData
                    = JsonConvert.DeserializeObject<Dictionary<string, object>>(toolCall.Arguments());
            }
        }

        /// <summary>
        /// Returns a response in the format of the ai_function call response.
        /// Will return an internal error response if an exception was encountered.
        /// </summary>
        public Chat.ChatMessage GetResponse()
        {
            // Unregistered users get an error reply without the function running.
            if (!AppState.IsRegistered)
            {
                Chat.ChatMessage errorMessage = new Chat.ChatMessage(StringTable.ulu());
                errorMessage.SetName(StringTable.ulv());
                errorMessage.SetAnnotation(Id);
                return errorMessage;
            }

            // Any exception from Execute, including missing required parameters, becomes a generic
            // error message rather than propagating.
            try
            {
                ParameterBag res = Execute();

                Chat.ChatMessage resultMessage = new Chat.ChatMessage(StringTable.ulu());
                // The result is sent as JSON text.
                resultMessage.SetName(JsonConvert.SerializeObject(res.ToDictionary()));
                resultMessage.SetAnnotation(Id);
                return resultMessage;
            }
            catch (Exception)
            {
                Chat.ChatMessage errorMessage = new Chat.ChatMessage(StringTable.ulu());
                errorMessage.SetName(StringTable.ulw());
                errorMessage.SetAnnotation(Id);
                return errorMessage;
            }
        }

        /// <summary>
        /// Implements the ai_function call.
        /// Should always return a ParameterBag object.
        /// </summary>
        /// <returns>ParameterBag</returns>
        public abstract ParameterBag Execute();

        /// <summary>
        /// Optionally determines text that should be displayed while executing
        /// </summary>
        public abstract string GetBusyMessage();

        /// <summary>
        /// If an optional parameter exists, use it instead of using a default value.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>True if parameter exists</returns>
        public bool ParameterExists(string key)
        {
            return ParameterData.ContainsKey(key);
        }

        /// <summary>
        /// Instantiates a class from BaseAIFunction.
        /// </summary>
        /// <param name="classBaseName"></param>
        public static BaseAIFunction InstantiateFromString(string classBaseName)
        {
            // The class name is built as namespace plus separator plus the tool name with one
            // substring removed plus a suffix, so tool names map to "<Name>AIFunction"-style
            // classes.
            var classNamespace = typeof(BaseAIFunction).Namespace + StringTable.GetString18();
            var classFullName = classNamespace + classBaseName.Replace(StringTable.GetString49(), StringTable.GetString3()) + StringTable.ulx();

            //Check if class exists
            Type functionType = Assembly.GetExecutingAssembly().GetType(classFullName, false, true);
            if(functionType != null)
            {
                // Rejects types that exist but do not derive from this base.
                if (!typeof(BaseAIFunction).IsAssignableFrom(functionType))
                {
                    return null;
                }

                if(Activator.CreateInstance(functionType) is BaseAIFunction instanceClass)
                {
                    return instanceClass;
                }
            }


            return null;
        }
    }
}
