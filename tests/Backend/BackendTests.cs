using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Admissions;
using AiChat;
using App;
using App.Navigation;
using Chat;
using Xunit;

namespace Tests.Backend
{
    // The backend stand-in (stubs/Backend), started on a free port, and an application domain whose
    // configuration file points the program's service addresses (StringTable.wsu/wsv) at it: the
    // program takes the server's address from its configuration, which the test host does not have.
    public sealed class StandIn : IDisposable
    {
        private readonly Process server;
        private readonly Runner client;

        public StandIn()
        {
            // A unique temporary path. The server gets it as an argument and keeps its stored
            // files under it, as SendFeedback reads back. The client's config file is written
            // beside it as state + ".config".
            string state = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // Binding to port 0 lets the system pick a free port. The listener is stopped so that
            // the backend can take the port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string address = "http://localhost:" + port + "/";
            string config = state + ".config";
            // The keys are the member names of StringTable.wsu and wsv, written as appSettings
            // entries that both point at the same address.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"" + nameof(StringTable.wsu) + "\" value=\"" + address +
                "\" /><add key=\"" + nameof(StringTable.wsv) + "\" value=\"" + address + "\" /></appSettings></configuration>");

            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // RedirectStandardOutput requires UseShellExecute to be false. The arguments are the
            // quoted executable path, the state path and the port.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "Backend.exe") + "\" \"" + state + "\" " + port)
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Its first line says that it listens.
            server.StandardOutput.ReadLine();
            // The domain takes its configuration file when it is created, so the settings must be
            // written before this call. ApplicationBase is the test folder, so the program's
            // assemblies load from there.
            AppDomain domain = AppDomain.CreateDomain("client", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = config });
            // Makes the state path available to jobs inside the client domain through GetData.
            domain.SetData("state", state);
            // Runner derives from MarshalByRefObject, so client is a proxy and its Run executes
            // inside the client domain.
            client = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
        }

        // A job's failure comes back as text: the assertions' exceptions do not cross domains.
        public void Run(Action job)
        {
            // A null result means the job finished without throwing; otherwise the text is shown
            // as the assertion message.
            string failure = client.Run(job);
            Assert.True(failure == null, failure);
        }

        public void Dispose()
        {
            // Kill ends the backend process started by the constructor.
            server.Kill();
            server.Dispose();
        }
    }

    public sealed class Runner : MarshalByRefObject
    {
        public string Run(Action job)
        {
            // Catches every exception, assertion failures included, and returns its full text.
            try { job(); return null; }
            catch (Exception e) { return e.ToString(); }
        }
    }

    // The program's backend calls, through its own ApiClient, against the stand-in.
    [Collection("Database")]
    public class BackendTests : IClassFixture<StandIn>
    {
        private readonly StandIn standIn;

        public BackendTests(StandIn standIn)
        {
            this.standIn = standIn;
        }

        private static void As(string device, string name, string username)
        {
            SynchronizationContext.SetSynchronizationContext(null);
            // A fresh database copy and a new random user data folder keep one job's stored
            // records out of the next.
            TestDatabase.UseFreshCopy();
            AppState2.UserDataDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            AppState.SelectedCountry = device;
            UserRepository.GetCurrentUser().Name = name;
            UserRepository.GetCurrentUser().Username = username;
        }

        private static T Wait<T>(Action<Action<T>> call)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            // TrySetResult ignores a second callback rather than throwing.
            call(result => done.TrySetResult(result));
            // After 30 seconds the job fails with "no answer" instead of hanging.
            Assert.True(done.Task.Wait(30000), "no answer");
            return done.Task.Result;
        }

        [Fact]
        public void A_sync_s_scores_come_back_ranked_by_the_leaderboard() => standIn.Run(SyncThenLeaderboard);

        private static void SyncThenLeaderboard()
        {
            // Two players with distinct device values and scores of 30 and 50. Each is saved and
            // uploaded in turn, each on a fresh database.
            foreach (var player in new[] { new { Device = "DEVICE000000ADA", Name = "Ada", Score = 30.0 }, new { Device = "DEVICE0000000BO", Name = "Bo", Score = 50.0 } })
            {
                // An empty username leaves the user without one until the upload; the assertion
                // after the loop relies on this.
                As(player.Device, player.Name, "");
                // The bool only releases Wait once SaveScore's callback runs.
                Wait<bool>(done => ScoreRepository.SaveScore(new ZenteVia.ScoreTable { Tag = StringTable.DrillGameKey(), Subject = "PlusEasy", Score = player.Score, Time = 60 }, () => done(true)));
                // The method group fits Action<Action<ApiResponse>> directly. The upload sends the
                // score saved just before.
                Assert.True(Wait<ApiResponse>(new ApiClient().UploadPendingRecords).IsSuccess());
            }
            // The sync gave the user a username.
            Assert.True(UserRepository.GetCurrentUser().IsUsernameSet());

            ApiResponse board = Wait<ApiResponse>(done => new ApiClient().PostPair(StringTable.ProgramsKey(), StringTable.AllSubjects(), done));
            // Each rank is the row's position plus one. The list arrives highest first, 50 then
            // 30.
            List<ScoreEntry> ranked = board.GetList<Dictionary<string, object>>(StringTable.RankingsKey()).Select((row, index) => new ScoreEntry(index + 1, row)).ToList();
            Assert.Equal(new[] { 50.0, 30.0 }, ranked.Select(entry => entry.Score));
            // After the loop the current user is the last player set up, whose 50 tops the board.
            Assert.Equal(UserRepository.GetCurrentUser().Username, ranked[0].Username);
        }

        [Fact]
        public void A_challenge_submission_shows_on_the_round_s_scoreboard() => standIn.Run(SubmitThenScoreboard);

        private static void SubmitThenScoreboard()
        {
            As("DEVICE000000ADA", "Ada", "ada");
            // A per-subject entry and a total entry, each keyed by its name and holding name and
            // score fields.
            Dictionary<string, Dictionary<string, object>> summary = new Dictionary<string, Dictionary<string, object>>
            {
                ["Mathematics"] = new Dictionary<string, object> { [StringTable.KeyName()] = "Mathematics", [StringTable.KeyScore()] = 6.0 },
                [StringTable.TotalLabel()] = new Dictionary<string, object> { [StringTable.KeyName()] = StringTable.TotalLabel(), [StringTable.KeyScore()] = 6.0 },
            };
            // Submits round 2 with 6.0 and 40. The subject's Points later read back 40.
            Assert.True(Wait<ApiResponse>(done => new ApiClient().PostOrder(2, 6.0, 40, summary, done)).IsSuccess());
            Assert.True(Wait<ApiResponse>(done => new ApiClient().PostById(2, done)).IsSuccess());

            // Exactly one row for round 2: the one just submitted.
            ZenteVia.ChallengeResultTable row = Assert.Single(Wait<List<ZenteVia.ChallengeResultTable>>(done => ChallengeResultRepository.LoadRound(2, done)));
            Assert.Equal("ada", row.Username);
            // As the cup page shows it: the total's score, a subject's time.
            Assert.Equal("6", new ScoreEntry(1, row, StringTable.usk()).FormatScore(true));
            Assert.Equal(40, new ScoreEntry(1, row, "Mathematics").Points);
        }

        [Fact]
        public void A_score_out_of_a_maximum_shows_the_maximum()
        {
            // With MaxScore set, both formats give the score, the separator, then the maximum.
            ScoreEntry entry = new ScoreEntry { Score = 7.0, TotalScore = 7.0, MaxScore = 10.0 };
            // As the cup page shows it, by subject and by total.
            Assert.Equal("7" + StringTable.GetString5() + "10", entry.FormatScore(false));
            Assert.Equal("7" + StringTable.GetString5() + "10", entry.FormatScore(true));
        }

        [Fact]
        public void Feedback_is_stored() => standIn.Run(SendFeedback);

        private static void SendFeedback()
        {
            As("DEVICE000000ADA", "Ada", "ada");
            // Both field keys come from StringTable. The message text is looked for later in the
            // server's stored file.
            Dictionary<string, string> fields = new Dictionary<string, string> { [StringTable.GetString1815()] = "1", [StringTable.GetString83()] = "The timer runs too fast" };
            Assert.True(Wait<ApiResponse>(done => new ApiClient().PostDictionary(fields, done)).IsSuccess());

            // The server writes feedback under its state folder, in the subfolder named by
            // StringTable.wrv. This job expects exactly one file there.
            string stored = Path.Combine((string)AppDomain.CurrentDomain.GetData("state"), StringTable.wrv());
            Assert.Contains("The timer runs too fast", File.ReadAllText(Assert.Single(Directory.GetFiles(stored))));
        }

        [Fact]
        public void A_licence_pin_is_refused_and_no_key_is_stored() => standIn.Run(LookUpPin);

        private static void LookUpPin()
        {
            As("DEVICE000000ADA", "Ada", "ada");
            KeyStore.iew();
            AppState.IsRegistered = false;

            // The pin is the first ten characters of StringTable.wtg.
            SearchRequest pin = new SearchRequest(StringTable.wtg().Substring(0, 10), "0800000000");
            pin.lwa(StringTable.GetString3());

            Assert.False(pin.isFound);
            Assert.NotEmpty(pin.statusMessage);
            // An empty string from LoadKey stands for no stored key.
            Assert.Equal("", KeyStore.LoadKey());
            Assert.False(AppState.IsRegistered);
        }
    }
}
