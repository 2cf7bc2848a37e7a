/*
 * Converts values produced by Json.NET into typed objects, returning an empty list or the type's
 * default instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Dialogs
{
    internal class ListConverter
    {
        public static List<T> ToTypedList<T>(Object jarr)
        {
            try
            {
                // A value that is not a JArray, or any element that fails to convert, makes the
                // whole call return a new empty list, discarding elements already converted.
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

        /// <summary>
        /// Converts a parsed JSON value, or JSON text, to T. Any failure yields the default of T.
        /// </summary>
        public static T ConvertTo<T>(Object value)
        {
            try
            {
                if (value is string)
                {
                    // A string is parsed as JSON text, so plain non-JSON text yields the default.
                    return JsonConvert.DeserializeObject<T>((string)value);
                }
                return JToken.FromObject(value).ToObject<T>();
            }
            catch { }
            return default(T);
        }
    }
}
