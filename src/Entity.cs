/*
 * Base for game objects that keep string stats in the sibling EntityData component and read them
 * through typed helpers. Numeric reads and existence checks also include the values of attached
 * sub-entities. The entity registers with GameData on start and unregisters on destroy, takes
 * saved stats through Load, and tracks which Tile it is over from physics contacts. Range checks
 * add each entity's Size stat; hits play a sound and reach HandleHit only while the entity is
 * hittable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent (typeof (EntityData))]
public class Entity : ExtensibleBehaviour
{
	/// <summary>
	/// Fetched lazily by the stats property and by Load. CreateData uses it directly, so one of
	/// those must have run first.
	/// </summary>
	private EntityData data;
	/// <summary>
	/// Set only by Load. OnStart skips LoadStats when this is already true.
	/// </summary>
	private bool statsLoaded = false;

	/// <summary>
	/// Entities whose numeric stats are added into this one's; the list is created by the first
	/// AddSubEntity.
	/// </summary>
	private List<Entity> subEntities;

	public void Serialize()
	{
		GetComponent<EntityData>().Serialize ();
	}

	public void CreateData()
	{
		data.Create ();
	}
	
	public virtual void Interact(Entity actor, ActionType type)
	{
	}

	protected virtual bool canBeAttacked { get { return true; } }

	/// <summary>
	/// True only when the subclass allows attacks and SetHittable has not turned hits off.
	/// </summary>
	public bool targetable { get { return canBeAttacked && hittable; } }

	public virtual string GetCustomStat(string stat)
	{
		return null;
	}
	
	/// <summary>
	/// Matches any key of the form stat-…; for example "Armor" matches "Armor-Head". Sub-entities
	/// are searched only when this entity has its own stats.
	/// </summary>
	public bool HasStatGroup(string stat)
	{
		if(stats == null)
		{
			return false;
		}
		
		foreach(string key in stats.Keys)
		{
			if(key.StartsWith (stat+"-"))
			{
				return true;
			}
		}

		if(subEntities != null)
		{
			foreach(Entity e in subEntities)
			{
				if(e.HasStatGroup (stat))
				{
					return true;
				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Sub-entities are checked first, so a stat held only by a sub-entity counts even when this
	/// entity has no stats.
	/// </summary>
	public bool HasStat(string stat)
	{
		if(subEntities != null)
		{
			foreach(Entity e in subEntities)
			{
				if(e != null && e.HasStat (stat))
				{
					return true;
				}
			}
		}

		if(stats == null)
		{
			return false;
		}
		
		return stats.ContainsKey (stat);
	}
	
	/// <summary>
	/// Reads only this entity's own stats. Logs an error and returns null when the key is missing.
	/// </summary>
	public string GetStat(string stat)
	{
		if(!stats.ContainsKey(stat))
		{
			Debug.LogError (name + " is missing stat " + stat);
			return null;
		}

		return stats[stat];
	}
	
	/// <summary>
	/// Returns null without logging when there are no stats or the key is missing.
	/// </summary>
	public string GetStat_Safe(string stat)
	{
		if(stats != null && stats.ContainsKey (stat))
		{
			return GetStat (stat);
		}
		return null;
	}
	
	/// <summary>
	/// Does nothing when there are no stats. Otherwise the indexer adds the key or overwrites its
	/// value.
	/// </summary>
	public void SetStat(string stat, string value)
	{
		if(stats != null)
		{
			stats[stat] = value;	
		}
	}
	
	public void RemoveStat(string stat)
	{
		if(stats != null && stats.ContainsKey (stat))
		{
			stats.Remove (stat);	
		}
	}

	/// <summary>
	/// Squares the summed value; a stat of 3 gives 9.
	/// </summary>
	public int GetStatAsSqrInt(string stat)
	{
		int ret = GetStatAsInt (stat);
		return ret * ret;
	}
	
	public float GetStatAsSqrFloat(string stat)
	{
		float ret = GetStatAsFloat (stat);
		return ret * ret;
	}
	
	/// <summary>
	/// Adds this entity's parsed value to each sub-entity's total, recursively: an own "2" plus
	/// sub-entities with 3 and 1 gives 6. A missing or empty own value counts as 0, and non-integer
	/// text makes int.Parse throw.
	/// </summary>
	public virtual int GetStatAsInt(string stat)
	{
		int ret = 0;
		if(stats.ContainsKey (stat) && !string.IsNullOrEmpty (GetStat (stat)))
		{
			ret = int.Parse (GetStat (stat));
		}

		if(subEntities != null)
		{
			foreach(Entity e in subEntities)
			{
				if(e.HasStat (stat))
				{
					ret += e.GetStatAsInt (stat);
				}
			}
		}

		return ret;
	}

	public int AddIntStat(string stat, int amount)
	{
		// A missing stat starts from 0, so adding 5 stores "5". Only the own value is raised;
		// sub-entity values are added when it is read.
		int val = stats.ContainsKey (stat) && !string.IsNullOrEmpty (GetStat (stat)) ? int.Parse (GetStat (stat)) : 0;
		int newVal = val + amount;
		SetStat (stat, newVal.ToString ());
		return newVal;
	}
	
	/// <summary>
	/// HasStat includes sub-entities, so the default is used only when neither this entity nor any
	/// sub-entity has the stat.
	/// </summary>
	public int GetStatAsInt(string stat, int defaultValue)
	{
		if(HasStat (stat))
		{
			return GetStatAsInt (stat);
		}
		return defaultValue;
	}
	
	public float GetStatAsFloat(string stat, float defaultValue)
	{
		if(!HasStat (stat))
		{
			return defaultValue;
		}
		return GetStatAsFloat (stat);
	}
	
	/// <summary>
	/// Same summing as GetStatAsInt but with float.Parse. There is no empty-string check, so an
	/// empty own value makes the parse throw.
	/// </summary>
	public virtual float GetStatAsFloat(string stat)
	{
		float ret = 0;
		if(stats.ContainsKey (stat))
		{
			ret = float.Parse (GetStat (stat));
		}
		
		if(subEntities != null)
		{
			foreach(Entity e in subEntities)
			{
				if(e.HasStat (stat))
				{
					ret += e.GetStatAsFloat (stat);
				}
			}
		}
		return ret;
	}

	/// <summary>
	/// Broadcasts OnStatsLoaded to the components on this GameObject. DontRequireReceiver stops an
	/// error when none handles it.
	/// </summary>
	protected virtual void LoadStats()
	{
		SendMessage ("OnStatsLoaded", SendMessageOptions.DontRequireReceiver);
	}
	
	protected virtual void SaveStats()
	{
	}
	
	/// <summary>
	/// Entities that received data through Load have already run LoadStats, so it is not run again
	/// here.
	/// </summary>
	protected override void OnStart()
	{
		GameData.instance.RegisterEntity (this);
		if(!statsLoaded)
		{
			LoadStats();
		}
	}

	public virtual string ResourceFolder
	{
		get { return string.Empty; }
	}
	
	protected override void OnAwake()
	{
		myTransform = transform;
		mainCamera = Camera.main;
	}
	
	protected Transform myTransform;

	private float _size = 0;
	protected bool sizeCached = false;
	/// <summary>
	/// Read from the Size stat (default 0) on first access, then cached. CacheStatValues rewrites
	/// _size but leaves sizeCached as it is.
	/// </summary>
	public float size
	{
		get { 
			if(!sizeCached)
			{
				_size = GetStatAsFloat ("Size", 0);
				sizeCached = true;
			}
			return _size;
		}
	}

	public bool wasLoaded { get { return statsLoaded; } }
	
	/// <summary>
	/// Self-hits are ignored. Otherwise the hit sound plays and HandleHit runs, but only when the
	/// entity is both hittable and attackable.
	/// </summary>
	public void Hit(Entity attacker)
	{
		if(attacker == this)
		{
			return;
		}
		if(hittable && canBeAttacked)
		{
			SoundManager.PlaySound (gameObject, hitSound, false, 0);
			HandleHit(attacker);
		}
	}
	
	protected virtual void HandleHit(Entity attacker)
	{
	}
	
	/// <summary>
	/// Replaces the stats wholesale. Once awake in play mode, the EntityData setter also sends
	/// LoadStats, so LoadStats then runs twice.
	/// </summary>
	public void Load(SerializableDictionary<string, string> loadData)
	{
		if(data == null)
		{
			data = GetComponent<EntityData>();
		}
		data.stats = loadData;
		statsLoaded = true;
		LoadStats ();
	}
	
	/// <summary>
	/// Stores ResourceFolder under "folder" and lets subclasses write their state. It then returns
	/// the live dictionary held by EntityData.
	/// </summary>
	public SerializableDictionary<string, string> GetSaveData()
	{
		SetStat ("folder", ResourceFolder);
		SaveStats ();
		return stats;
	}

	/// <summary>
	/// Duplicates are ignored, so a sub-entity's values are summed only once.
	/// </summary>
	public void AddSubEntity(Entity sub)
	{
		if(subEntities == null)
		{
			subEntities = new List<Entity>();
		}
		if(!subEntities.Contains (sub))
		{
			subEntities.Add (sub);
		}
	}

	/// <summary>
	/// Throws when AddSubEntity has never been called, because only AddSubEntity creates the list.
	/// </summary>
	public void RemoveSubEntity(Entity sub)
	{
		subEntities.Remove (sub);
	}
	
	
	protected Camera mainCamera;
	
	/// <summary>
	/// Returns zero until OnAwake has cached the transform.
	/// </summary>
	public Vector3 cachedPosition {
		get {
			if(myTransform == null)
			{
				return Vector3.zero;
			}
			return myTransform.position;
		}
	}
	
	/// <summary>
	/// Both sizes widen the range, then squared distances are compared to avoid a square root.
	/// Range 2 with sizes 0.5 and 1 becomes 3.5, and the check is true when the squared distance is
	/// under 12.25.
	/// </summary>
	public bool IsWithinRange(Entity entity, float range)
	{
		range += size + entity.size;
		if (GetSqrDistanceTo (entity.cachedPosition) < range*range) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// With altered set, the measurement starts from a point size units behind this entity along
	/// its facing direction.
	/// </summary>
	public Vector3 GetDifferenceTo(Vector3 position, bool altered = false)
	{
		if (altered) { //more accurate for some things, but will mess up other methods currently relying on GetDiff...
			Vector3 alteredPosition = cachedPosition + myTransform.forward * -size;
			return position - alteredPosition;
		}
		return position - cachedPosition;
	}

	public float GetSqrDistanceTo(Vector3 position)
	{
		return GetDifferenceTo(position).sqrMagnitude;
	}
	
	public Vector2 screenPosition
	{
		get {
			Vector2 pos = mainCamera.WorldToScreenPoint(myTransform.position);
			// WorldToScreenPoint counts y from the bottom of the screen; flipping it measures y
			// from the top.
			pos.y = Screen.height - pos.y;
			return pos;
		}
	}
	
	/// <summary>
	/// Both accessors go through EntityData, fetching the component on first use. The setter also
	/// rewrites EntityData's serialized list.
	/// </summary>
	public SerializableDictionary<string, string> stats
	{
		get {
			if(data == null)
			{
				data = GetComponent<EntityData>();
			}
			return data.stats;
		}
		set {
			if(data == null)
			{
				data = GetComponent<EntityData>();
			}
			data.stats = value;
		}
	}

	private bool hittable = true;

	public string hitSound = "hit-barrel";

	/// <summary>
	/// Recomputes the cached size and broadcasts OnCacheStatValues to the other components.
	/// </summary>
	protected virtual void CacheStatValues()
	{
		_size = GetStatAsFloat ("Size", 0);
		
		SendMessage ("OnCacheStatValues", SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnOnDestroy () { }
	
	private void OnDisable()
	{
	}

	public virtual void SetHittable(bool b)
	{
		hittable = b;
	}

	Tile lastTile;
	private void OnDestroy()
	{
		// On destroy, the last tile is told with true; a normal tile change in OnCollision passes
		// false.
		GameData.instance.UnregisterEntity(this);
		if(lastTile != null)
		{
			lastTile.EntityExitedTile (this, true);
		}

		OnOnDestroy ();
	}

	protected void PlayAnimationIn(Animation anim, string animationName, string[] randomEndings=null)
	{
	}

	/// <summary>
	/// Plays the clip on each Animation returned by FindComponents, naming it after that
	/// Animation's object. An Animation on "Legs" with "walk" and ending "_b" plays "Legs_walk_b".
	/// One random ending is picked and used for all of them.
	/// </summary>
	protected void PlayAnimationInChildren(string animationName, string[] randomEndings=null)
	{
		string endingAnimation = string.Empty;
		if(randomEndings != null)
		{
			endingAnimation = randomEndings[UnityEngine.Random.Range (0, randomEndings.Length)];
		}
		
		Animation[] anims = transform.FindComponents<Animation>();
		foreach(Animation anim in anims)
		{
			if(anim != null)
			{
				string fullAnimation = anim.name + "_" + animationName + endingAnimation;
				if(anim.isPlaying)
				{
					anim.Rewind ();
				}
				anim.Play (fullAnimation);
			}
		}
	}

	protected virtual void OnHitEntity(Entity entity) {}
	
	/// <summary>
	/// collideOnEnter decides which callback handles contacts: only the first contact, or every
	/// physics step while touching.
	/// </summary>
	void OnCollisionStay(Collision hit)
	{
		if(!collideOnEnter)
		OnCollision (hit);
	}
	
	public bool collideOnEnter = false;
	void OnCollisionEnter(Collision hit)
	{
		if(collideOnEnter)
		OnCollision (hit);
	}
	
	public bool tileCollisionsWithPhysics = true;
	/// <summary>
	/// A tile counts only when this entity's x and z both lie within 0.4 of the collider's
	/// position. Entering a new tile notifies that tile first, then the previous tile, and then
	/// remembers the new one.
	/// </summary>
	private void OnCollision(Collision hit)
	{
		Entity entity = hit.collider.GetComponent<Entity>();
		if(entity != null)
		{
			OnHitEntity (entity);
		}
		
		if(tileCollisionsWithPhysics)
		{
			// For example, x values of 3.3 and 3.0 differ by 0.3 and pass.
			if(Mathf.Abs(cachedPosition.x-hit.collider.transform.position.x) < 0.4f)
			{
				if(Mathf.Abs(cachedPosition.z-hit.collider.transform.position.z) < 0.4f)
				{
					Tile tile = hit.collider.GetComponent<Tile>();
					if(tile != null)
					{
						if(lastTile != tile)
						{
							tile.EntityEnteredTile(this);
							if(lastTile != null)
							{
								lastTile.EntityExitedTile(this, false);
							}
							lastTile = tile;
						}
					}
				}
			}
		}
	}
}
