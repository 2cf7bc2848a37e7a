using System;
using System.Collections.Generic;
using System.Linq;

using App;
using App.Navigation;
using Chat;
using Dialogs;
using Newtonsoft.Json;

namespace Admissions
{
	/// <summary>
	/// The competition schedule, read from the protected stats file of the data folder (the file
	/// whose presence shows the challenge tile). Each scheduled round is paired with its saved
	/// RoundTable row; with no readable stats file there are no rounds.
	/// </summary>
	class RoundConfig
	{
		public List<RoundEntry> rounds = new List<RoundEntry>();
		public List<string> players = new List<string>();
		public List<string> guests = new List<string>();
		public int roundCount;
		public string title = StringTable.GetString3();
		public int tableCount;

		class Schedule
		{
			public string Title = StringTable.GetString3();
			public List<string> Players = new List<string>();
			public List<string> Guests = new List<string>();
			public int RoundCount;
			public List<ScheduledRound> Rounds = new List<ScheduledRound>();
		}

		class ScheduledRound
		{
			public long Start;
			public int Duration;
			public string Data = StringTable.GetString3();
		}

		public RoundConfig()
		{
			string json = Hasher.ReadProtectedText(AppState.StatsFilePath, StringTable.GetString3(), null);
			if (json == null) { return; }

			var schedule = JsonConvert.DeserializeObject<Schedule>(json);
			this.title = schedule.Title;
			this.players = schedule.Players;
			this.guests = schedule.Guests;
			this.roundCount = schedule.RoundCount;
			this.tableCount = schedule.Rounds.Count;

			// New rows start with every subject slot empty. Rows are matched to rounds by Id, as the
			// repository matches them.
			var tables = RoundTableRepository.LoadOrCreateRounds(this.tableCount, Enumerable.Repeat(StringTable.GetString3(), this.roundCount).ToArray());
			for (int i = 0; i < this.tableCount; i++)
			{
				var round = schedule.Rounds[i];
				var table = tables.FirstOrDefault(t => t.Id == i + 1);
				this.rounds.Add(new RoundEntry(i + 1, round.Start, round.Duration, round.Data, table));
			}
		}

		/// <summary> Whether any round of the competition has yet to end </summary>
		public bool HasMoreRounds()
		{
			return this.rounds.Any(round => !round.IsEnded());
		}
	}
}
