// Stand-in for the program's backend server, which its maker runs and which can't be had here. A small
// HttpListener server on this machine that answers the program's ApiClient calls with the program's own
// code: it opens each request and seals each reply with Dialogs.Hasher and the key ApiClient derives from
// the device id in the wsz header, and every key, path and header is a StringTable accessor. The function
// is the last path segment, so both routes (wsu + name, wsv format) reach it. It keeps its state in
// files under the folder given on its command line:
//   mono Backend.exe STATE_FOLDER [PORT]     (the port defaults to the one of the program's wsu address)
// Done for real: sync (scores, usage, a username, the notifications of STATE_FOLDER/xey.json newer than
// the mark), leaderboard, challenge rounds, content download (files of the content folder beside the
// exe, served by GET under the base URL wso returns), uploads, feedback, chat image, token accounts
// (the e-mail code is written to the log). The tutor model answers from the request. A token purchase
// stays unpaid, and licence PIN, card and cash are always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AiChat;
using App;
using App.Navigation;
using Dialogs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenteVia;
using ZenteVia.Properties;

namespace Backend
{
    internal static class Program
    {
        private const int FreeTokenGrant = 10000;
        private static string state, content, device, host;
        private static JObject request;
        private static readonly Random random = new Random();

        private static readonly Dictionary<string, Func<Dictionary<string, object>>> functions = new Dictionary<string, Func<Dictionary<string, object>>>
        {
            [StringTable.wei()] = Sync,
            [StringTable.wrs()] = Leaderboard,
            [StringTable.wrr()] = StartRound,
            [StringTable.wrq()] = SubmitRound,
            [StringTable.wrp()] = Scoreboard,
            [StringTable.wso()] = ContentDownload,
            [StringTable.wsq()] = () => Store(StringTable.wsq(), device, request[StringTable.wsp()]),
            [StringTable.wrv()] = () => Store(StringTable.wrv(), Guid.NewGuid().ToString("N"), request[StringTable.wrv()]),
            [StringTable.wrx()] = () => Store(StringTable.wrx(), Guid.NewGuid().ToString("N"), request[StringTable.wrw()]),
            [StringTable.wsm()] = ChatImage,
            [StringTable.wsk()] = Tutor,
            [StringTable.wsc()] = EmailLogin,
            [StringTable.wse()] = FreeTokens,
            [StringTable.wsg()] = Balance,
            [StringTable.wsf()] = () => Reply(false, "Payments are not taken here: nothing was charged and no tokens were added."),
            [StringTable.wsb()] = RefuseLicence,
            [StringTable.wsa()] = RefuseLicence,
            [StringTable.wry()] = RefuseLicence,
        };

        private static void Main(string[] args)
        {
            state = args[0];
            content = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "content");
            int port = args.Length > 1 ? int.Parse(args[1]) : new Uri(StringTable.wsu()).Port;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Backend stand-in listening on port " + port + ", state in " + Path.GetFullPath(state));
            // One request at a time: the key derivation keeps its seeds in static fields.
            while (true)
            {
                HttpListenerContext call = listener.GetContext();
                try { Answer(call); }
                catch (Exception e) { Console.WriteLine(e); }
                finally { call.Response.Close(); }
            }
        }

