/*
 * Loads the mission table from the tab-separated resource Data/missions the first time the class
 * is used. Each mission's state lives in PlayerPrefs under keys built from its title: viewed,
 * completed, current, activation time, and the level captured at activation. GetCurrent tops up
 * the active set to CURRENT_MISSIONS_COUNT with random unstarted missions, marking them current as
 * a side effect, and returns them newest first. A mission's target is A times the stored level
 * plus B, and SetCompleted pays out only once, for a mission that is current and not yet
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class Missions
{

	static public List<MissionInfo> list;

	/// <summary>
	/// The static constructor runs once, before the first use of list. ParseData appends without
	/// clearing, so each further call adds another copy of every row with new ids.
	/// </summary>
	static Missions() {
		list = new List<MissionInfo>();
		ParseData();
	}

	public static void ParseData()
	{
		TextAsset data = Resources.Load<TextAsset>("Data/missions");
		if (data != null) {
			string[] lines = data.text.Split(new char[] { '\n' });
			// Starting at 1 skips row 0 as a header. Each row is trimmed before splitting, which
			// also strips a trailing carriage return.
			for (int i = 1; i < lines.Length; ++i)
			{
				string[] columns = lines[i].Trim().Split(new char[] { '\t' });
				// A row needs at least four columns, a non-empty title in column 1, and a column 0
				// longer than one character; column 0 is not read otherwise. The columns are
				// title, reward, A and an optional B. Any field that fails TryParse stays 0.
				if (columns.Length > 3 && columns[1].Length > 0 && columns[0].Length > 1) {
	            	float A = 0;
	            	float B = 0;
	            	int reward = 0;
					int.TryParse(columns[2], out reward);
					float.TryParse(columns[3], out A);
					if (columns.Length > 4)
						float.TryParse(columns[4], out B);
					list.Add(
						MissionInfo.Create(columns[1].Trim(), reward, A, B)
					);
				}
			}
		}
	}

	public class MissionInfo
	{
		public int id;
		public string title;
		public int reward;
		public int timeActivated;
        private float A;
        private float B;
        private Sprite sprite;

		/// <summary>
		/// Shared across all missions, so ids run 1, 2, 3 in load order.
		/// </summary>
		static int missionCnt = 0;

		public MissionInfo replaceWith;

		/// <summary>
		/// A loaded sprite is cached. A failed load leaves sprite null, so the load is retried on
		/// every call.
		/// </summary>
		public Sprite GetSprite() {
			if (sprite == null) {
				Debug.Log("Missions/" + title);
				sprite = Resources.Load<Sprite>("Missions/" + title);
			}
			return sprite;
		}

		public bool IsViewed()
		{
			return (PlayerPrefs.GetInt("mission_view_" + title, 0) != 0);
		}

		public void SetViewed()
		{
			PlayerPrefs.SetInt("mission_view_" + title, 1);
		}

		public bool IsCompleted()
		{
			return (PlayerPrefs.GetInt("mission_" + title, 0) != 0);
		}

		public bool IsCurrent()
		{
			return (PlayerPrefs.GetInt("mission_current_" + title, 0) != 0);
		}

		public void SetCompleted()
		{
			Analytics.LogEvent("mission_complete", new Dictionary<string, object>() {
				{ "title", title },
				{ "level", Constants.CURRENT_LEVEL_TMP }
			});
			Debug.Log("Completed " + title);
			PlayerPrefs.SetInt("mission_" + title, 1);
		}

		int GetCurrentTime()
		{
			// Whole seconds since the Unix epoch, in UTC.
			return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		}

		/// <summary>
		/// The activation time is rewritten on every call, even with false. The level value is
		/// stored only when none exists yet (read back as -1), so reactivating a mission keeps the
		/// target it first had.
		/// </summary>
		public void SetCurrent(bool isCurrent = true)
		{
			Analytics.LogEvent("mission_setCurrent", new Dictionary<string, object>() {
				{ "title", title },
				{ "level", Constants.CURRENT_LEVEL_TMP }
			});
			PlayerPrefs.SetInt("mission_current_" + title, isCurrent ? 1 : 0);
			timeActivated = GetCurrentTime();
			PlayerPrefs.SetInt("mission_current_" + title + "_time", timeActivated);
			if (PlayerPrefs.GetInt("mission_current_" + title + "_value", -1) == -1)
				PlayerPrefs.SetInt("mission_current_" + title + "_value", Constants.CURRENT_LEVEL_TMP);
		}

		public bool CheckMission(float value)
		{
			// Target = A × stored level + B. For example, A = 2, B = 10 and stored level 3 give
			// 16, so a value of 16 passes and 15.9 fails. With no stored level, the current
			// CURRENT_LEVEL_TMP is used instead.
			if (value >= A * PlayerPrefs.GetInt("mission_current_" + title + "_value", Constants.CURRENT_LEVEL_TMP) + B)
				return true;
			return false;
		}

		public float GetValue()
		{
			return A * PlayerPrefs.GetInt("mission_current_" + title + "_value", Constants.CURRENT_LEVEL_TMP) + B;
		}

		private MissionInfo(string title, int reward, float A, float B)
		{
			this.title = title;
			this.reward = reward;
            this.A = A;
            this.B = B;
			missionCnt++;
			id = missionCnt;
			// Restores the last activation time, or 0 if the mission was never activated;
			// MissionComparer sorts on this value.
			this.timeActivated = PlayerPrefs.GetInt("mission_current_" + title + "_time", 0);
		}

		static public MissionInfo Create(string title, int reward, float A, float B)
		{
			return new MissionInfo(title, reward, A, B);
		}
	}

	private class MissionComparer : IComparer<MissionInfo>
	{
		public int Compare(MissionInfo x, MissionInfo y)
		{
			// Comparing y with x reverses the order, so the most recently activated mission comes
			// first.
			return y.timeActivated.CompareTo(x.timeActivated);
		}
	}

	public static MissionInfo[] GetMissions()
	{
		return list.ToArray();
	}

	/// <summary>
	/// Returns missions that are current and not yet viewed, whether or not they are completed.
	/// </summary>
	public static MissionInfo[] GetCurrentAndCompleted()
	{
		List<MissionInfo> result = new List<MissionInfo>();
		for (int i = 0; i < list.Count; ++i)
			if (list[i].IsCurrent() && !list[i].IsViewed())
				result.Add(list[i]);
		return result.ToArray();
	}

	public static MissionInfo[] GetCurrent()
	{
		List<MissionInfo> result = new List<MissionInfo>();
		for (int i = 0; i < list.Count; ++i)
			if (list[i].IsCurrent() && !list[i].IsCompleted())
				result.Add(list[i]);
		if (result.Count < Constants.CURRENT_MISSIONS_COUNT) { //Если не хватает выполняемых заданий для выборки, то добавляем рандомных
			List<MissionInfo> randomArr = new List<MissionInfo>();
			for (int i = 0; i < list.Count; ++i)
				if (!list[i].IsCurrent() && !list[i].IsCompleted())
					randomArr.Add(list[i]);
			// Each pick is removed from the pool, so no mission is added twice. The loop stops
			// when the quota is met or the pool is empty, and every pick is saved as current and
			// logged.
			while (result.Count < Constants.CURRENT_MISSIONS_COUNT && randomArr.Count > 0) {
				int rnd = Random.Range(0, randomArr.Count);
				result.Add(randomArr[rnd]);
				randomArr[rnd].SetCurrent(true);
				randomArr.RemoveAt(rnd);
			}
		}
		result.Sort(new MissionComparer());
		return result.ToArray();
	}

	/// <summary>
	/// Activates at most one mission. It returns null when the active count already reaches the
	/// limit or no unstarted mission is left.
	/// </summary>
	public static MissionInfo CreateNewCurrent()
	{
		List<MissionInfo> result = new List<MissionInfo>();
		for (int i = 0; i < list.Count; ++i)
			if (list[i].IsCurrent() && !list[i].IsCompleted())
				result.Add(list[i]);
		MissionInfo Result = null;
		if (result.Count < Constants.CURRENT_MISSIONS_COUNT) { //Если не хватает выполняемых заданий для выборки, то добавляем рандомных
			List<MissionInfo> randomArr = new List<MissionInfo>();
			for (int i = 0; i < list.Count; ++i)
				if (!list[i].IsCurrent() && !list[i].IsCompleted())
					randomArr.Add(list[i]);
			if (randomArr.Count > 0) {
				int rnd = Random.Range(0, randomArr.Count);
				Result = randomArr[rnd];
				Result.SetCurrent(true);
			}
		}
		return Result;
	}

	public static MissionInfo[] GetNotCompleted()
	{
		List<MissionInfo> result = new List<MissionInfo>();
		for (int i = 0; i < list.Count; ++i)
			if (!list[i].IsCompleted())
				result.Add(list[i]);
		return result.ToArray();
	}

	/// <summary>
	/// With every mission completed there is none to give, and the answer is null.
	/// </summary>
	public static MissionInfo GetRandomMission()
	{
		MissionInfo[] allMissions = GetNotCompleted();
		if (allMissions.Length == 0)
			return null;
		int rndMission = Random.Range(0, allMissions.Length);
		return allMissions[rndMission];
	}

	public static MissionInfo GetById(int id)
	{
		for (int i = 0; i < list.Count; ++i)
			if (list[i].id == id)
				return list[i];
		return null;
	}

	/// <summary>
	/// A linear search that returns the first mission with an equal title, or null.
	/// </summary>
	public static MissionInfo GetByTitle(string title)
	{
		for (int i = 0; i < list.Count; ++i)
			if (list[i].title == title)
				return list[i];
		return null;
	}

	/// <summary>
	/// Returns false for an unknown title, or for a mission that is not current or is already
	/// completed, so repeated calls pay only once. A skipped mission is still marked completed and
	/// plays the sound, but gets no experience, coins or missionComplete message.
	/// </summary>
	public static bool SetCompleted(string title, bool isSkipped = false)
	{
		var target = GetByTitle(title);
			if (target != null && target.IsCurrent() && !target.IsCompleted())
			{
				target.SetCompleted();
				SoundManager.Play("missionComplete", false, true);
				if (!isSkipped)
				{
					PlayerInfo.Add(PlayerInfo.Param.Experience, Constants.EXPERIENCE_MISSION);
					PlayerInfo.Add(PlayerInfo.Param.Coins, Constants.MONEY_MISSION);
					MessageBus.Send(MessageBus.Params.missionComplete, target.title);
				}
				return true;
			}
		return false;
	}
}
