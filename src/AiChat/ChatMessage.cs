/*
 * Holds one function definition, read from a deserialized dictionary and written back to one under
 * the same StringTable keys. LoadFrom and ToDictionary mirror each other: name and description sit
 * at the top level, while schema type, argument specs and the string list sit in a nested
 * dictionary under another key. The fields start from StringTable defaults, so ToDictionary also
 * works on a message that was never loaded.
 */
using App;
using Dialogs;
using System.Collections.Generic;

namespace AiChat
{
    class ChatMessage
    {
	    [System.Runtime.CompilerServices.SpecialName]
	    public string Name() => name;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Name(string x) => name = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public string Description() => description;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Description(string x) => description = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public string SchemaType() => schemaType;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void SchemaType(string x) => schemaType = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public Dictionary<string, Dictionary<string, object>> ArgumentsByName() => argumentsByName;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void ArgumentsByName(Dictionary<string, Dictionary<string, object>> x) => argumentsByName = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public List<string> Attachments() => attachments;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Attachments(List<string> x) => attachments = x;

        /// <summary>
        /// Defaults kept when LoadFrom is never called or when the nested dictionary is absent.
        /// </summary>
        string name = StringTable.GetString3();
        string description = StringTable.GetString3();
        string schemaType = StringTable.ulm();
        Dictionary<string, Dictionary<string, object>> argumentsByName = new Dictionary<string, Dictionary<string, object>>();
        List<string> attachments = new List<string>();

        public ChatMessage()
        {

        }

        /// <summary>
        /// AiFunctionRunner.LoadFunctions calls this once for each entry of the resource JSON.
        /// </summary>
        public ChatMessage(Dictionary<string, object> toolAvailFuncs)
        {
            LoadFrom(toolAvailFuncs);
        }

        public void LoadFrom(Dictionary<string, object> toolAvailFuncs)
        {
            // Both top-level keys are required: a missing key throws KeyNotFoundException, which
            // LoadFunctions catches, so loading stops with only the entries added before this one.
            Name(toolAvailFuncs[StringTable.stx()].ToString());
            Description(toolAvailFuncs[StringTable.uln()].ToString());
            // The nested dictionary is optional; when it is missing or null, schema type,
            // arguments and attachments keep their defaults.
            if (toolAvailFuncs.ContainsKey(StringTable.ulo()) && toolAvailFuncs[StringTable.ulo()] != null)
            {
                // ListConverter turns the nested value into a dictionary so its keys can be read
                // below.
                Dictionary<string, object> funcParamToolAvailFuncs
                    = ListConverter.ConvertTo<Dictionary<string, object>>(toolAvailFuncs[StringTable.ulo()]);

                // Inside the nested dictionary the schema-type key is required, unlike the list
                // key checked next.
                SchemaType(funcParamToolAvailFuncs[StringTable.ulp()].ToString());

                if (funcParamToolAvailFuncs.ContainsKey(StringTable.ulq()) 
                    && funcParamToolAvailFuncs[StringTable.ulq()] != null)
                {
                    Attachments(ListConverter.ToTypedList<string>(funcParamToolAvailFuncs[StringTable.ulq()]));
                }
                // The argument-spec key is required as well; each argument name maps to its own
                // dictionary of settings.
                ArgumentsByName(ListConverter.ConvertTo<Dictionary<string, Dictionary<string, object>>>(funcParamToolAvailFuncs[StringTable.ulr()]));
            }
        }

        public Dictionary<string, object> ToDictionary()
        {
            // All three nested entries are written even when LoadFrom skipped them, so an unloaded
            // message still serializes with its default values.
            Dictionary<string, object> retAvailFuncDict = new Dictionary<string, object>
            {
                {StringTable.stx(), Name()},
                {StringTable.uln(), Description()}
            };
            Dictionary<string, object> funcParamDict = new Dictionary<string, object>();
            funcParamDict[StringTable.ulp()] = SchemaType();
            funcParamDict[StringTable.ulr()] = ArgumentsByName();
            funcParamDict[StringTable.ulq()] = Attachments();
            retAvailFuncDict[StringTable.ulo()] = funcParamDict;
            return retAvailFuncDict;
        }
    }
}
