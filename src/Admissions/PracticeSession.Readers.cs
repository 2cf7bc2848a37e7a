using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Admissions
{
    internal partial class PracticeSession
    {
        /// <summary>
        /// The list stored under key, whether it is still in memory or was read back from JSON.
        /// </summary>
        public static List<T> ReadList<T>(Dictionary<string, object> data, string key)
        {
            return JToken.FromObject(data[key]).ToObject<List<T>>();
        }

        /// <summary>
        /// The value stored under key, whether it is still in memory or was read back from JSON.
        /// </summary>
        public static T ReadValue<T>(Dictionary<string, object> data, string key)
        {
            return JToken.FromObject(data[key]).ToObject<T>();
        }
    }
}
