/*
 * Represents one tool call from a model response: an id, a call type and, under a separate nested
 * key, the function name and its argument string. The dictionary constructor reads these fields
 * and ToDictionary writes them back under the same StringTable keys. AiFunctionRunner.RunToolCalls
 * uses the name to instantiate a BaseAIFunction, and SetParameters parses the argument string.
 */
using App;
using Dialogs;
using System;
using System.Collections.Generic;

namespace AiChat
{
    class ToolCall
    {
	    [System.Runtime.CompilerServices.SpecialName]
	    public string Id() => id;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Id(string x) => id = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public string CallType() => callType;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void CallType(string x) => callType = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public string FunctionName() => functionName;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void FunctionName(string x) => functionName = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public string Arguments() => arguments;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Arguments(string x) => arguments = x;

        public ToolCall()
        {
          
        }

        public ToolCall(Dictionary<string, object> funcParams)
        {
            // The id and type keys are required; a missing key throws KeyNotFoundException out of
            // the constructor.
            Id(funcParams[StringTable.twr()].ToString());
            CallType(funcParams[StringTable.ulp()].ToString());
            if (HasFunction())
            {
                // The nested function entry must be present when this branch runs, and both its
                // name and arguments keys are required.
                Dictionary<string, object> funcDetails
                    = ListConverter.ConvertTo<Dictionary<string, object>>(funcParams[StringTable.uls()]);

                FunctionName(funcDetails[StringTable.stx()].ToString());
                // Arguments stays a raw string here; BaseAIFunction.SetParameters deserializes it
                // as JSON and skips that step when it is null or empty.
                Arguments(funcDetails[StringTable.ult()].ToString());
            }
        }

        string id = StringTable.GetString3();
        string callType = StringTable.GetString3();
        string functionName = StringTable.GetString3();
        string arguments = StringTable.GetString3();

        public bool HasFunction()
        {
            return CallType().Equals(CallType());
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> resultDict = new Dictionary<string, object>();
            resultDict[StringTable.twr()] = Id();
            resultDict[StringTable.ulp()] = CallType();
            if (HasFunction())
            {
                // Written as a string-to-string dictionary, unlike the object-valued outer
                // dictionary.
                resultDict[StringTable.uls()] = new Dictionary<string, string>
                {
                    { StringTable.stx(), FunctionName() },
                    { StringTable.ult(), Arguments() }
                };
            }

            return resultDict;
        }
    }
}
