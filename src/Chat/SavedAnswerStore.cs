/*
 * Keeps per-key answer lists and session snapshots in two JSON stores held by KeyStore, each a
 * dictionary keyed by interaction key. An instance reads the answer list for one key and hands it
 * to a CalendarForm. The static methods read and rewrite the session store. CheckForSession looks
 * for a saved session before offering a resync dialog.
 */
using App;
using Admissions;
using App.Navigation;
using Dialogs;
using NiceViews;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;

namespace Chat
{
	internal class SavedAnswerStore
	{
		private LearnerSession learner;

		private string interactionKey;

		private CalendarForm calendarForm;

		/// <summary>
		/// Starts empty and stays empty when the stored text is unreadable or has no entry for the
		/// key, because the constructor swallows every exception.
		/// </summary>
		private List<string> savedItems = new List<string>();

		public SavedAnswerStore(LearnerSession candidateDriller, string interactionKey, Action<ResumeInfo> acknowledgement)
		{
			learner = candidateDriller;
			this.interactionKey = interactionKey;
			calendarForm = new CalendarForm(candidateDriller, interactionKey, acknowledgement);
			try
			{
				Dictionary<string, List<string>> dictionary = JsonConvert.DeserializeObject<Dictionary<string, List<string>>>(KeyStore.LoadAnswerKeys());
				if (dictionary.ContainsKey(interactionKey))
				{
					savedItems = dictionary[interactionKey];
				}
			}
			catch
			{
			}
		}

		public void SaveAnswers()
		{
			calendarForm.OpenSchedule(savedItems);
		}

		public void RestoreAnswers()
		{
			calendarForm.ShowNewScheduleDialog(savedItems);
		}

		public static bool SaveSession(SessionSnapshot lastInteractionDriller, string interactionKey)
		{
			// Only this key's entry is replaced. If the stored text fails to parse or parses to
			// null, a new dictionary is written, so other keys' entries are gone after that.
			// Returns true whenever no exception escapes.
			Dictionary<string, List<Dictionary<string, object>>> dictionary = new Dictionary<string, List<Dictionary<string, object>>>();
			try
			{
				dictionary = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(KeyStore.LoadSessions()) ?? new Dictionary<string, List<Dictionary<string, object>>>();
			}
			catch
			{
				dictionary = new Dictionary<string, List<Dictionary<string, object>>>();
			}
			dictionary[interactionKey] = lastInteractionDriller.ExportDays();
			KeyStore.StoreSessions(JsonConvert.SerializeObject(dictionary));
			return true;
		}

		public static SessionSnapshot LoadSession(string interactionKey)
		{
			Dictionary<string, List<Dictionary<string, object>>> dictionary = new Dictionary<string, List<Dictionary<string, object>>>();
			try
			{
				dictionary = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(KeyStore.LoadSessions());
				if (dictionary.ContainsKey(interactionKey))
				{
					// A missing key and an unreadable store both give null.
					return new SessionSnapshot(dictionary[interactionKey]);
				}
				return null;
			}
			catch
			{
				return null;
			}
		}

		public static bool HasSession(string interactionKey)
		{
			try
			{
				Dictionary<string, List<Dictionary<string, object>>> dictionary = JsonConvert.DeserializeObject<Dictionary<string, List<Dictionary<string, object>>>>(KeyStore.LoadSessions());
				return dictionary.ContainsKey(interactionKey);
			}
			catch
			{
				return false;
			}
		}

		public static void CheckForSession(string interactionKey, Action<ResumeInfo> acknowledgement)
		{
			// The first delegate yields true only when HasSession finds no entry for the key,
			// after a 300 ms pause; only then does the second delegate build and show the dialog.
			AsyncInvoker.RunThenAsync<bool>(delegate
			{
				if (HasSession(interactionKey))
				{
					return false;
				}
				Thread.Sleep(300);
				return true;
			}, delegate(bool bShow)
			{
				if (bShow)
				{
					ModalDialog dialog = ControlFactory.CreateModal(ModalSize.MEDIUM, ModalSize.MEDIUM);
					dialog.Title = StringTable.TutorAppInteractionMessage();
					dialog.AddLabel(StringTable.NoConnectivityMessage(), false, ContentAlignment.TopLeft, 1f, 1f, false, StringTable.GetString3(), null);
					dialog.AddCancelButton(StringTable.GetString130());
					dialog.SetEnterEnabled(false);
					dialog.PrependActionButton(StringTable.ReSync(), null, delegate
					{
						// Resync closes the dialog, builds a store from the active content's
						// ExtraContent, and opens the new-schedule dialog with its saved answers.
						dialog.Dismiss();
						SavedAnswerStore store = new SavedAnswerStore(AppServices.GetActiveContent().ExtraContent, interactionKey, acknowledgement);
						store.RestoreAnswers();
					}, StringTable.GetString3(), StringTable.GetString3());
					dialog.ShowDialog();
				}
			});
		}
	}
}
