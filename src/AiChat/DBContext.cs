/*
 * Configures Entity Framework 6 to keep the program's tables in a SQLite file. ZenteViaContext
 * opens a fresh SQLite connection to DatabaseFile each time it is constructed and exposes one
 * DbSet per entity type; the repositories create and dispose one context per operation.
 * SQLiteConfiguration, which EF6 finds as the code-based configuration in the context's assembly,
 * registers the SQLite ADO.NET and EF6 provider factories and services. SQLiteFactoryResolver maps
 * SQLite connections back to their factory.
 */
using System.Collections.Generic;
using System.Data.Entity;

namespace AiChat
{
    internal class ZenteViaContext: DbContext
    {
        /// <summary>
        /// This is read each time a context is built, so changing it affects only contexts created
        /// afterwards.
        /// </summary>
        public static string DatabaseFile = App.StringTable.GetString3();

        /// <summary>
        /// Passing true makes the context own the connection, so disposing the context also
        /// disposes the connection.
        /// </summary>
        public ZenteViaContext() : base(new System.Data.SQLite.SQLiteConnection() { ConnectionString = new System.Data.SQLite.SQLiteConnectionStringBuilder() { DataSource = DatabaseFile }.ConnectionString }, true)
        {

        }

        protected override void OnModelCreating(DbModelBuilder x)
        {
            // Without this, EF would look for pluralized table names such as BookmarkTables
            // instead of BookmarkTable.
            x.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            base.OnModelCreating(x);
        }

        /// <summary>
        /// DbContext fills each public DbSet property that has a setter when the context is built,
        /// so these fields are set before use.
        /// </summary>
        private DbSet<ZenteVia.PreferenceTable> preferenceTable;

        public DbSet<ZenteVia.PreferenceTable> PreferenceTable
        {
            get { return this.preferenceTable; }
            set { this.preferenceTable = value; }
        }

        private DbSet<ZenteVia.BookmarkTable> bookmarkTable;

        public DbSet<ZenteVia.BookmarkTable> BookmarkTable
        {
            get { return this.bookmarkTable; }
            set { this.bookmarkTable = value; }
        }

        private DbSet<ZenteVia.ResultTable> resultTable;

        public DbSet<ZenteVia.ResultTable> ResultTable
        {
            get { return this.resultTable; }
            set { this.resultTable = value; }
        }

        private DbSet<ZenteVia.UsageTable> usageTable;

        public DbSet<ZenteVia.UsageTable> UsageTable
        {
            get { return this.usageTable; }
            set { this.usageTable = value; }
        }

        private DbSet<ZenteVia.VATable> vaTable;

        public DbSet<ZenteVia.VATable> VATable
        {
            get { return this.vaTable; }
            set { this.vaTable = value; }
        }

        private DbSet<ZenteVia.ChallengeResultTable> challengeResultTable;

        public DbSet<ZenteVia.ChallengeResultTable> ChallengeResultTable
        {
            get { return this.challengeResultTable; }
            set { this.challengeResultTable = value; }
        }

        private DbSet<ZenteVia.NotifyTable> notifyTable;

        public DbSet<ZenteVia.NotifyTable> NotifyTable
        {
            get { return this.notifyTable; }
            set { this.notifyTable = value; }
        }

        private DbSet<ZenteVia.RoundTable> roundTable;

        public DbSet<ZenteVia.RoundTable> RoundTable
        {
            get { return this.roundTable; }
            set { this.roundTable = value; }
        }


        private DbSet<ZenteVia.ScoreTable> scoreTable;

        public DbSet<ZenteVia.ScoreTable> ScoreTable
        {
            get { return this.scoreTable; }
            set { this.scoreTable = value; }
        }

        private DbSet<ZenteVia.UserTable> userTable;

        public DbSet<ZenteVia.UserTable> UserTable
        {
            get { return this.userTable; }
            set { this.userTable = value; }
        }

        private DbSet<ZenteVia.TutorChatTable> tutorChatTable;

        public DbSet<ZenteVia.TutorChatTable> TutorChatTable
        {
            get { return this.tutorChatTable; }
            set { this.tutorChatTable = value; }
        }

        private DbSet<ZenteVia.LectureActivityTable> lectureActivityTable;

        public DbSet<ZenteVia.LectureActivityTable> LectureActivityTable
        {
            get { return this.lectureActivityTable; }
            set { this.lectureActivityTable = value; }
        }

        private DbSet<ZenteVia.LectureTestTable> lectureTestTable;

        public DbSet<ZenteVia.LectureTestTable> LectureTestTable
        {
            get { return this.lectureTestTable; }
            set { this.lectureTestTable = value; }
        }

        private DbSet<ZenteVia.QuestionAttemptTable> questionAttemptTable;

        public DbSet<ZenteVia.QuestionAttemptTable> QuestionAttemptTable
        {
            get { return this.questionAttemptTable; }
            set { this.questionAttemptTable = value; }
        }
    }

    internal class SQLiteConfiguration: DbConfiguration
    {
        public SQLiteConfiguration()
        {
            // The plain SQLite invariant name gets the ADO.NET factory and, below, the EF6
            // provider services; the EF6 name gets the EF6 factory.
            SetProviderFactory(App.StringTable.SQLiteInvariantName(), System.Data.SQLite.SQLiteFactory.Instance);
            SetProviderFactory(App.StringTable.SQLiteEf6InvariantName(), System.Data.SQLite.EF6.SQLiteProviderFactory.Instance);
            // The services are taken from the EF6 factory through its GetService, so queries are
            // translated into SQLite SQL.
            SetProviderServices(App.StringTable.SQLiteInvariantName(), (System.Data.Entity.Core.Common.DbProviderServices)System.Data.SQLite.EF6.SQLiteProviderFactory.Instance.GetService(typeof(System.Data.Entity.Core.Common.DbProviderServices)));
            // The served SQLite build does not report its factory from the connection, so EF6 is
            // told which factory a SQLite connection belongs to.
            SetProviderFactoryResolver(new SQLiteFactoryResolver());
        }
    }

    internal class SQLiteFactoryResolver : System.Data.Entity.Infrastructure.IDbProviderFactoryResolver
    {
        /// <summary>
        /// EF6 calls this when it needs the factory behind an existing connection, such as the one
        /// each ZenteViaContext is built with.
        /// </summary>
        public System.Data.Common.DbProviderFactory ResolveProviderFactory(System.Data.Common.DbConnection connection)
        {
            // Any other connection type falls back to DbProviderFactories.GetFactory, which
            // resolves the factory from the connection itself.
            return connection is System.Data.SQLite.SQLiteConnection ? System.Data.SQLite.SQLiteFactory.Instance : System.Data.Common.DbProviderFactories.GetFactory(connection);
        }
    }
}
