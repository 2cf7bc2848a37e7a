-- Schema of the bundled database (file "wwf" beside this one), one table a DbSet of AiChat.ZenteViaContext,
-- columns as the EF6 entities declare them. make-data.sh makes the file from it.
CREATE TABLE "BookmarkTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Hash" TEXT,
    "ContentName" TEXT,
    "ExamType" TEXT,
    "Subject" TEXT,
    "Season" TEXT,
    "QuestionID" TEXT,
    "QuestionNo" TEXT,
    "EntryDate" INTEGER NOT NULL
);

CREATE TABLE "ChallengeResultTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Hash" TEXT,
    "Round" INTEGER NOT NULL,
    "Name" TEXT,
    "Username" TEXT,
    "Platform" TEXT,
    "Country" TEXT,
    "State" TEXT,
    "School" TEXT,
    "Results" TEXT,
    "TotalScore" REAL NOT NULL,
    "TotalTime" INTEGER NOT NULL
);

CREATE TABLE "LectureActivityTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Username" TEXT,
    "Subject" TEXT,
    "MaterialCode" TEXT,
    "MaterialType" TEXT,
    "TimeSpent" INTEGER NOT NULL,
    "ActiveTimeSpent" INTEGER NOT NULL,
    "ViewCount" INTEGER NOT NULL,
    "CompletionLevel" INTEGER NOT NULL,
    "UpdateDate" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL,
    "StateData" TEXT
);

CREATE TABLE "LectureTestTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Username" TEXT,
    "MaterialCode" TEXT,
    "FirstScore" INTEGER NOT NULL,
    "BestScore" INTEGER NOT NULL,
    "AttemptCount" INTEGER NOT NULL,
    "BestAttemptNumber" INTEGER NOT NULL,
    "FirstResult" TEXT,
    "BestResult" TEXT,
    "FirstTimeSpent" INTEGER NOT NULL,
    "BestTimeSpent" INTEGER NOT NULL,
    "FirstDate" INTEGER NOT NULL,
    "BestDate" INTEGER NOT NULL,
    "LastDate" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL
);

CREATE TABLE "NotifyTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Title" TEXT,
    "Body" TEXT,
    "Category" TEXT,
    "Read" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL,
    "Deadline" INTEGER NOT NULL,
    "Actions" TEXT
);

CREATE TABLE "PreferenceTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT
);

CREATE TABLE "QuestionAttemptTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Username" TEXT
);

CREATE TABLE "ResultTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ContentName" TEXT,
    "ExamType" TEXT,
    "TotalScore" REAL NOT NULL,
    "TotalTimeSpent" INTEGER NOT NULL,
    "TimeProvided" INTEGER NOT NULL,
    "TotalMark" REAL NOT NULL,
    "TotalAttempted" INTEGER NOT NULL,
    "Data" TEXT,
    "UserId" INTEGER NOT NULL,
    "Username" TEXT,
    "ExamMode" TEXT,
    "Subjects" TEXT,
    "Scores" TEXT,
    "Marks" TEXT,
    "TimeSpents" TEXT,
    "NumberQuestions" TEXT,
    "EntryDate" INTEGER NOT NULL
);

CREATE TABLE "RoundTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ResultId" INTEGER NOT NULL,
    "Round" INTEGER NOT NULL,
    "TotalScore" REAL NOT NULL,
    "TotalTimeSpent" INTEGER NOT NULL,
    "TotalMark" REAL NOT NULL,
    "Subjects" TEXT,
    "Started" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL,
    "SubmitDate" INTEGER NOT NULL,
    "Posted" INTEGER NOT NULL
);

CREATE TABLE "ScoreTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Tag" TEXT,
    "Subject" TEXT,
    "Score" REAL NOT NULL,
    "Percent" REAL NOT NULL,
    "Time" INTEGER NOT NULL,
    "UpdateDate" INTEGER NOT NULL
);

CREATE TABLE "TutorChatTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "ThreadCode" TEXT,
    "Username" TEXT,
    "MaterialCode" TEXT,
    "Data" TEXT,
    "Role" TEXT,
    "EntryDate" INTEGER NOT NULL
);

CREATE TABLE "UsageTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Key" TEXT,
    "Count" INTEGER NOT NULL,
    "LastDate" INTEGER NOT NULL
);

CREATE TABLE "UserTable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Updated" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL,
    "Hash" TEXT,
    "Username" TEXT,
    "Email" TEXT,
    "Name" TEXT,
    "Phone" TEXT,
    "Country" TEXT,
    "State" TEXT,
    "Photo" TEXT,
    "Regno" TEXT,
    "SubjectCombo" TEXT,
    "School" TEXT
);

CREATE TABLE "VATable" (
    "Id" INTEGER PRIMARY KEY AUTOINCREMENT,
    "Message" TEXT,
    "Sent" INTEGER NOT NULL,
    "EntryDate" INTEGER NOT NULL
);

