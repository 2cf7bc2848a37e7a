/*
 * Wraps one keyed value with a creation time and an optional expiry, and converts it to and from
 * an encrypted JSON string; FileStore writes that string to one file per key. The expiry is kept
 * as an absolute Unix time in seconds. Encryption uses a key derived only from the entry key, so
 * FromJson can decrypt only when the entry already holds the key the text was written under.
 */
namespace AiChat {
    internal class CacheEntry {
        protected string key;
        protected object value;
        /// <summary>
        /// Holds an absolute Unix time after the constructor or ExtendTtl; 0 means it never
        /// expires.
        /// </summary>
        protected int ttlSeconds;
        /// <summary>
        /// Unix seconds at construction; FromJson overwrites it with the stored value.
        /// </summary>
        protected int createdAt;
        public string GetKey() {
            return key;
        }
        public object GetValue() {
            return value;
        }
        public void SetValue(object newValue) {
            value = newValue;
        }
        public int GetTtl() {
            return ttlSeconds;
        }
        /// <summary>
        /// Stores the number as given, so it is read as an absolute time, unlike the relative ttl
        /// the constructor takes.
        /// </summary>
        public void SetTtl(int ttl) {
            ttlSeconds = ttl;
        }
        public int GetCreated() {
            return createdAt;
        }
        public CacheEntry(string entryKey, object entryValue = null, int ttl = 0) {
            key = entryKey;
            value = entryValue;
            createdAt = (int)App.Controls.FormatHelper.NowInUnixSeconds();
            // A positive ttl becomes an absolute time: created at 1000 with a ttl of 60 gives
            // 1060. Zero or a negative ttl is kept as is and never expires, because IsExpired only
            // checks values above 0.
            ttlSeconds = ttl > 0 ? createdAt + ttl : ttl;
        }
        public bool IsExpired() {
            return ttlSeconds > 0 && App.Controls.FormatHelper.NowInUnixSeconds() > ttlSeconds;
        }
        /// <summary>
        /// Sets the expiry to now plus seconds, counted from the current time rather than added to
        /// the old expiry.
        /// </summary>
        public void ExtendTtl(int seconds) {
            ttlSeconds = (int)App.Controls.FormatHelper.NowInUnixSeconds() + seconds;
        }
        public bool HasValue() {
            return value != null && !IsExpired();
        }
        public string ToJson() {
            var fields =
                new System.Collections.Generic.Dictionary<string, object> { [App.StringTable.GetKeyField()] = key, [App.StringTable.GetValueField()] = value, [App.StringTable.GetTtlField()] = ttlSeconds, [App.StringTable.GetCreatedField()] = createdAt };
            return Dialogs.Hasher.Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(fields), DeriveKey());
        }
        /// <summary>
        /// Any failure in decryption, parsing or field lookup is swallowed, and fields assigned
        /// before the failure keep their new values. The value comes back as whatever Json.NET
        /// builds for an object slot, such as a long or a JObject.
        /// </summary>
        public void FromJson(string json) {
            try {
                json = Dialogs.Hasher.Decrypt(json, DeriveKey());
                System.Collections.Generic.Dictionary<string, object> fields = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(json);
                key = fields[App.StringTable.GetKeyField()].ToString();
                value = fields[App.StringTable.GetValueField()];
                ttlSeconds = System.Convert.ToInt32(fields[App.StringTable.GetTtlField()]);
                createdAt = System.Convert.ToInt32(fields[App.StringTable.GetCreatedField()]);
            } catch {
            }
        }
        /// <summary>
        /// Hashes the key joined with the hash of the key doubled and the key again, then keeps the
        /// first 32 characters.
        /// </summary>
        protected string DeriveKey() {
            return Dialogs.Hasher.ComputeHash(key + Dialogs.Hasher.ComputeHash(key + key) + key).Substring(0, 32);
        }
    }
}
