using App;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Dialogs
{
    /// <summary>
    /// Index of sample sets read from an encrypted list file; maps each sample name to its file
    /// path.
    /// </summary>
    class ContentIndex
    {
        private static string ASSETS = StringTable.tiy();

        // Properties
        private string owner, samples_owner, proj_name;
        private List<Dictionary<string, string>> samples;
        Dictionary<string, string> pair;
        public List<string> Names;

        public ContentIndex(string o, string s_o)
        {
            owner = o;
            proj_name = StringTable.GetString82();
            samples_owner = s_o;
            
            string jsonDecodeData = null;

            samples = new List<Dictionary<string, string>>();
            pair = new Dictionary<string, string>();
            Names = new List<string>();
            
            // Any decode or parse failure leaves the index empty instead of throwing, so
            // CountItems returns 0.
            try
            {
                jsonDecodeData = Hasher.eoi(o, StringTable.GetString3(), null);
                samples = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(jsonDecodeData);
                for (int i = 0; i < samples.Count; i++)
                {
                    Dictionary<string, string> s = samples[i];

                    string _flag = s[StringTable.stx()];
                    string _path = Path.Combine(s_o, s[StringTable.tic()]);
                    // A repeated name overwrites the path in pair but is still appended to Names,
                    // so the two can differ in count.
                    pair[_flag] = _path;
                    Names.Add(_flag);
                }
            }
            catch (Exception) { }
        }

        // Return the number of samples owned
        public int CountItems()
        {
            return pair.Count;
        }

        // Return the sample paths by name
        public Dictionary<string, string> GetPathsByName()
        {
            return pair;
        }

        // Return the index of the sample with the given name, or -1
        public int IndexOfName(string flag)
        {
            int i = 0;
            foreach (string name in Names)
            {
                // Case-insensitive; returns the first match.
                if (name.Equals(flag, StringComparison.OrdinalIgnoreCase))
                    return i;
                i++;
            }
            return -1;
        }

        // Get the sample content by flag main
        public StudyGroup GetItemByName(string flag)
        {
            // An unknown name gives -1, which makes samples[-1] throw.
            return LoadItem(IndexOfName(flag));
        }

        /// <summary>
        /// The key of an encrypted data file, made from its file stem: the stem repeated three
        /// times, or more until it has 8 characters, lower-cased and cut to 8 characters; a stem of
        /// "ab" gives "abababab". An empty stem makes Substring throw.
        /// </summary>
        public static string FileKey(string stem)
        {
            string repeated = stem + stem + stem;
            while (stem.Length > 0 && repeated.Length < 8)
                repeated += stem;
            return repeated.ToLower().Substring(0, 8);
        }

        // Retrieve StudyGroup object by index in samples
        public StudyGroup LoadItem(int i)
        {
            Dictionary<string, string> p = samples[i];
            string samples_owner = Path.Combine(this.samples_owner, p[StringTable.tit()]);
            string key = FileKey(p[StringTable.tit()].Split('.')[0]);
            Dictionary<string, string> data = new Dictionary<string, string>();

            // Decrypt with key
            try
            {
                // A failed decrypt leaves data empty, and the StudyGroup constructor then throws
                // on the first missing key.
                string dData = Hasher.eoi(samples_owner, key, null);
                data = JsonConvert.DeserializeObject<Dictionary<string, string>>(dData);
            }
            catch (Exception) { }

            return new StudyGroup(this.samples_owner, data);
        }

        // Get path of the sample at i
        public String GetPathByIndex(int i)
        {
            string flag = Names[i];
            return GetItemPath(flag.ToLower());
        }

        // Return path of the asset file for a flag
        public String GetItemPath(String flag)
        {
            string additional = StringTable.tiu();
            // These two flags use their own asset name; every other flag shares the default one.
            if (flag.Equals(StringTable.tiv(), StringComparison.OrdinalIgnoreCase) || flag.Equals(StringTable.tiw(), StringComparison.OrdinalIgnoreCase))
                additional = flag;
            additional += StringTable.tix();
            return Path.Combine(samples_owner, ASSETS, additional);
        }

        // Append all flags which have the quizzes in each sample
        public List<string> GetAllPrefixedNames()
        {
            int c = CountItems();
            List<string> flags = new List<string>();
            
            for (int i = 0; i < c; i++)
            {
                // Loads and decrypts every set in turn, so the cost grows with the number of sets.
                StudyGroup fd = LoadItem(i);
                flags.AddRange(fd.BuildChoices(false, fd.Prefix + StringTable.swl()));
            }
            
            return flags;
        }
    }
}
