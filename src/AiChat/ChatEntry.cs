/*
 * Pairs a role string with a ChatMessage and turns the pair into a dictionary, adding the message
 * only for the function role that AiFunctionRunner.LoadFunctions gives every entry it loads.
 */
using App;
using System;
using System.Collections.Generic;

namespace AiChat
{
    class ChatEntry
    {
        ChatMessage message;

        string role = StringTable.GetString3();

        public ChatEntry()
        {
     
        }

	    [System.Runtime.CompilerServices.SpecialName]
	    public string Role() => role;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Role(string x) => role = x;
	    [System.Runtime.CompilerServices.SpecialName]
	    public ChatMessage Message() => message;
	    [System.Runtime.CompilerServices.SpecialName]
	    public void Message(ChatMessage x) => message = x;

        public bool IsFunctionRole()
        {
            // Compared ignoring case against the same StringTable key that LoadFunctions uses as
            // the role, so a role differing only in letter case still counts.
            return Role().Equals(StringTable.uls(), StringComparison.OrdinalIgnoreCase);
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> retDict = new Dictionary<string, object>();
            retDict[StringTable.ulp()] = Role();
            if (IsFunctionRole())
            {
                // The message is nested under the key that IsFunctionRole compares against; any
                // other role yields a dictionary holding the role alone.
                retDict[StringTable.uls()] = Message().ToDictionary();
            }

            return retDict;
        }
    }
}