        private static void Answer(HttpListenerContext call)
        {
            if (call.Request.HttpMethod == HttpHelper.GetVerb)
            {
                ServeContent(call);
                return;
            }
            device = (call.Request.Headers[StringTable.wsz()] ?? StringTable.wta()).Substring(StringTable.wta().Length);
            host = call.Request.Url.Authority;
            AppState.SelectedCountry = device;
            string key = new ApiClient().ComputeSignature();
            string name = Uri.UnescapeDataString(call.Request.Url.Segments.Last()).Trim();
            string json = Hasher.eof(new StreamReader(call.Request.InputStream).ReadToEnd(), key);
            string reply = StringTable.GetString3();
            if (json != null)
            {
                request = JObject.Parse(json);
                Func<Dictionary<string, object>> function;
                reply = Hasher.eod(JsonConvert.SerializeObject(functions.TryGetValue(name, out function) ? function() : Reply(false, "Unknown function " + name)), key);
            }
            Console.WriteLine(name + " from " + device);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            call.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static Dictionary<string, object> Reply(bool status, string message)
        {
            return new Dictionary<string, object> { [StringTable.wtb()] = status, [StringTable.GetString83()] = message };
        }

        private static Dictionary<string, object> Reply(string message, string key, object data)
        {
            Dictionary<string, object> reply = Reply(true, message);
            reply[key] = data;
            return reply;
        }

        // State: one JSON file a record, STATE_FOLDER/<folder>/<name>.json.
        private static string Folder(string folder)
        {
            return Directory.CreateDirectory(Path.Combine(state, folder)).FullName;
        }

        private static string PathOf(string folder, string name)
        {
            return Path.Combine(Folder(folder), name + ".json");
        }

        private static T Read<T>(string folder, string name) where T : new()
        {
            string path = PathOf(folder, name);
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : new T();
        }

        private static List<T> ReadAll<T>(string folder)
        {
            return Directory.GetFiles(Folder(folder)).Select(path => JsonConvert.DeserializeObject<T>(File.ReadAllText(path))).ToList();
        }

        private static void Write(string folder, string name, object value)
        {
            File.WriteAllText(PathOf(folder, name), JsonConvert.SerializeObject(value, Formatting.Indented));
        }

        private static Dictionary<string, object> Store(string folder, string name, JToken value)
        {
            Write(folder, name, new JObject { [StringTable.wsz()] = device, [folder] = value });
            return Reply(true, "Received and stored as " + Path.Combine(folder, name) + ".");
        }

        private static Dictionary<string, string> User()
        {
            return request[StringTable.uue()].ToObject<Dictionary<string, string>>();
        }

        private static string Field(Dictionary<string, string> user, string key)
        {
            string value;
            return user.TryGetValue(key, out value) && value != null ? value : StringTable.GetString3();
        }

        // ---- sync and leaderboard ----

        private class Device
        {
            public Dictionary<string, string> User = new Dictionary<string, string>();
            public string Username;
            public Dictionary<string, ScoreTable> Scores = new Dictionary<string, ScoreTable>();
            public Dictionary<string, int> Usage = new Dictionary<string, int>();
            public List<string> Messages = new List<string>();
        }

        private static Dictionary<string, object> Sync()
        {
            Device record = Read<Device>(StringTable.wei(), device);
            record.User = User();
            if (string.IsNullOrEmpty(record.Username))
                record.Username = Field(record.User, Resources.Username);
            if (string.IsNullOrEmpty(record.Username))
                record.Username = Regex.Replace(Field(record.User, Resources.Name), "[^A-Za-z0-9]", StringTable.GetString3()).ToLower() + device.Substring(0, Math.Min(4, device.Length));
            foreach (JProperty score in request[StringTable.xtz()])
            {
                ScoreTable sent = new ScoreTable
                {
                    Tag = (string)score.Value[StringTable.uim()], Subject = (string)score.Value[StringTable.umv()],
                    Score = (double)score.Value[StringTable.umu()], Percent = (double)score.Value[StringTable.uub()],
                    Time = (int)score.Value[StringTable.umq()], UpdateDate = (long)score.Value[StringTable.uuc()]
                };
                ScoreTable kept;
                if (!record.Scores.TryGetValue(score.Name, out kept) || sent.IsBetterThan(kept))
                    record.Scores[score.Name] = sent;
            }
            foreach (JProperty usage in request[StringTable.xua()])
            {
                int count;
                record.Usage.TryGetValue(usage.Name, out count);
                record.Usage[usage.Name] = Math.Max(count, (int)usage.Value);
            }
            record.Messages.AddRange(request[StringTable.xub()].ToObject<List<string>>());
            Write(StringTable.wei(), device, record);

            Dictionary<string, string> data = new Dictionary<string, string> { [StringTable.xua()] = JsonConvert.SerializeObject(record.Usage) };
            long mark = (long)request[StringTable.wru()];
            List<Dictionary<string, string>> notices = Read<List<Dictionary<string, string>>>(StringTable.GetString3(), StringTable.xey())
                .Where(notice => long.Parse(notice[nameof(NotifyTable.EntryDate)]) > mark).ToList();
            notices.ForEach(notice => notice.Remove(nameof(NotifyTable.Actions)));
            if (notices.Count > 0)
            {
                data[StringTable.xey()] = JsonConvert.SerializeObject(notices);
                data[StringTable.wru()] = notices.Max(notice => long.Parse(notice[nameof(NotifyTable.EntryDate)])).ToString();
            }
            Dictionary<string, object> reply = Reply(record.Scores.Count + " scores kept for " + record.Username + ".", StringTable.tjx(), data);
            reply[StringTable.wfh()] = record.Username;
            return reply;
        }

        // The program's three leaderboard categories (AppServices.GetContentMap): the programs cover
        // every score the program keeps (tests and games); the topics cover the games that play the
        // package's hidden groups, whose names are the topics. All subjects sums a device's scores but
        // the tests' total rows (usk), which repeat their subjects'.
        private static Dictionary<string, object> Leaderboard()
        {
            string category = (string)request[StringTable.uim()], subject = (string)request[StringTable.umv()];
            string[] topicGames = { StringTable.LevelGameKey(), StringTable.GetDrillKey() };
            var rows = ReadAll<Device>(StringTable.wei())
                .Select(record => new { record, scores = record.Scores.Values.Where(score =>
                    (category == StringTable.ProgramsKey() || topicGames.Contains(score.Tag)) &&
                    (subject == StringTable.AllSubjects() ? score.Subject != StringTable.usk() : score.Subject == subject)).ToList() })
                .Where(row => row.scores.Count > 0)
                .Select(row => new { row.record, score = row.scores.Sum(score => score.Score), time = row.scores.Sum(score => score.Time) })
                .OrderByDescending(row => row.score).ThenBy(row => row.time)
                .Select(row => new Dictionary<string, object>
                {
                    [StringTable.GetString1806()] = row.record.Username, [StringTable.GetString500()] = Field(row.record.User, Resources.Name),
                    [StringTable.GetString1722()] = Field(row.record.User, Resources.State), [StringTable.GetString1808()] = Field(row.record.User, Resources.Country),
                    [StringTable.GetString1730()] = Field(row.record.User, Resources.School), [StringTable.GetString1807()] = StringTable.GetString3(),
                    [StringTable.GetString1666()] = row.score, [StringTable.GetString1662()] = row.time,
                }).ToList();
            return Reply(rows.Count + " ranked.", StringTable.RankingsKey(), rows);
        }

        // ---- challenge rounds ----

        private class Submission
        {
            public Dictionary<string, string> User;
            public double Score;
            public int Time;
            public Dictionary<string, Dictionary<string, object>> Results = new Dictionary<string, Dictionary<string, object>>();
        }

        private static string Round(string folder)
        {
            return Path.Combine(folder, (string)request[StringTable.tyu()]);
        }

        private static Dictionary<string, object> StartRound()
        {
            if (File.Exists(PathOf(Round(StringTable.wrq()), device)))
                return Reply(false, "Round " + request[StringTable.tyu()] + " was already submitted from this device.");
            Write(Round(StringTable.wrr()), device, new JObject { [StringTable.uue()] = request[StringTable.uue()], [StringTable.utl()] = request[StringTable.utl()], [StringTable.uuc()] = DateTime.Now });
            return Reply(true, "Round " + request[StringTable.tyu()] + " started.");
        }

        private static Dictionary<string, object> SubmitRound()
        {
            Submission submission = new Submission { User = User(), Score = (double)request[StringTable.usi()], Time = (int)request[StringTable.usj()] };
            foreach (JProperty subject in request[StringTable.ush()])
            {
                // The cup page ranks by the score and shows the total score (GetString2527).
                bool total = subject.Name == StringTable.TotalLabel();
                double score = total ? submission.Score : (double)subject.Value[StringTable.KeyScore()];
                submission.Results[total ? StringTable.usk() : subject.Name] = new Dictionary<string, object>
                {
                    [StringTable.GetString1666()] = score, [StringTable.GetString2527()] = score, [StringTable.GetString1662()] = submission.Time,
                };
            }
            Write(Round(StringTable.wrq()), device, submission);
            return Reply(true, "Round " + request[StringTable.tyu()] + ": a score of " + submission.Score + " is on the scoreboard.");
        }

        private static Dictionary<string, object> Scoreboard()
        {
            List<Dictionary<string, object>> rows = ReadAll<Submission>(Round(StringTable.wrq())).Select(submission => new Dictionary<string, object>
            {
                [StringTable.RoundKey()] = request[StringTable.tyu()], [StringTable.NameKey()] = Field(submission.User, Resources.Name),
                [StringTable.UsernameKey()] = Field(submission.User, Resources.Username), [StringTable.PlatformKey()] = StringTable.GetString3(),
                [StringTable.CountryKey()] = Field(submission.User, Resources.Country), [StringTable.StateKey()] = Field(submission.User, Resources.State),
                [StringTable.SchoolKey()] = Field(submission.User, Resources.School), [StringTable.ResultsKey()] = JsonConvert.SerializeObject(submission.Results),
                [StringTable.TotalScoreKey()] = submission.Score, [StringTable.TotalTimeKey()] = submission.Time,
            }).ToList();
            return Reply(rows.Count + " submitted.", StringTable.tjx(), rows);
        }

        // ---- content ----

        private static Dictionary<string, object> ContentDownload()
        {
            List<string> missing = request[StringTable.wsn()].ToObject<List<string>>().Where(path => !File.Exists(Path.Combine(content, path))).ToList();
            if (missing.Count > 0)
                return Reply(false, "Not on this server: " + string.Join(", ", missing));
            return Reply("Ready.", StringTable.GetString917(), new Dictionary<string, object> { [StringTable.GetString3846()] = "http://" + host + "/" + StringTable.wso() + "/" });
        }

        private static void ServeContent(HttpListenerContext call)
        {
            string prefix = "/" + StringTable.wso() + "/", asked = call.Request.Url.AbsolutePath;
            string path = asked.StartsWith(prefix) ? Path.GetFullPath(Path.Combine(content, Uri.UnescapeDataString(asked.Substring(prefix.Length)))) : content;
            Console.WriteLine("GET " + asked);
            if (!path.StartsWith(Path.GetFullPath(content)) || !File.Exists(path))
            {
                call.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = File.ReadAllBytes(path);
            call.Response.ContentLength64 = bytes.Length;
            call.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static Dictionary<string, object> ChatImage()
        {
            byte[] image = Convert.FromBase64String((string)request[StringTable.vms()]);
            string id = string.Concat(SHA1.Create().ComputeHash(image).Select(b => b.ToString("x2")));
            File.WriteAllBytes(Path.Combine(Folder(StringTable.wsm()), id), image);
            return Reply("Image stored.", StringTable.Data(), new Dictionary<string, object> { [StringTable.FileId()] = id });
        }

        // ---- tutor and token accounts ----

        private class Account
        {
            public string Email, Token;
            public int Free, Paid;
        }

        private static Account AccountOf(JToken token)
        {
            return ReadAll<Account>(StringTable.wsc()).FirstOrDefault(account => account.Token == (string)token);
        }

        private static Dictionary<string, object> Balances(Account account, bool withToken)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                [StringTable.FreeTokensResponseKey()] = account.Free, [StringTable.PaidTokensResponseKey()] = account.Paid,
            };
            if (withToken)
                data[StringTable.TokenResponseKey()] = account.Token;
            return data;
        }

        private static Dictionary<string, object> EmailLogin()
        {
            string email = Field(User(), Resources.Email);
            Account account = ReadAll<Account>(StringTable.wsc()).FirstOrDefault(known => known.Email == email) ?? new Account { Email = email, Token = Guid.NewGuid().ToString("N") };
            Write(StringTable.wsc(), account.Token, account);
            string code = random.Next(100000, 1000000).ToString();
            Console.WriteLine("E-mail code for " + email + ": " + code);
            Dictionary<string, object> data = Balances(account, true);
            data[StringTable.CodeResponseKey()] = code;
            return Reply("A code was sent to " + email + ".", StringTable.DataResponseKey(), data);
        }

        private static Dictionary<string, object> FreeTokens()
        {
            Account account = AccountOf(request[StringTable.wsd()]) ?? new Account { Token = Guid.NewGuid().ToString("N") };
            account.Free += FreeTokenGrant;
            Write(StringTable.wsc(), account.Token, account);
            return Reply(FreeTokenGrant + " free tokens added: " + account.Free + " free, " + account.Paid + " paid.", StringTable.DataResponseKey(), Balances(account, true));
        }

        private static Dictionary<string, object> Balance()
        {
            Account account = AccountOf(request[StringTable.wsd()]);
            if (account == null)
                return Reply(false, "No token account for this token.");
            return Reply(account.Free + " free, " + account.Paid + " paid.", StringTable.DataResponseKey(), Balances(account, false));
        }

        // The model: when the last message is the user's and names a function the request offers, a
        // call of that function (so the program runs it); otherwise the last message's text, echoed.
        private static Dictionary<string, object> Tutor()
        {
            JToken chat = request[StringTable.wsh()];
            JToken last = chat[StringTable.vif()].Last;
            string text = last[StringTable.uin()]?.ToString() ?? StringTable.GetString3();
            Dictionary<string, object> message = new Dictionary<string, object> { [StringTable.vid()] = StringTable.uud() };
            JToken called = (string)last[StringTable.vid()] != StringTable.uue() ? null : (chat[StringTable.vic()] ?? new JArray())
                .FirstOrDefault(function => text.IndexOf((string)function[StringTable.uls()][StringTable.stx()], StringComparison.OrdinalIgnoreCase) >= 0);
            if (called == null)
                message[StringTable.uin()] = text;
            else
                message[StringTable.vil()] = new[] { new Dictionary<string, object>
                {
                    [StringTable.twr()] = Guid.NewGuid().ToString("N"), [StringTable.ulp()] = called[StringTable.ulp()],
                    [StringTable.uls()] = new Dictionary<string, object> { [StringTable.stx()] = called[StringTable.uls()][StringTable.stx()], [StringTable.ult()] = "{}" },
                } };
            Account account = AccountOf(request[StringTable.wsd()]) ?? new Account();
            return Reply(StringTable.GetString3(), StringTable.tjx(), new Dictionary<string, object>
            {
                [StringTable.vig()] = account.Free, [StringTable.vih()] = account.Paid, [StringTable.vii()] = message,
            });
        }

        private static Dictionary<string, object> RefuseLicence()
        {
            return Reply(false, "Licences are not sold by this stand-in: nothing was activated.");
        }
    }
}
