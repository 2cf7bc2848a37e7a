/*
 * Holds a success flag, a message text and an optional data object, and flattens them into a
 * string-keyed dictionary.
 */
using App;
using System;
using System.Collections.Generic;

namespace Dialogs
{
    class ParameterBag
    {
        private bool flag = false;
        private string message = StringTable.GetString3();
        private object anw;

        public ParameterBag(bool sc = false, string msg = "", Object answers = null)
        {
            SetFlag(sc); 
            SetText(msg); 
            SetData(answers); 
        }

        public bool GetFlag() => flag;
        public void SetFlag(bool value) => flag = value;
        public string GetText() => message;
        public void SetText(string value) => message = value;
        public object GetData() => anw;
        public void SetData(object value) => anw = value;

        /// <summary>
        /// Text and flag entries are always written, but the data entry appears only when the data
        /// is non-null, so readers must not assume that key exists.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict[StringTable.GetString83()] = GetText();
            dict[StringTable.tjw()] = GetFlag();
            if (GetData() != null)
                dict[StringTable.tjx()] = GetData();
            return dict;
        }
    }
}
