/*
 * Holds one item's viewing progress and note and converts it to and from a flat JSON object under
 * fixed keys. ToDictionary writes only values that differ from their defaults. LoadFromDictionary
 * sets only the keys present, so missing keys leave fields at their defaults.
 */
using App;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Chat
{
	internal class StudyProgress
	{
		private const string VIEWED_PAGE_NUMBER = "page_number";

		private const string VIEWED_VIDEO_TIME = "video_time";

		private const string VIEWED_PAGE_VIEW_COUNT = "page_view_count";

		private const string VIEWED_WATCH_TIME = "watch_time";

		private const string CLIPBOARD_NOTE = "note";

		private const string CLIPBOARD_FILE_SAVED = "file_saved";

		private int viewedPageNumber;

		private double viewedVideoTime;

		private int pageViewCount;

		private int watchTime;

		private string note = StringTable.GetString3();

		private bool fileSaved;

		public int GetPageNumber()
		{
			return viewedPageNumber;
		}

		public void SetPageNumber(int viewedPageNo)
		{
			viewedPageNumber = viewedPageNo;
		}

		public double GetVideoTime()
		{
			return viewedVideoTime;
		}

		public void SetVideoTime(double viewedVideoTime)
		{
			this.viewedVideoTime = viewedVideoTime;
		}

		public int GetPageViewCount()
		{
			return pageViewCount;
		}

		public void SetPageViewCount(int viewedPageCount)
		{
			pageViewCount = viewedPageCount;
		}

		public int GetWatchTime()
		{
			return watchTime;
		}

		public void SetWatchTime(int viewedWatchTime)
		{
			watchTime = viewedWatchTime;
		}

		public string GetNote()
		{
			return note;
		}

		public void SetNote(string clipboardNote)
		{
			note = clipboardNote;
		}

		public bool GetFileSaved()
		{
			return fileSaved;
		}

		public void SetFileSaved(bool fileSaveToLocalOption)
		{
			fileSaved = fileSaveToLocalOption;
		}

		public StudyProgress()
		{
		}

		/// <summary>
		/// Any parse or conversion error is swallowed; fields set before the failing key keep their
		/// values, and the rest keep defaults.
		/// </summary>
		public StudyProgress(string progressJsonString)
		{
			try
			{
				Dictionary<string, object> loadingMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(progressJsonString);
				LoadFromDictionary(loadingMap);
			}
			catch
			{
			}
		}

		public void LoadFromDictionary(Dictionary<string, object> loadingMap)
		{
			if (loadingMap == null)
			{
				return;
			}
			if (loadingMap.ContainsKey(VIEWED_PAGE_NUMBER))
			{
				// Convert.ToInt32 accepts the Int64 or Double values Json.NET produces for numbers
				// in an object dictionary; a value outside Int32 range throws, and the string
				// constructor swallows that.
				SetPageNumber(Convert.ToInt32(loadingMap[VIEWED_PAGE_NUMBER]));
			}
			if (loadingMap.ContainsKey(VIEWED_VIDEO_TIME))
			{
				SetVideoTime(Convert.ToDouble(loadingMap[VIEWED_VIDEO_TIME]));
			}
			if (loadingMap.ContainsKey(VIEWED_PAGE_VIEW_COUNT))
			{
				SetPageViewCount(Convert.ToInt32(loadingMap[VIEWED_PAGE_VIEW_COUNT]));
			}
			if (loadingMap.ContainsKey(VIEWED_WATCH_TIME))
			{
				SetWatchTime(Convert.ToInt32(loadingMap[VIEWED_WATCH_TIME]));
			}
			if (loadingMap.ContainsKey(CLIPBOARD_NOTE))
			{
				SetNote(loadingMap[CLIPBOARD_NOTE].ToString());
			}
			if (loadingMap.ContainsKey(CLIPBOARD_FILE_SAVED))
			{
				SetFileSaved(Convert.ToBoolean(loadingMap[CLIPBOARD_FILE_SAVED]));
			}
		}

		public Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> val = new Dictionary<string, object>();
			// Zero, negative, empty and false values are left out. For example, page 3 with an
			// empty note and nothing else set gives only page_number: 3.
			if (GetPageNumber() > 0)
			{
				val[VIEWED_PAGE_NUMBER] = GetPageNumber();
			}
			if (GetVideoTime() > 0.0)
			{
				val[VIEWED_VIDEO_TIME] = GetVideoTime();
			}
			if (GetPageViewCount() > 0)
			{
				val[VIEWED_PAGE_VIEW_COUNT] = GetPageViewCount();
			}
			if (GetWatchTime() > 0)
			{
				val[VIEWED_WATCH_TIME] = GetWatchTime();
			}
			if (!string.IsNullOrEmpty(GetNote()))
			{
				val[CLIPBOARD_NOTE] = GetNote();
			}
			if (GetFileSaved())
			{
				val[CLIPBOARD_FILE_SAVED] = GetFileSaved();
			}
			return val;
		}

		public string ToJson()
		{
			Dictionary<string, object> dictionary = ToDictionary();
			// When nothing would be written, StringTable.GetString3() is returned instead of an
			// empty JSON object.
			if (dictionary.Count == 0)
			{
				return StringTable.GetString3();
			}
			return JsonConvert.SerializeObject(dictionary);
		}
	}
}
