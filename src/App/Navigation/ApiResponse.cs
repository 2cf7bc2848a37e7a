/*
 * Wraps a server reply or a locally made failure as a status flag, a message and the raw key/value
 * map, and provides typed readers over that map. The dictionary constructor also applies parts of
 * the reply to app state: it can clear registration, try an activation key and save a username.
 */
using Chat;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace App.Navigation
{
    class ApiResponse
    {
        private const string StatusKey = "status";
        private const string MessageKey = "message";
        private const string UsernameKey = "uname";

        /// <summary>
        /// The defaults leave response as an empty map, so HasKey, GetValue and GetList also work
        /// on responses built from status and message alone.
        /// </summary>
        private bool status = false;
        private string message = StringTable.GetString3();
        private Dictionary<string, object> response = new Dictionary<string, object>();

        public ApiResponse(bool status, string message)
        {
            this.status = status;
            this.message = message;
        }

        public ApiResponse(Dictionary<string, object> response)
        {
            // A missing status or message key throws here, and the reply becomes a failure with
            // the StringTable.wtd() message. Because response is assigned after both reads, it
            // then stays empty.
            try
            {
                this.status = Convert.ToBoolean(response[StringTable.wtb()]);
                this.message = response[StringTable.GetString83()].ToString();
                this.response = response;
                // These side effects run inside the same try, so an exception from KeyStore.iff,
                // ActivationKey.TryActivate or saving the user turns a successful reply into a
                // failure.
                if(response.ContainsKey(StringTable.usz()) && response[StringTable.usz()].Equals(StringTable.GetString14()))
                {
                    AppState.IsRegistered = false;
                    KeyStore.iff();
                }
                if(response.ContainsKey(StringTable.wtc()))
                {
                    string key = response[StringTable.wtc()].ToString();
                    if(DeviceInfo.IsValidKey12(key))
                    {
                        ActivationKey.TryActivate(key);
                    }
                }
                // A username from the reply is saved only when the current user has none, so an
                // existing username is never overwritten here.
                if (response.ContainsKey(StringTable.wfh()) && !UserRepository.GetCurrentUser().IsUsernameSet())
                {
                    string userName = response[StringTable.wfh()].ToString();
                    UserRepository.GetCurrentUser().Username = userName;
                    UserRepository.SaveUser(UserRepository.GetCurrentUser(), null);
                }
            } catch(Exception)
            {
                this.status = false;
                this.message = StringTable.wtd();
            }
        }

        /**
         * Returns the [status]
         */
        public bool IsSuccess()
        {
            return this.status;
        }

        /**
         * Returns the [message]
         */
        public string GetMessage()
        {
            return this.message;
        }

        /**
         * Returns the entire response as key/value pair dictionary
         */
        public Dictionary<string, object> GetData()
        {
            return this.response;
        }

        /**
         * Returns the value in the [response]
         */
        public object GetValue(string key, object defaultValue = null)
        {
            if(!this.response.ContainsKey(key))
            {
                return defaultValue;
            }
            return this.response[key];
        }

        /**
         * Returns the value in the [response] converted to T
         */
        public T GetValue<T>(string key)
        {
            if (!this.response.ContainsKey(key))
            {
                return default(T);
            }
            // Converts through JToken, so a nested object or a plain value can be read as T; a
            // missing key gives default(T).
            return JToken.FromObject(this.response[key]).ToObject<T>();
        }

        /**
         * Returns the list in the response
         */
        public List<T> GetList<T>(string key)
        {
            // A missing key gives null. A value that is not a JArray, or an item that fails
            // conversion, gives an empty list and discards items already converted.
            if (!this.response.ContainsKey(key))
            {
                return null;
            }
            try
            {
                JArray items = (JArray)this.response[key];
                List<T> result = new List<T>();
                foreach (JToken item in items)
                {
                    result.Add(item.ToObject<T>());
                }
                return result;
            } catch (Exception) { return new List<T>(); }
        }

        /**
         * Check if [response] is found
         */
        public bool HasKey(string key)
        {
            return this.response.ContainsKey(key);
        }




    }
}
