using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dialogs
{
    internal class ListConverter
    {
        /// <summary>
        /// Any failure, including a non-JArray argument or a bad element, yields an empty list, not
        /// a partial one.
        /// </summary>
        public static List<T> ToTypedList<T>(Object jarr)
        {
            try
            {
                JArray arr = (JArray)jarr;

                List<T> ret = new List<T>();
                foreach (var i in arr)
                {
                    ret.Add(i.ToObject<T>());
                }
                return ret;
            }
            catch { }
            return new List<T>();
        }
    }
}
