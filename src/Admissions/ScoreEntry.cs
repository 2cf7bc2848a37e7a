/*
 * Holds one row of a ranked score list and formats it for display. An entry is built either from a
 * generic key/value map or from the result stored under a key in a ChallengeResultTable. Both
 * paths read score, points and the optional total and maximum, parsing each value's ToString text
 * as a number. Display helpers pick the location, name, device icon and photo, recognising the
 * signed-in user by a case-insensitive user-name match. FormatScore, ToRecord and the search
 * helpers turn the values into text for tables and filtering.
 */
using App;
using App.Controls;
using App.Navigation;
using Chat;
using Dialogs;
using ZenteVia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Admissions
{
    internal class ScoreEntry
    {
        public int Rank;
        public string Name, Country;
        public double Score, MaxScore;
        public string Grade;
        public int Points;
        public double TotalScore;
        public string Platform;
        public string Username = StringTable.GetString3();
        public string State = StringTable.GetString3();
        public string Notes = StringTable.GetString3();
        public string School = StringTable.GetString3();

        public ScoreEntry()
        {

        }

        /// <summary>
        /// Every key except the total and maximum must be present, or the indexer throws
        /// KeyNotFoundException. Numbers are parsed from their ToString text using the current
        /// culture.
        /// </summary>
        public ScoreEntry(int rank, Dictionary<string, object> values)
        {
            Rank = rank;
            Username = values[StringTable.GetString1806()].ToString();
            Name = StringHelpers.ToTitleCase(values[StringTable.GetString500()].ToString());
            State = values[StringTable.GetString1722()].ToString();
            Country = values[StringTable.GetString1808()].ToString();
            Score = Convert.ToDouble(values[StringTable.GetString1666()].ToString());
            // Points may arrive as a decimal. It is parsed as a double and then rounded by
            // Convert.ToInt32, which rounds halves to even, so 2.5 becomes 2.
            Points = Convert.ToInt32(Convert.ToDouble(values[StringTable.GetString1662()].ToString()));
            // Grade is not a letter grade but Points rendered as clock text by SecondsTextToClock.
            Grade = FormatHelper.SecondsTextToClock(Points.ToString() ?? StringTable.GetString3());
            Platform = values[StringTable.GetString1807()].ToString();
            School = values[StringTable.GetString1730()].ToString();
            if (values.ContainsKey(StringTable.GetString2527()))
            {
                TotalScore = Convert.ToDouble(values[StringTable.GetString2527()].ToString());
            }
            if (values.ContainsKey(StringTable.GetString1855()))
            {
                MaxScore = Convert.ToDouble(values[StringTable.GetString1855()].ToString());
            }
        }

        public ScoreEntry(int rank, ChallengeResultTable table, string key)
        {
            // When the key is missing, the entry keeps its defaults: Rank 0, zero scores, and null
            // Name, Country and Platform.
            if (!table.GetResultMap().ContainsKey(key))
                return;
            Rank = rank;
            Username = table.Username;
            Name = StringHelpers.ToTitleCase(table.Name);
            State = table.State;
            Country = table.Country;
            var result = table.GetResultMap()[key];
            Score = Convert.ToDouble(result[StringTable.GetString1666()].ToString());
            Points = Convert.ToInt32(Convert.ToDouble(result[StringTable.GetString1662()].ToString()));
            Grade = FormatHelper.SecondsTextToClock(Points.ToString() ?? StringTable.GetString3());
            Platform = table.Platform;
            School = table.School;
            if (result.ContainsKey(StringTable.GetString2527()))
            {
                TotalScore = Convert.ToDouble(result[StringTable.GetString2527()].ToString());
            }

            if (result.ContainsKey(StringTable.GetString1855()))
            {
                MaxScore = Convert.ToDouble(result[StringTable.GetString1855()].ToString());
            }
        }

        public bool IsCurrentUser()
        {
            return Username.Equals(UserRepository.GetCurrentUser().Username, StringComparison.OrdinalIgnoreCase);
        }
        public string GetLocation()
        {
            // For a country matching this table string (ignoring case), the state is shown instead
            // of the country.
            if (Country.Equals(StringTable.GetString1859(), StringComparison.OrdinalIgnoreCase))
            {
                return State;
            }

            return Country;
        }
        public string GetDisplayName()
        {
            if (IsCurrentUser())
            {
                return StringTable.GetString2528();
            }

            return Username;
        }
        public Image GetFlag()
        {
            // Either of two platform values gives the phone icon; any other value gives the
            // computer icon.
            if (Platform.Equals(StringTable.GetString2529(), StringComparison.OrdinalIgnoreCase) || Platform.Equals(StringTable.GetString2530(), StringComparison.OrdinalIgnoreCase))
            {
                return Theme.PhoneIcon;
            }

            return Theme.ComputerIcon;
        }
        public Image GetPhoto()
        {
            // Only the signed-in user's own photo is loaded; every other entry shows the generic
            // user icon.
            if (IsCurrentUser() && UserRepository.GetCurrentUser().IsPhotoSet())
            {
                return UserProfile.LoadProfilePhoto(false);
            }

            return Theme.UserIcon;
        }
        /// <summary>
        /// Rounds the chosen score to a whole number. When MaxScore is non-zero, a separator string
        /// and the rounded maximum are appended. Example: Score 47.6 and MaxScore 60 give "48",
        /// then the separator, then "60"; with MaxScore 0, just "48".
        /// </summary>
        public string FormatScore(bool useTotal)
        {
            if (useTotal)
            {
                if (MaxScore == 0.0)
                {
                    return ((int)Math.Round(TotalScore, 0)).ToString() ?? StringTable.GetString3();
                }

                double totalRatio = Math.Round(MaxScore, 0);
                return ((int)Math.Round(TotalScore, 0)).ToString() + StringTable.GetString5() + ((int)totalRatio).ToString();
            }

            if (MaxScore == 0.0)
            {
                return ((int)Math.Round(Score, 0)).ToString() ?? StringTable.GetString3();
            }

            double ratio = Math.Round(MaxScore, 0);
            return ((int)Math.Round(Score, 0)).ToString() + StringTable.GetString5() + ((int)ratio).ToString();
        }
        /// <summary>
        /// User name, rank, score, grade, name and country are always added; state, notes and
        /// school only when they are non-empty.
        /// </summary>
        public Dictionary<string, string> ToRecord(bool useTotal)
        {
            Dictionary<string, string> record = new Dictionary<string, string>();
            record.Add(StringTable.GetString1842(), Username);
            record.Add(StringTable.GetString2531(), Rank.ToString() ?? StringTable.GetString3());
            record.Add(StringTable.GetString1748(), FormatScore(useTotal));
            record.Add(StringTable.GetString1764(), Grade);
            record.Add(StringTable.GetString923(), Name);
            record.Add(StringTable.GetString2532(), Country);
            if (!string.IsNullOrEmpty(State))
            {
                record.Add(StringTable.GetString2413(), State);
            }
            if (!string.IsNullOrEmpty(Notes))
            {
                record.Add(StringTable.GetString2533(), Notes);
            }
            if (!string.IsNullOrEmpty(School))
            {
                record.Add(StringTable.GetString2534(), School);
            }
            return record;
        }

        public string GetSearchText()
        {
            // Lower-cased with the current culture so Matches can compare against it.
            return (Name + StringTable.GetString49() + Username + StringTable.GetString49() + School + StringTable.GetString49() + State).ToLower();
        }

        public bool Matches(string query)
        {
            return TextNormalizer.ContainsWords(query, GetSearchText(), false, true);
        }

        public double GetScore(bool useTotal)
        {
            if (!useTotal)
            {
                return Score;
            }

            return TotalScore;
        }

        /// <summary>
        /// Unlike GetScore, this truncates toward zero through the int cast, so 47.9 gives 47,
        /// though the result is still returned as a double.
        /// </summary>
        public double GetRawScore(bool useTotal)
        {
            return (int)(useTotal ? TotalScore : Score);
        }
    }
}
