/*
 * Holds achievement definitions in a ScriptableObject asset loaded from Resources, and tracks
 * player progress in two dictionaries saved through SaveGame. Static methods reach a single lazily
 * created instance: the first access loads the "Achievements" asset and calls Load, which reads
 * both save files or starts empty dictionaries. Counter progress goes through
 * IncreaseAchievementCount, which returns a fraction of the target capped at 1.
 * RecordAchievementProgress keeps a list of distinct items for each achievement. Nothing is
 * written to disk until Save runs, which writes both dictionaries back.
 */
using UnityEngine;

public class Achievements : ScriptableObject
{
	/// <summary>
	/// Counter value for each achievement id; ids missing here read as zero in GetProgress.
	/// </summary>
	private SerializableDictionary<string, int> achievementProgress;
	/// <summary>
	/// Distinct item strings recorded for each achievement id, stored as arrays that grow one slot
	/// per new item.
	/// </summary>
	private SerializableDictionary<string, string[]> achievementRecords;
	
	[System.Serializable]
	public class AchievementData
	{
		public string id;
		public string androidId;
		public string icon;
		public int points;
		public string name;
		public string preDescription;
		public string postDescription;
		public int target;
		public int level;
		public bool hidden;
	};
	
	private const string achievementsFile = "achievements.sav";
	private const string achievementRecordsFile = "achievement_records.sav";
	public System.Collections.Generic.List<AchievementData> achievements;
	
	/// <summary>
	/// Goes through the lazy instance property, so calling it before anything else loads the asset
	/// and its save files first.
	/// </summary>
	public static void Save()
	{
		SaveGame.SaveToFile(instance.achievementProgress, achievementsFile);
		SaveGame.SaveToFile(instance.achievementRecords, achievementRecordsFile);
	}

    /// <summary>
    /// Runs right after the asset is loaded, from Preload or the instance getter. A missing file
    /// gives an empty dictionary rather than null, so later lookups of progress need no null check.
    /// </summary>
    public void Load()
	{
		if (SaveGame.Exists(achievementsFile))
		{
			achievementProgress = (SerializableDictionary<string, int>)SaveGame.LoadFromFile(achievementsFile);
		}
		else
		{
			achievementProgress = new SerializableDictionary<string, int>();
		}
		
		if (SaveGame.Exists(achievementRecordsFile))
		{
			achievementRecords = (SerializableDictionary<string, string[]>)SaveGame.LoadFromFile(achievementRecordsFile);
		}
		else
		{
			achievementRecords = new SerializableDictionary<string, string[]>();
		}	
	}
	
