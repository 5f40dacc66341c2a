/*
 * Drives a character each frame: it reads movement from a BaseControls component, moves through a
 * RigidbodyController, cross-fades idle, run and hit animations, and applies pushes and stuns
 * through a CharacterStateManager. Speed, hitpoints, experience and level live as string stats in
 * the Entity base; CacheStatValues copies them into fields, and setters write back through
 * SetStat. OnAwake creates the state manager and finds the controller that Update relies on.
 * Damage flows Hit, then OnHit, then HitTaken, then Push and Stun, while ReduceHP calls Die once
 * hitpoints reach zero.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody))]
public class GameCharacter : Entity 
{
	public bool enemy = false;
	public bool cloned = false;
	public bool enableMoveAndAttack = false;
	public bool isPlayerCharacter = false;
	public bool scaleHitAnimationLength = false;
	public bool visibleWhenInactive = false;
	public bool enableTurningWhileAttacking = false;
	public string popupAnimationName;
	public bool pushAndStunImmune = false;
	public bool immobile = false;
	public bool invertAttackLookDirection = false;
	protected SkinnedMeshRenderer skinnedMeshRenderer = null;
	private bool hasMoved = false;
	
	public bool visible
	{
		get
		{
			if(skinnedMeshRenderer != null)
			{
				return skinnedMeshRenderer.enabled;
			}
			else
			{
				return base.renderer.enabled;
			}
		}
		set
		{
			SetVisible(value);
		}
	}
	
	public bool moving
	{
		get{return isMoving;}
	}

	public string[] disableMovementDuringTheseAnimations;
	
	/// <summary>
	/// Visibility changes only on a real transition and only when visibleWhenInactive is false, so
	/// setting the same value again leaves rendering alone.
	/// </summary>
	public bool isActive 
	{
		get
		{	
			return _active;
		}
		set
		{
			if(!visibleWhenInactive)
			{
				if(!_active && value)
				{
					// Onactivate
					SetVisible(true); 
				}
				if(_active && !value)
				{
					// OnDeactivate
					SetVisible(false);
				}
			}
			
			_active = value;
		}
	}
	
	public void SetTexture(Texture2D texture)
	{
		if(skinnedMeshRenderer != null)
		{
			skinnedMeshRenderer.material.mainTexture = texture;
		}
	}
	
	protected float GetPushTime()
	{
		return pushTime;
	}
	
	/// <summary>
	/// A subclass returning true makes Update swallow the first nonzero input: it calls Moved and
	/// moves with zero velocity that frame.
	/// </summary>
	protected virtual bool catchFirstMovement
	{
		get{return false;}
	}

	private String idleAnimationVariation;
	private String runAnimationVariation;
	
	/// <summary>
	/// Marks the cached name stale so the next idleAnimation read rebuilds it as base name plus
	/// variation.
	/// </summary>
	public void SetIdleAnimationVariation(String variation)
	{
		idleAnimationVariation = variation;
		updateIdle = true;
	}
	
	public void SetRunAnimationVariation(String variation)
	{
		runAnimationVariation = variation;
		updateRun = true;
	}
	
	/// <summary>
	/// The recursive form toggles every Renderer under the transform except particle renderers not
	/// named "flame"; otherwise only the skinned mesh renderer or the object's own renderer
	/// changes.
	/// </summary>
	public virtual void SetVisible(bool visible, bool recursive = false)
	{
		if(recursive)
		{
			var renderers = this.transform.FindComponents<Renderer>();
			foreach(var renderer in renderers)
			{
				// HACK!
				if(!(renderer is ParticleSystemRenderer) || renderer.name == "flame")
					renderer.enabled = visible;
			}
		}
		else if(skinnedMeshRenderer != null)
		{
			skinnedMeshRenderer.enabled = visible;
		}
		else
		{
			base.renderer.enabled = visible;
		}
	}
	
	public void SetMaterial(Material material)
	{
		if(skinnedMeshRenderer != null)
			skinnedMeshRenderer.sharedMaterial = material;
	}
	
	// Finishes idle delay by moving
	protected virtual void Moved()
	{		
	}

	protected virtual bool canLoseHP {get{return true;}}
	
	/// <summary>
	/// Additive "Movement Speed" modifiers sum onto baseSpeed, but a "Movement Speed Multiplier"
	/// overwrites the running sum with -baseSpeed*modifier, so order matters. Example: baseSpeed 4
	/// with multiplier 0.25 gives speedMod -1 and speed 3, discarding any additive modifier met
	/// before it.
	/// </summary>
	public float speed
	{
		get
		{
			float speedMod = 0;
			if(states != null && states.Has(BaseState.StateType.StatModifier))
			{
				var modifiers = states.GetStates<StatModifierState>();
				
				foreach(var modifier in modifiers)
				{
					if(modifier.stat == "Movement Speed")
						speedMod += modifier.modifier;
					if(modifier.stat == "Movement Speed Multiplier")
						speedMod = -baseSpeed*modifier.modifier;
				}
			}
			
			return baseSpeed + speedMod;
		}
		set
		{
			SetStat("Movement Speed", value.ToString());
			baseSpeed = value;
		}
	}
	
	public float velocityThreshold = 0.1f;

	protected virtual string hitAnimation
	{
		get{return hitAnimationName;}
	}
	
	public bool isDead
	{
		get{return dead;}
	}

	protected bool canMove = true;
	public string deathSoundName = "Death";

	protected bool isAttacking
	{
		get
		{
			if(baseAttack != null)
				return baseAttack.isAttacking;
			else
				return false;
		}
	}
	
	string _idleAnimation;
	/// <summary>
	/// The variation starts null, so the first read yields the plain base name; reading after death
	/// logs an error but still returns.
	/// </summary>
	public virtual string idleAnimation
	{
		get
		{
			if(dead)
				Debug.LogError("Trying to set idle animation while dead!");
			if(updateIdle)
			{
				_idleAnimation = idleAnimationName + idleAnimationVariation;
				updateIdle = false;
			}
			
			return _idleAnimation;
		}
	}	
	
	string _runAnimation;
	public virtual string runAnimation
	{
		get
		{
			if(updateRun)
			{
				_runAnimation = runAnimationName + runAnimationVariation;
				updateRun = false;
			}
			
			return _runAnimation;
		}
	}
	
	protected BaseAttack baseAttack = null;
	
	public string runAnimationName = "run";
	public string idleAnimationName = "idle";
	public string hitAnimationName = "hit";
	
	protected Quests myQuests;
	public Quests quests
	{
		get
		{
			if(myQuests == null)
				myQuests = GetComponent<Quests>();
			return myQuests;
		}
	}
	
	public bool removeAfterDeath = true;
	
	Vector3 autoVelocity;

	float pushTime;
	float pushSpeed;
	
	public Vector2 position;
	private float dropVelocity;
	
	public float backgroundCrossFadeLength = 0.02f;
	public float hitCrossFadeLength = 0.02f;
	
	CharacterStateManager states;
	public CharacterStateManager characterStates
	{
		get{return states;}
	}
	
	protected int _hitpoints;
	public int maxHitpoints {get{return _maxHitpoints;}}
	protected int _maxHitpoints;
	/// <summary>
	/// Each write is mirrored into the "Current Hitpoints" stat and, for the player, pushed to the
	/// UI; no clamping happens here.
	/// </summary>
	public int hitpoints
	{
		get
		{
			return _hitpoints;
		}
		set
		{
			_hitpoints = value;
			SetStat("Current Hitpoints", _hitpoints.ToString());
			if(isPlayerCharacter)
			{
				UIBase.instance.UpdatePlayerHitpoints();
			}
		}
	}
	
	public override string ResourceFolder {get{return "Characters/";}}
	
	public bool startAsActive = true;
	
	private bool _active = true;
	protected bool isMoving;
	
	public bool hasHitpoints = true;

	private float baseSpeed = 1;
	
	protected Inventory myInventory;
	
	public bool useHitAnimation = true;

	private bool updateIdle = true;
	private bool updateRun = true;

	/// <summary>
	/// Equipped items become sub-entities so their stats feed the character's, and the cache is
	/// refreshed at once; dead characters ignore new equipment, though unequipping still works.
	/// </summary>
	public virtual void ItemEquipped(Item item)
	{
		if(!dead)
		{
			AddSubEntity(item);
			CacheStatValues();
		}
	}
	public virtual void ItemUnequipped(Item item)
	{
		RemoveSubEntity(item);
		CacheStatValues();
	}
	public virtual void Reclaim(Item item)
	{
	}
	
	private void Reset()
	{
	}
	
	// If the model can be changed on runtime, the collider must follow
	public void RecalculateCollider()
	{
		var cc = GetComponent<CharacterController>();
		var r = GetComponentInChildren<Renderer>();
		
		if(r!=null)
		{
			cc.height = r.bounds.size.y;
			cc.radius = r.bounds.size.x/2;
			cc.center = transform.InverseTransformPoint(r.bounds.center);	
		}
	}
	
	/// <summary>
	/// Speed is parsed first, then max hitpoints, and current hitpoints fall back to the max when
	/// no saved value exists. float.Parse and int.Parse throw on malformed text, and assigning
	/// speed writes it back into the stats.
	/// </summary>
	protected override void CacheStatValues()
	{
		if(stats != null)
		{
			if(stats.ContainsKey("Movement Speed"))
				speed = float.Parse(stats["Movement Speed"]);
			UpdateMaxHitpoints();
			if(stats.ContainsKey("Current Hitpoints"))
			{
				_hitpoints = int.Parse(GetStat("Current Hitpoints"));
			}
			else
			{
				_hitpoints = _maxHitpoints;
			}
		}
		
		base.CacheStatValues();
	}

	protected override void LoadStats()
	{
		base.LoadStats();
		CacheStatValues();

		if(myInventory != null)
			myInventory.LoadData();
	}
	
	public virtual void UpdateMaxHitpoints()
	{
		if(stats.ContainsKey("Hitpoints"))
			_maxHitpoints = GetStatAsInt("Hitpoints");
	}
	
	public virtual Item GetWeapon()
	{
		if(myInventory == null)
			return null;
		
		return myInventory.GetEquippedWeapon();
	}
	
	public bool isGrounded
	{
		get{return controller.isGrounded;}
	}
	
	protected RigidbodyController controller;

	private bool stopped = false;
	
	/// <summary>
	/// A RigidbodyController is added when missing, so controller is never null afterwards;
	/// controls and inventory may stay null. Enemies register with GameData and keep the index that
	/// Die uses to unregister.
	/// </summary>
	protected override void OnAwake ()
	{
		base.OnAwake ();
		controller = GetComponent<RigidbodyController>();
		if(controller == null)
			controller = gameObject.AddComponent<RigidbodyController>();
		
		controls = GetComponent<BaseControls>();
		myInventory = GetComponent<Inventory>();
		states = new CharacterStateManager();
		
		baseAttack = GetComponent<BaseAttack>();
		
		AnimationLayers.SetLayers(animation);
		
		skinnedMeshRenderer = transform.GetComponentInChildren<SkinnedMeshRenderer>();

		if(enemy)
		{
			enemyIndex = GameData.instance.AddEnemy(this);
		}
	}
	
	private int enemyIndex;
	
	protected override void OnStart()
	{
		base.OnStart();
		isActive = startAsActive;
	}
	
	/// <summary>
	/// A heal floater shows only for a positive amount while below max, then the total is clamped:
	/// 8 of 10 plus 5 shows "+5" and sets 10. OnChangedHP gets the requested amount, not the amount
	/// restored.
	/// </summary>
	public void RecoverHP(int amount)
	{
		if(amount > 0 && hitpoints < maxHitpoints)
		{
			UIBase.instance.ShowFloater("+" + amount.ToString(), this, "heal");
		}
		hitpoints = Mathf.Min(hitpoints + amount, maxHitpoints);
		OnChangedHP(amount);
	}
	
	protected virtual void OnChangedHP(int amount)
	{
	}
	
	/// <summary>
	/// Characters without hitpoints still show damage floaters, and the dead check ensures Die runs
	/// once.
	/// </summary>
	public void ReduceHP(int amount)
	{
		if(!canLoseHP)
			return;
		
		if(hasHitpoints)
		{
			hitpoints -= amount;
			OnChangedHP(-amount);
		}
		
		//HACK: player floats are shown in UIManager
		if(amount > 0 && !isPlayerCharacter)
		{
			UIBase.instance.ShowFloater(amount.ToString(), this, "damage");
		}
		
		if(hitpoints <= 0 && !dead)
		{
			Die();
		}
	}
	
	protected virtual float OnKilled()
	{
		return Globals.GetDeathEffectDuration();
	}
	
	bool dead = false;
	/// <summary>
	/// A quick death only sets dead and unregisters the enemy, skipping the death effect, the
	/// zeroing of hitpoints, destruction and sound; otherwise the object is destroyed after
	/// OnKilled's duration.
	/// </summary>
	public void Die(bool quick = false)
	{
		dead = true;
		
		if(!quick)
		{
			var deathDuration = OnKilled();
		
			hitpoints = 0;
		
			if(removeAfterDeath)
				Destroy(gameObject, deathDuration);
		
			// Play some kind of dying sound
			if(!string.IsNullOrEmpty(deathSoundName))
				SoundManager.PlaySound(gameObject, deathSoundName, false, 0f);
		}
		
		if(enemy)
		{
			GameData.instance.RemoveEnemy(enemyIndex);
		}
	}
	
	protected virtual void OnUpdate()
	{
	}

	/// <summary>
	/// Returns false while any listed animation plays; foreach needs the array to be non-null.
	/// </summary>
	public bool CanMoveWithCurrentAnimations()
	{	
		foreach(var anim in disableMovementDuringTheseAnimations)
		{
			if(animation.IsPlaying(anim))
				return false;
		}
		
		return true;
	}

	public void Stop(bool stop = true)
	{
		stopped = stop;
	}
	
	public void SetControls(BaseControls controls)
	{
		this.controls = controls;
	}
	
	protected BaseControls controls;

	// Update is called once per frame
	void Update () 
	{
		// The map position refreshes before the activity check, so it stays current even while
		// inactive.
		if(dead)
			return;
		if(Tilemap.instance != null)
			position = Tilemap.instance.GetWorldToMapPosition(cachedPosition);

		// Inactive characters only run the controls' inactive update, and any key from the player
		// counts as the move that ends the idle delay.
		if(!isActive)
		{
			if(controls != null)
				controls.InactiveUpdate();

			if(isPlayerCharacter && UIBase.instance.anyKey)
			{
				Moved();
			}
			
			return;
		}
		//check states
		states.Update();
		
		// An active push overrides input: the character slides along autoVelocity at pushSpeed
		// until pushTime runs out, skipping interaction and OnUpdate on those frames.
		if(pushTime > 0 && !immobile)
		{
			controller.SimpleMove(autoVelocity * pushSpeed);
			pushTime -= Time.deltaTime;
			return;
		}

		if(controls == null)
		{
			// HACK - Connect this to the Start method somehow!
			controls = GetComponent<BaseControls>();
		}
		else if(!dead && canMove && !stopped && controls!=null && !states.Has(BaseState.StateType.Stunned) && CanMoveWithCurrentAnimations())
		{
			// The 2D control vector maps x to world x and y to world z, with no vertical part.
			var controlVec = controls.GetMovementVector();
			var movementVelocity = new Vector3(controlVec.x, 0f, controlVec.y);
			
			if(controlVec.sqrMagnitude > 0 && catchFirstMovement && !hasMoved)
			{
				hasMoved = true;
				Moved();
				movementVelocity = Vector3.zero;
			}

			// An attacking character stands still, though it may turn toward the input when
			// enableTurningWhileAttacking is set.
			if(!isAttacking || enableMoveAndAttack)
			{
				HandleMovement(movementVelocity);
			}
			else
			{
				controller.SimpleMove(Vector3.zero);
				if(enableTurningWhileAttacking && movementVelocity.sqrMagnitude > 0.002f)
				{
					controller.SetLookRotation(Quaternion.LookRotation(movementVelocity));
				}
			}
		}
		else if(!dead)
		{
			// Reached when movement is blocked by a stop, a stun, canMove or a playing animation:
			// the character halts and idles.
			isMoving = false;
			controller.SimpleMove(Vector3.zero);
			if(animation[idleAnimation] != null)
			{
				animation.CrossFade(idleAnimation, backgroundCrossFadeLength);
			}
		}
		
		// The attack input triggers the stored interaction, after movement has been handled.
		if(HasInteractable() && controls != null && controls.GetAttack())
		{
			interactable.Interact(this, interaction);
		}

		OnUpdate();
	}
	
	private Entity interactable;
	private ActionType interaction;
	
	public void SetInteractable(Entity entity, ActionType actionType)
	{
		interactable = entity;
		interaction = actionType;
	}
	
	public bool HasInteractable()
	{
		return interactable != null;
	}
	
	protected virtual float GetAnimationSpeed(string animationName)
	{
		return 1;
	}
	
	/// <summary>
	/// Input longer than 1 is normalized, so diagonals are no faster, while shorter input keeps its
	/// magnitude for partial speed. Run plays when grounded and either the horizontal velocity or
	/// the input exceeds velocityThreshold in squared length; otherwise idle plays and an
	/// alternative look direction may turn the character.
	/// </summary>
	void HandleMovement(Vector3 movementVelocity)
	{
		if(movementVelocity.sqrMagnitude > 1)
		{
			movementVelocity.Normalize();
		}
		
		controller.SimpleMove(movementVelocity * speed * controls.speedMultiplier);
		
		// The 0.002 squared-length floor keeps LookRotation away from near-zero vectors.
		if(movementVelocity.sqrMagnitude > 0.002f && !controller.rotationFromMove)
		{
			controller.SetLookRotation(Quaternion.LookRotation(movementVelocity));
		}
		
		var ccVelocity = controller.velocity;
		
		ccVelocity.y = 0;
		
		
		if(controller.isGrounded && (ccVelocity.sqrMagnitude > velocityThreshold || movementVelocity.sqrMagnitude > velocityThreshold))
		{
			isMoving = true;
			if(animation && animation[runAnimation] != null)
			{
				float animSpeed = GetAnimationSpeed(runAnimation);
				
				if(animSpeed>0)
					animation[runAnimation].speed = animSpeed;
				// A character whose speed is zero or less never cross-fades to run, even with
				// input.
				if(speed > 0)
				{
					animation.CrossFade(runAnimation, backgroundCrossFadeLength);
				}
			}
		}
		else
		{
			isMoving = false;
			if(animation && animation[idleAnimation] != null)
			{	
				animation[idleAnimation].speed = GetAnimationSpeed(idleAnimation);
				animation.CrossFade(idleAnimation, backgroundCrossFadeLength);
				
			}
		
			if(controls.HasAlternativeLookDirection() && controls.GetAlternativeLookDirection() != Vector3.zero)
			{
				controller.SetLookRotation(Quaternion.LookRotation(controls.GetAlternativeLookDirection()));
			}
		}
	}
	
	/// <summary>
	/// Only other characters land hits, and the push points from the attacker toward this
	/// character.
	/// </summary>
	protected override void HandleHit(Entity attacker)
	{
		if(attacker is GameCharacter)
		{
			var attackingCharacter = attacker as GameCharacter;
			Hit(attackingCharacter, cachedPosition - attackingCharacter.cachedPosition);
		}
	}
	
	public void PlayAnimation(string animationName, float fadetime = 0.5f)
	{
		animation.CrossFade(animationName, fadetime);
	}
	
	/// <summary>
	/// With the default -1 and scaleHitAnimationLength set, clip speed becomes 1/pushTime so the
	/// clip lasts as long as the push: pushTime 0.25 gives speed 4. An explicit time does the same.
	/// At zero hitpoints these checks are skipped but the clip still plays.
	/// </summary>
	public void PlayHitAnimation(float time = -1)
	{
		var anim = AnimationLayers.GetName(hitAnimation);
		if(hitpoints > 0)
		{
			if(!useHitAnimation)
				return;

			if(time == -1)
			{
				if(scaleHitAnimationLength)
				{
					if(pushTime > 0 && animation[anim] != null)
						animation[anim].speed = 1/pushTime;
				}
			}
			else if(animation[anim] != null)
			{
				animation[anim].speed = 1/time;
			}
		}
		
		if(!string.IsNullOrEmpty(anim))
			animation.CrossFade(anim, hitCrossFadeLength);
	}
	
	/// <summary>
	/// Immune characters keep their current push but still play the hit animation when the
	/// requested time is positive or hitpoints are gone.
	/// </summary>
	protected void Push(Vector3 difference, float pushSpeed, float pushTime)
	{	
		if(!pushAndStunImmune)
		{
			autoVelocity = difference.normalized;
			this.pushSpeed = pushSpeed;
			this.pushTime = pushTime;
		}
		
		if(pushTime > 0 || hitpoints <= 0)
			PlayHitAnimation();
	}
	
	protected void Stun(float stunTime)
	{
		if(!pushAndStunImmune && hitpoints > 0)
		{
			characterStates.Add<StunnedState>(stunTime);
		}
	}
	
	/// <summary>
	/// Push speed and time are divided by resist stats, so a resist of 2 halves them and
	/// ignoreResist uses 1; stun time is divided by its resist either way.
	/// </summary>
	public virtual void HitTaken(Vector3 difference, float pushSpeed, float pushTime, float stunTime, bool ignoreResist = false)
	{
		SoundManager.PlaySound(gameObject, hitSound, false, 0f);

		var pushSpeedResist = ignoreResist ? 1f : GetStatAsFloat("Push Speed Resist");
		var pushTimeResist = ignoreResist ? 1f : GetStatAsFloat("Push Time Resist");
		Push(difference, pushSpeed/pushSpeedResist, pushTime/pushTimeResist);
		Stun(stunTime/GetStatAsFloat("Stun Time Resist"));
	}
	
	public virtual void Hit(GameCharacter attacker, Vector3 difference)
	{
		if(dead)
			return;
		
		stopped = false;
		
		if(OnHit(attacker))
		{
			// The attacker's push speed, push time and stun time are read with 3, 0.5 and 0.5
			// given as defaults, and controls must be set here.
			HitTaken(difference, attacker.GetStatAsFloat("Push Speed", 3f), attacker.GetStatAsFloat("Push Time", .5f), attacker.GetStatAsFloat("Stun Time", .5f));
			controls.WasHit(attacker);
		}
	}
	
	protected virtual bool OnHit(GameCharacter attacker)
	{
		return true;
	}
	
	public virtual void OnAttack(int attackIndex)
	{
	}

	public void SetAutoVelocity(Vector3 velocity, float pushSpeed, float pushTime)
	{
		autoVelocity = velocity;
		this.pushSpeed = pushSpeed;
		this.pushTime = pushTime;
	}
	
	protected override void SaveStats()
	{
		SetStat("position", cachedPosition.x + ", " + cachedPosition.y + ", " + cachedPosition.z);
		if(myInventory != null)
			myInventory.SaveData();
	}
	
	/// <summary>
	/// levels[n] is the experience at which level n starts, so entries must exist up to current
	/// level plus one.
	/// </summary>
	[SerializeField]
	int[] levels;
	
	ExperienceData experienceData = default(ExperienceData);

	struct ExperienceData
	{
		public bool isSet;
		public int level;
		public int nextLevel;
		public int currentLevel;
		public int experience;
		public float relativeExperienceNeeded;
	}
	
	/// <summary>
	/// At most one level is gained per call. Example: levels {0,0,100,250}, level 1 with 90 XP,
	/// award 20: 110 reaches levels[2]=100, so the level becomes 2 and progress is
	/// (110-100)/(250-100), about 0.07.
	/// </summary>
	public void AwardXP(int amount)
	{
		var curXP = GetStatAsInt("Experience", 0);
		curXP += amount;
		SetStat("Experience", curXP.ToString());
		
		var curLevel = GetStatAsInt("Level", 1);
		
		experienceData.isSet = true;
		experienceData.experience = curXP;
		
		if(curXP >= levels[curLevel+1])
		{
			curLevel++;
			SetStat("Level", curLevel.ToString());
			LevelGained();
		}
		
		UpdateExperienceData();
	}
	
	/// <summary>
	/// Progress is the fraction of the span between this level's threshold and the next one.
	/// </summary>
	private void UpdateExperienceData()
	{
		experienceData.level = GetStatAsInt("Level", 1);
		experienceData.experience = GetStatAsInt("Experience", 0);
		
		experienceData.currentLevel = levels[experienceData.level];
		experienceData.nextLevel = levels[experienceData.level + 1];
		var distance = experienceData.nextLevel - experienceData.currentLevel;
		var myDist = experienceData.experience - experienceData.currentLevel;
		experienceData.relativeExperienceNeeded = ((float)myDist)/((float)distance);
		
		experienceData.isSet = true;
	}
	
	public void SetLevels(int[] levels)
	{
		this.levels = levels;
	}
	
	protected virtual void LevelGained()
	{
		
	}
	
	/// <summary>
	/// The getters build the cache once; stat changes made without AwardXP don't refresh it.
	/// </summary>
	public int GetLevel()
	{
		if(!experienceData.isSet)
			UpdateExperienceData();
		return experienceData.level;
	}
	
	public int GetNextLevelExperience()
	{
		if(!experienceData.isSet)
			UpdateExperienceData();
		return experienceData.nextLevel;
	}
	
	public float GetRelativeExperienceNeededForNextLevel()
	{
		if(!experienceData.isSet)
			UpdateExperienceData();
		return experienceData.relativeExperienceNeeded;
	}
	
	public int GetCurrentExperience()
	{
		if(!experienceData.isSet)
			UpdateExperienceData();
		return experienceData.experience;
	}
	
	void InventoryLoaded()
	{
		CacheStatValues();
	}
	
	/// <summary>
	/// A coroutine sets isActive after the delay and can enable the controller at the same moment;
	/// it stops if the object is deactivated first.
	/// </summary>
	public void Activate(float delay, bool activate, bool activateController)
	{
		StartCoroutine(ActivateCo(delay, activate, activateController));
	}
	
	IEnumerator ActivateCo(float delay, bool activate, bool activateController)
	{
		yield return new WaitForSeconds(delay);
		isActive = activate;
		if(activateController)
		{
			controller.enabled = true;
		}
	}
	
	public static class State
	{
		// No state carries a knockback code yet, so it takes the next free bit after CharacterState's.
		public const int Knockback = 0x8;
	}
}
