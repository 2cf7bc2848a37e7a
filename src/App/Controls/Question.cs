/*
 * Builds a cached dictionary of Question records from the embedded topics XML resource. Each outer
 * element supplies a parent id and description, and each inner element supplies a child id, a
 * description and choice strings, which are passed through MarkupBuilder.ApplyReplacements.
 * Entries are keyed by the parent and child ids joined with a separator. Find matches a topic name
 * to a key, and the instance methods number, merge or randomly pick choices.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ZenteVia.Properties;

namespace App.Controls
{

    internal class Question
    {
        public string TopicName = StringTable.GetString3();
        public string Id = StringTable.GetString3();
        public string Category = StringTable.GetString3();
        public string Level = StringTable.GetString3();
        public List<string> Choices = new List<string>();

        /// <summary>
        /// LoadAll passes the parent description as category and the child description as level, so
        /// Category and Level both end up holding descriptions.
        /// </summary>
        public Question(
            string topicName,
            string category,
            string id,
            string level,
            List<string> choices
            )
        {
            this.TopicName = topicName;
            this.Category = category;
            this.Id = id;
            this.Level = level;
            this.Choices = choices;
        }

        #region TOPICS
        
        private static Dictionary<string, Question> topics = 

            new Dictionary<string, Question>();
        
        public static Dictionary<string, Question> LoadAll()
        {
            // A non-empty cache is returned as is; if the resource yields no entries, the XML is
            // parsed again on every call.
            if (topics.Count > 0) return topics;
            XElement sm = 

            XDocument.Parse(Resources.topics).Root;

            // Calling .Value on a missing attribute throws NullReferenceException, so every
            // element read here must carry both attributes.
            foreach (XElement ne in sm.Elements(StringTable.GetString499()))
            {
                string parentTitleId = ne.Attribute(StringTable.GetString500()).Value;
                string parentDescription = ne.Attribute(StringTable.GetString501()).Value;

                foreach (XElement sge in ne.Elements(StringTable.GetString502()))
                {
                    string titleId = sge.Attribute(StringTable.GetString500()).Value;
                    string description = sge.Attribute(StringTable.GetString501()).Value;

                    List<string> param_CutQFile = new List<string>();
                    foreach (XElement pc in sge.Elements(StringTable.GetString503()))
                    {
                        param_CutQFile.Add(MarkupBuilder.ApplyReplacements(pc.Value, MarkupBuilder.SecondaryReplacements()));
                    }

                    // A repeated parent and child pair overwrites the earlier Question.
                    topics[parentTitleId + StringTable.GetString504() + titleId] =
                        new Question(parentTitleId, parentDescription, titleId, description, param_CutQFile);
                }
            }


            return topics;
        }

        public static List<string> GetKeys()
        {
         
            return LoadAll().Keys.ToList();
        }

        public static Question Find(string topicName)
        {
            topicName = topicName.ToLower();

            Dictionary<string, Question> topicsS = LoadAll();

            List<string> keywords = TextTools.TokenizeWords(topicName, StringTable.GetString3());
            int highestCount = 0;
            Question bestMatchedTopic = null;
            // An exact case-insensitive key returns at once. Otherwise the key sharing the most
            // tokens wins, and the test is strictly greater, so keys sharing 2, 3, 3 tokens keep
            // the first 3. If no key shares a token, the result is null.
            foreach (string topic in topicsS.Keys)
            {
                if (topic.ToLower().Equals(topicName)) return topicsS[topic];
                // The key is tokenized as stored, while the keywords come from the lowercased
                // name.
                int intersectCount = TextTools.TokenizeWords(topic, StringTable.GetString3()).Intersect(keywords).Count();
                if (intersectCount != 0)
                {
                    if (intersectCount > highestCount)
                    {
                        bestMatchedTopic = topicsS[topic];
                        highestCount = intersectCount;
                    }
                }
            }

            return bestMatchedTopic;
        }

        public string FormatChoices()
        {
            string paragraph = StringTable.GetString3();
            int count = 0;
            foreach (string param in Choices)
            {
                // Numbering starts at 1, and an empty Choices list returns the starting value
                // unchanged.
                count += 1;
                paragraph += StringTable.GetString505() + count.ToString() + StringTable.GetString506() + param + StringTable.GetString505();
            }

            return paragraph;
        }

        public List<string> GetAllChoices()
        {
            List<string> listr = new List<string>();
            listr.AddRange(Choices);
            // GetKeys calls LoadAll, so this may trigger parsing of the topics resource.
            listr.AddRange(GetKeys());
            return listr;
        }

        public string PickRandomChoice()
        {
            // Next(Count) yields 0 to Count-1. An empty Choices list gives 0, and the indexer then
            // throws ArgumentOutOfRangeException.
            int index = EnumerableExtensions.SharedRandom.Next(Choices.Count);
            return Choices[index];
        }
        #endregion
    }
}