	/// <summary>
	/// Linear search that returns the id of the first definition whose Android id matches, or null
	/// when none does.
	/// </summary>
	public static string GetAchievementByAndroidId(string androidId)
	{
		foreach (var achievement in instance.achievements)
		{
            if (achievement.androidId == androidId)
            {
                return achievement.id;
            }
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns true when item was already recorded for id, leaving the records unchanged, and false
	/// when it was added. Example: records ["a"] plus "b" become ["a","b"] and return false; adding
	/// "a" again returns true.
	/// </summary>
	public static bool RecordAchievementProgress(string id, string item)
	{
		string[] progress = null;
        // Guards against a null dictionary on an instance whose Load has not run.
        if (instance.achievementRecords == null) {
            instance.achievementRecords = new SerializableDictionary<string, string[]>();
        }
		if (instance.achievementRecords.ContainsKey(id))
		{
			progress = instance.achievementRecords[id];
		}
		else
		{
			// A new id first gets an empty array; progress stays null, so the else branch below
			// builds the one-element array that replaces it.
			instance.achievementRecords.Add(id, new string[0]);
		}
		
		if (progress != null)
		{
			// Copies the old items into an array one slot longer, checking each against item, and
			// puts the new item in the last slot.
			var newRecord = new string[progress.Length + 1];
			for (var i = 0; i < newRecord.Length; i++)
			{
				// Add existing records first
				if (i < progress.Length)
				{
					// Check if this is new or not
					if (progress[i] == item)
					{
						// This is a duplicate entry, don't save it
						return true;
					}
					newRecord[i] = progress[i];
				}
				else
				{
					// Add new item to the progress
					newRecord[i] = item;
				}
			}
			progress = newRecord;
		}
		else
		{
			progress = new string[1];
			progress[0] = item;
		}

		instance.achievementRecords[id] = progress;
		
		return false;
	}
	
	/// <summary>
	/// Adds amount to the stored counter and returns progress divided by target. Example: target
	/// 10, stored 7, amount 5 stores 12 and returns 1. An id with no definition leaves
	/// achievementData null, so reading its target throws.
	/// </summary>
	public static double IncreaseAchievementCount(string achievement, int amount)
	{
		var achievementData = instance.GetAchievement(achievement);
		var progress = 0;
		double percent;
		var target = achievementData.target;
		
		if (instance.achievementProgress.ContainsKey(achievement))
		{
			progress = instance.achievementProgress[achievement];
			progress += amount;
			instance.achievementProgress[achievement] = progress;
			percent = (double)progress / (double)target;
		}
		else
		{
			instance.achievementProgress.Add(achievement, amount);
			percent = (double)amount / (double)target;
		}
		
		// Only the returned fraction is capped; the stored counter keeps growing past the target.
		if (percent > 1)
		{
			percent = 1;
		}
		return percent;
	}
	
	/// <summary>
	/// Loads the asset and its save data eagerly. Calling it again replaces the instance and
	/// reloads from disk, so progress not yet saved is dropped.
	/// </summary>
	public static void Preload()
	{
		_instance = (Achievements)Resources.Load("Achievements", typeof(Achievements));
		_instance.Load();
	}
	
	/// <summary>
	/// Reads _instance directly rather than through the lazy property, so Preload or another static
	/// call must have run first.
	/// </summary>
	public static System.Collections.Generic.List<string> GetAchievementIDs()
	{
		var ids = new System.Collections.Generic.List<string>();
		foreach (var data in _instance.achievements)
		{
			ids.Add(data.id);
		}
		return ids;
	}
	
	/// <summary>
	/// On first use, loads the asset from Resources and then its save data. Every static member
	/// except GetAchievementIDs goes through here.
	/// </summary>
	private static Achievements instance
	{
        get
        {
            if (_instance == null)
            {
                _instance = (Achievements)Resources.Load("Achievements", typeof(Achievements));
                _instance.Load();
            }
            return _instance;
        }
	}
	
	private static Achievements _instance;
	
	/// <summary>
	/// Returns null for an unknown id, so each Get accessor below throws a NullReferenceException
	/// for such an id.
	/// </summary>
	private AchievementData GetAchievement(string id)
	{
		foreach (var achievement in achievements) 
		{
			if (achievement.id == id)
			{
				return achievement;
			}
		}

		return null;
	}
	
	/// <summary>
	/// Returns the points as text via ToString.
	/// </summary>
	public static string GetPoints(string id)
	{
		return instance.GetAchievement(id).points.ToString();
	}
	
	public static string GetName(string id)
	{
		return instance.GetAchievement(id).name;
	}

	public static string GetAndroidId(string id)
	{
		return instance.GetAchievement(id).androidId;
	}
	
	public static string GetPreDescription(string id)
	{
		return instance.GetAchievement(id).preDescription;
	}

	public static string GetIcon(string id)
	{
		return instance.GetAchievement(id).icon;
	}

    public static int GetTarget(string id) {
        return instance.GetAchievement(id).target;
    }
	
	public static bool IsHidden(string id)
	{
		return instance.GetAchievement(id).hidden;
	}
	
	/// <summary>
	/// Returns zero both for ids never counted and for a stored zero.
	/// </summary>
	public static int GetProgress(string id)
	{
		if (instance.achievementProgress.ContainsKey(id))
		{
			return instance.achievementProgress[id];
		}
		
		return 0;
	}
}
