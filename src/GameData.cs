/*
 * Game-wide state held in one ScriptableObject and reached through the lazily created static
 * instance. It tracks registered entities and a fixed-size enemy slot array for spatial queries,
 * and it keeps string session values for the run. It persists three kinds of data: the player's
 * stats, per-scene object stats gathered from Persistent components, and a snapshot of every
 * entity in a save slot. Level changes go through the "Loader" scene: LoadLevel or LoadSavedLevel
 * record what to do in static fields, and LoadNextLevel then starts the async load of the stored
 * name. StartGame resets the entity list and, when loadGame is set, rebuilds entities from the
 * slot file.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameData : ScriptableObject
{
	private string levelSaveFile = "levels.save";
	private string playerSaveFile = "player.save";
	private string slotSaveFile = "slot.save";

	protected int monsterCap = 100;
	/// <summary>
	/// Static, so the per-scene table survives scene loads and instance resets. It is keyed by
	/// scene name, then by object name.
	/// </summary>
	private static SerializableDictionary<string, LevelData> levelDatas;

	/// <summary>
	/// Persistent, Item and Inventory read this flag. When it is true, entities come from the slot
	/// snapshot, so per-scene restores and starting gear are skipped.
	/// </summary>
	public static bool loadGame;

    /// <summary>
    /// Session values live only in memory and are recreated empty on each OnEnable.
    /// </summary>
    private Dictionary<string, string> sessionData;

    [System.NonSerialized]
    public bool gameRunning;
    private static string nextLevel;

    public float groundHeight = 0.33f;
    public string itemsFolder = "Prefabs/Gear/";
    
    public AudioClip[] soundFiles;
    protected int monsterCount = 0;
	/// <summary>
	/// Live enemy count, raised by AddEnemy and lowered by RemoveEnemy.
	/// </summary>
	public int monsters
	{ get { return monsterCount; }
	}

	public void LevelStarted()
	{
        SoundManager.LoadSounds(soundFiles);
	}

    public virtual void OnAuthenticateSocialPlatform() { }

	public static GameData instance
	{
		get
		{
			
			
			// The "GameData" asset in Resources is used if it exists; only when it is missing is a
			// fresh instance with default field values created.
			if (_instance == null)
			{
                _instance = LoadInstance();
                if (_instance == null)
                {
                    _instance = CreateInstance<GameData>();
                }				
			}
			
			return _instance;
			
		}
	}

    public static GameData LoadInstance()
    {
        return (GameData)Resources.Load("GameData");
    }

	void OnEnable()
	{
		sessionData = new Dictionary<string, string>();
		OnEnabled();
	}

	protected virtual void OnEnabled() {}

	/// <summary>
	/// Adds or replaces, so setting an existing key overwrites its value.
	/// </summary>
	public void Set(string key, string value)
	{
		if (sessionData.ContainsKey(key)) {
			sessionData[key] = value;
			return;
		}
		sessionData.Add(key, value);
	}

	public string Get(string key)
	{
		// The dictionary indexer throws KeyNotFoundException for a key that was never set.
		return sessionData[key];
	}

	private void LoadLevelData()
	{
		// A missing file yields an empty table below, so callers can always index it.
		levelDatas = (SerializableDictionary<string, LevelData>)SaveGame.LoadFromFile(levelSaveFile);
		if (levelDatas == null) {
			levelDatas = new SerializableDictionary<string, LevelData>();
		}
	}

	public SerializableDictionary<string, string> GetLevelDataFor(string name)
	{
		if (levelDatas == null) {
			LoadLevelData();
		}
		// The table is chosen by the current scene, not by the argument; name only picks the
		// object within it. Null means the scene has nothing stored yet.
		if (!levelDatas.ContainsKey(Application.loadedLevelName)) {
			return null;
		}
		return levelDatas[Application.loadedLevelName].data[name];
	}

	public void LevelEnded()
	{
		// Each persistent object is stored under its GameObject name, so if two objects in one
		// scene share a name, only the last one's data is kept.
		if (entities != null)
		{
			foreach (Entity e in entities)
			{
				Persistent p = e.GetComponent<Persistent>();
				if (p != null)
				{
					SaveLevelData(p.name, p.GetSaveData());
				}
			}
		}
	}

	public void SaveLevelData(string name, SerializableDictionary<string, string> data)
	{
		if (levelDatas == null) {
			LoadLevelData();
		}
		// The first save in a scene creates its LevelData with an empty inner table.
		if (!levelDatas.ContainsKey(Application.loadedLevelName)) {
			LevelData ld = new LevelData();
			ld.data = new SerializableDictionary<string, SerializableDictionary<string, string>>();
			levelDatas[Application.loadedLevelName] = ld;
		}
		levelDatas[Application.loadedLevelName].data[name] = data;
	}
	
    private List<Entity> entities;
    private int enemyCount = 0;
    protected GameCharacter[] enemies;

   
    public delegate void EnemyArrayChanged();

    public GameCharacter[] GetEnemies()
    {
        return enemies;
    }

    public GameCharacter GetRandomEnemy(GameCharacter exclude = null)
    {
        if (GetEnemies() == null)
            return null;

        List<GameCharacter> allEnemies = new List<GameCharacter>();
        foreach (GameCharacter enemy in GetEnemies())
        {
            if (enemy != null && enemy != exclude)
            {
                allEnemies.Add(enemy);   
            }
        }

        if (allEnemies.Count == 0)
            return null;

        return allEnemies.GetRandomElement();
    }

    public GameObject[] GetEnemiesAsGameObjects()
    {
        List<GameObject> rslt = new List<GameObject>();
        if (enemies != null)
        {
            foreach (GameCharacter c in enemies)
            {
                if (c != null)
                {
                    rslt.Add(c.gameObject);
                }
            }
        }
        return rslt.ToArray();
    }

    public int AddEnemy(GameCharacter enemy)
    {
        if (enemies == null || enemies.Length == 0)
        {
            // The array is allocated on first use with monsterCap slots, so a subclass can change
            // monsterCap before that.
            enemies = new GameCharacter[monsterCap];
        }
        // Takes the first empty slot, reusing slots freed by RemoveEnemy. The returned index is
        // what RemoveEnemy needs later, and -1 means every slot is full.
        for (int i=0; i<monsterCap; i++)
        {
            if (enemies[i] == null)
            {               
                // enemyCount is a high-water mark, one past the highest slot ever used. For
                // example, filling slots 0 and 1, freeing 0 and then adding again reuses slot 0
                // and leaves enemyCount at 2.
                if (enemyCount < i + 1) {
                    enemyCount = i + 1;
                }
                enemies[i] = enemy;
                monsterCount++;
                DebugView.Set("Enemies", monsterCount.ToString());
                return i;
            }
        }
        return -1;
    }

    public void UnregisterEntity(Entity entity)
    {
        entities.Remove(entity);
    }

	public void RemoveEnemy(int index)
	{
        // The hook runs before the slot is cleared, so an override can still read enemies[index].
        OnEnemyRemoved(index);
		enemies[index] = null;
        // Checked before the decrement, so the all-killed hook fires as the last counted enemy is
        // removed.
        if (monsterCount == 1) {
            OnAllEnemiesKilled();
        }
		monsterCount--;
        DebugView.Set("Enemies", monsterCount.ToString());
	}

    protected virtual void OnEnemyRemoved(int index) {}

    protected virtual void OnAllEnemiesKilled() {}

	public Entity[] FindEntitiesWithinOf(Entity targetEntity, float range)
	{
		
		if (entities == null) {
			return null;
		}
		List<Entity> rslt = new List<Entity>();
		foreach (Entity entity in entities)
		{
			if (entity == null || entity == targetEntity || !entity.targetable) {
				continue;
			}
			// Range is measured between edges: both sizes are added, then the sum is squared to
			// compare with the squared distance. For example, range 2 with sizes 0.5 and 1 gives
			// 3.5, which is compared against 12.25.
			float dist = range + entity.size + targetEntity.size;
			dist *= dist;
			if (entity.GetSqrDistanceTo(targetEntity.cachedPosition) < dist) {
				rslt.Add(entity);
			}
		}
		return rslt.ToArray();
	}

    public Entity[] FindEntitiesWithinOfSqr(Entity targetEntity, float sqrRange)
    {
        if (entities == null)
        {
            return null;
        }
        List<Entity> rslt = new List<Entity>();
        foreach (Entity entity in entities)
        {
            if (entity == null)
            {
                continue;
            }
            // sqrRange is already squared and gets no size padding. Unlike FindEntitiesWithinOf,
            // this method keeps the target itself and untargetable entities.
            if (entity.GetSqrDistanceTo(targetEntity.cachedPosition) < sqrRange)
            {
                rslt.Add(entity);
            }
        }
        return rslt.ToArray();
    }

    public GameCharacter FindNearestEnemyTo(Entity targetEntity)
    {
        float distRslt = float.PositiveInfinity;
        GameCharacter rslt = null;
        // Scans only up to the high-water mark and skips freed slots; the result is null when no
        // enemy is found.
        for (int i = 0; i < enemyCount; i++)
        {
            if (enemies[i] == null)
                continue;

            float sqrDist = enemies[i].GetSqrDistanceTo(targetEntity.cachedPosition);
            if (sqrDist < distRslt)
            {
                distRslt = sqrDist;
                rslt = enemies[i];
            }
        }
        return rslt;
    }

    public void RegisterEntity(Entity entity)
    {
		if (entities == null) {
			entities = new List<Entity>();
		}
        entities.Add(entity);
    }

    private SerializableDictionary<string, SerializableDictionary<string, string>> savedData;

    public virtual void Save()
    {
        savedData = new SerializableDictionary<string, SerializableDictionary<string, string>>();
		// Counts only saved entities, so "name #index" keys stay unique even when names repeat,
		// for example "Goblin #0" and "Goblin #1".
		int eIndex = 0;
		if (entities != null)
		{
        foreach (Entity entity in entities)
        {
            if (entity != null)
            {
                savedData.Add(entity.name + " #" + eIndex, entity.GetSaveData());
                eIndex++;
            }
        }
		}
        SaveGame.SaveToFile(savedData, slotSaveFile);
        Achievements.Save();
    }

    public virtual void Reset()
    {
        // The next access to instance loads or creates a new one.
        _instance = null;        
    }

    public void StartGame()
    {
        // Drops entities registered in an earlier scene before this scene's entities register.
        entities = null;
        LevelStarted();
        Load();
        Set("Current Level", "1");
        gameRunning = true;
    }

    public static bool IsPreviousLevel()
    {
        // True once LoadLevel has stored a non-empty level name.
        return !string.IsNullOrEmpty(nextLevel);
    }

    public static bool LoadCharacterData()
    {
        return loadCharacter;
    }

    private GameCharacter player;
    private static bool loadCharacter;

    public GameCharacter GetPlayer()
    {
        return player;
    }

    public GameCharacter CreatePlayer(Transform transform)
    {
		// A "Player" object already in the scene is reused and moved; otherwise the prefab is
		// instantiated at the given transform.
		GameObject p = GameObject.Find("Player");
		bool createPlayer = false;
		if (p == null)
		{
			p = LoadPlayer();
			createPlayer = true;
		}
		Vector3 offset = new Vector3(0f, 0f, 0f);
        
		if (createPlayer)
        {
			player = ((GameObject)GameObject.Instantiate(p, transform.position + offset, transform.rotation)).GetComponent<GameCharacter>();
			// Restores the prefab name, since Instantiate appends "(Clone)".
			player.name = p.name;
		}
        else
		{
			player = p.GetComponent<GameCharacter>();
			player.transform.position = transform.position + offset;
		}

        return player;
    }

	private GameObject LoadPlayer()
	{
		
		return (GameObject)Resources.Load("Prefabs/Characters/" + "Player");
	}

    public SerializableDictionary<string, string> GetPlayerData()
    {
        return (SerializableDictionary<string, string>)SaveGame.LoadFromFile(playerSaveFile);
    }

    public void Load()
    {
        if (loadGame)
        {
            savedData = (SerializableDictionary<string, SerializableDictionary<string, string>>)SaveGame.LoadFromFile(slotSaveFile);
            // A missing or unreadable slot restores nothing.
            if (savedData == null)
            {
                return;
            }
            foreach (string key in savedData.Keys)
            {
                // Entries without a position are not rebuilt. Item removes its position stat when
                // it is picked up, so carried items are skipped here.
                if (savedData[key].ContainsKey("position"))
                {
                    Vector3 pos = StringTools.ParseVector3(savedData[key]["position"]);

                    // Strips the "#index" suffix, so "Goblin #3" becomes "Goblin". Each rebuilt
                    // entry also needs a "folder" value, which is the prefab path under
                    // "Prefabs/".
                    string objectName = key.Substring(0, key.IndexOf("#")).Trim();
                    string folder = savedData[key]["folder"];

                    GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/" + folder + objectName), pos, Quaternion.identity);
                    Entity e = o.GetComponent<Entity>();
                    o.name = objectName;
                    
                    if (e is GameCharacter)
                    {
                        // The player reference is taken from the restored entity that is flagged
                        // as the player character.
                        if (((GameCharacter)e).isPlayerCharacter)
                        {
                            player = (GameCharacter) e;
                        }
                    }

                    e.Load(savedData[key]);
                }
            }
        }
    }

    public void LoadLevel(string level, bool savePlayer = true)
    {
        // A normal level change starts fresh rather than from the slot snapshot.
        loadGame = false;
        nextLevel = level;
        loadCharacter = savePlayer;

        // save here
        if (savePlayer)
        {
            // player must already be set, by CreatePlayer or Load, when savePlayer is true.
            SaveGame.SaveToFile(player.GetSaveData(), playerSaveFile);
            if (levelDatas != null) {
                SaveGame.SaveToFile(levelDatas, levelSaveFile);
            }
        }

        // Persistent data is gathered into the static per-scene table before the scene is left.
        LevelEnded();
        Application.LoadLevel("Loader");
    }

    public void LoadSavedLevel()
    {
        // Makes the next StartGame rebuild entities from the slot file.
        loadGame = true;
        LevelEnded();
        Application.LoadLevel("Loader");
    }

    public static AsyncOperation LoadNextLevel()
    {        
        // nextLevel is the name stored by LoadLevel; LoadSavedLevel leaves it unchanged.
        return Application.LoadLevelAsync(nextLevel);
    }

    protected virtual void Destroyed() { }

    public void OnApplicationQuit()
    {
        Save();
        Destroyed();
        _instance = null;
    }

    private static GameData _instance;
}
