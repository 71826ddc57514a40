/*
 * Defines a tower that picks enemy groups and units and fires pooled bullets at them. While alive
 * and in Battle, Pause or Tutorial state, Update each frame either keeps shooting the current
 * unit, picks a unit from the target group, or searches for a group in the enemy manager's shared
 * UnitGroupsToDestroy list. Direction decides which head and Canon direction object are shown and
 * where bullets spawn. Damage starts at BaseDamage on Start and BuildStructure, grows by an entry
 * of TowerDamageUpgrades on each level-up and drops to zero on destruction; a game-state change
 * can call Reset, which clears targets and the shared list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tower : Structure
{
	public int ID;
	public int BaseDamage;
	public float ReloadSpeed;

	public List<int> TowerDamageUpgrades;

	public Canon TowerCanon;
	/// <summary>
	/// True when no group holds a non-null unit with HP above zero, including when UnitGroups is
	/// empty.
	/// </summary>
	public bool IsAllGroupsDestroyed
	{
		get {
			for (int i = 0; i < UnitGroups.Count; ++i)
			{
				for (int j = 0; j < UnitGroups[i].UnitsTracks.Count; ++j)
				{
					if (UnitGroups[i].UnitsTracks[j].Unit != null
						&& UnitGroups[i].UnitsTracks[j].Unit.UnitData.HP > 0)
					{
						return false;
					}
				}	
			}
			
			return true;
		}
	}
	/// <summary>
	/// First of this tower's own groups that is also queued in the manager's UnitGroupsToDestroy,
	/// or null.
	/// </summary>
	public UnitGroup PriorGroup
	{
		get
		{
			for (int i = 0; i < UnitGroups.Count; ++i)
			{
				if (EnemyManager.Instance.UnitGroupsToDestroy.Contains(UnitGroups[i]))
				{
					return UnitGroups[i];
				}
			}
			return null;
		}
	}
	public int Damage
	{
		get => _damage;
		set
		{
			_damage = value;
		}
	}
	private int _damage;
	
	public List<UnitGroup> UnitGroups;
	public UnitGroup TargetGroup;

	public Transform[] Heads;
	public int[] RotationIndexes;
	
	/// <summary>
	/// Index into Heads, CanonDirections and CanonBooms. With a target group it comes from
	/// RotationIndexes by group ID; otherwise towers 0 to 3 face 0, 2, 4 and 6, so ID 2 gives 4,
	/// and any other ID faces 0.
	/// </summary>
	public int Direction
	{
		get
		{
			if (TargetGroup != null)
			{
				return RotationIndexes[TargetGroup.ID];
			}
			else
			{
				if (ID == 0)
				{
					return 0;
				}
				if (ID == 1)
				{
					return 2;
				}
				if (ID == 2)
				{
					return 4;
				}
				if (ID == 3)
				{
					return 6;
				}
				return 0;
			}
		}
	}
		
	protected override void Awake()
	{
		LVLUpEvent += OnTowerUpgradeHandler;

		base.Awake();
	}

	protected override void OnDestroy()
	{
		LVLUpEvent -= OnTowerUpgradeHandler;
		// Subscribed in Start; removed here together with the level-up handler added in Awake.
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;

		base.OnDestroy();
	}

	public override void BuildStructure()
	{
		CalculateDirection();
		// Damage restarts from BaseDamage; later level-ups add to it through
		// OnTowerUpgradeHandler.
		Damage = BaseDamage;
		base.BuildStructure();
	}

	protected override void DestroyStructure()
	{
		Damage = 0;
		TowerCanon.DisableCanon();
		base.DestroyStructure();
	}
	
	protected override void Start()
	{
		if (TowerDamageUpgrades.Count > MaxLVL)
		{
			// Keeps at most MaxLVL upgrade entries: with 5 entries and MaxLVL 3, the last 2 are
			// removed.
			TowerDamageUpgrades.RemoveRange(MaxLVL, TowerDamageUpgrades.Count-MaxLVL);
		}

		Damage = BaseDamage;
		
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
		
		base.Start();
	}
	
	public void CalculateDirection()
	{
		TowerCanon.SetDirection(Direction);
		for(int i = 0; i < Heads.Length; ++i)
		{
			if (i == Direction)
			{
				if (!Heads[i].gameObject.activeSelf)
				{
					Heads[i].gameObject.SetActive(true);
				}
			}
			else
			{
				if (Heads[i].gameObject.activeSelf)
				{
					Heads[i].gameObject.SetActive(false);
				}
			}
		}
	}

	protected override void Update()
	{
		// A destroyed tower skips targeting and hides every head; base.Update runs in both cases.
		if (HP > 0)
		{
			if (GameManager.Instance.State == GameManager.GameState.Battle
				|| GameManager.Instance.State == GameManager.GameState.Pause
				|| GameManager.Instance.State == GameManager.GameState.Tutorial)
			{
				// Three-way choice: shoot the current unit, pick a unit from the live target
				// group, or search for a new group.
				if (TargetGroup != null
					&& !TargetGroup.IsDestroyed)
				{
					if (TowerCanon.TargetUnit != null)
					{
						ProcessTargetUnit();
					}
					else
					{
						FindTargetUnit();	
					}
				}
				else
				{
					FindTargetGroup();
				}
			}
		}
		else
		{
			for(int i = 0; i < Heads.Length; ++i)
			{
				if (Heads[i].gameObject.activeSelf)
				{
					Heads[i].gameObject.SetActive(false);
				}
			}
		}
		base.Update();
	}

	public void ProcessTargetUnit()
	{
		// Fires only at a unit that reached the middle point and played its fun animation;
		// otherwise both targets are dropped so FindTargetGroup runs on the next frame.
		if (TowerCanon.TargetUnit.MiddlePointReached
			&& TowerCanon.TargetUnit.FunAnimationPlayed)
		{
			Debug.DrawLine(transform.position, TowerCanon.TargetUnit.transform.position, Color.blue);
			// Reload check: with ReloadSpeed 1 and the last shot at 10.0, the next shot waits
			// until Time.time passes 11.0.
			if (Time.time - TowerCanon.PreviousAttackTime > ReloadSpeed)
			{
				CalculateDirection();
				Shoot();
			}
		}
		else
		{
			TargetGroup = null;
			TowerCanon.TargetUnit = null;
		}
		// A unit killed meanwhile is released so FindTargetUnit chooses another on the next frame.
		if (TowerCanon.TargetUnit != null && TowerCanon.TargetUnit.UnitData.HP <= 0)
		{
			TowerCanon.TargetUnit = null;
		}
	}
	
	public void FindTargetGroup()
	{
		// First pass prefers this tower's own groups that are queued, not destroyed and have a
		// unit at the middle point.
		for (int i = 0; i < UnitGroups.Count; ++i)
		{
			if (EnemyManager.Instance.UnitGroupsToDestroy.Contains(UnitGroups[i])
				&& !UnitGroups[i].IsDestroyed
				&& UnitGroups[i].IsSomebodyReachedMiddlePoint)
			{
				SetTargetGroup(UnitGroups[i]);
				return;
			}
		}

		// Second pass scans the whole shared list without stopping, so the last qualifying group
		// wins. Destroyed groups are removed, and i-- keeps the index on the element shifted into
		// the removed slot; the removal affects every tower reading the list.
		for (int i = 0; i < EnemyManager.Instance.UnitGroupsToDestroy.Count; ++i)
		{
			if (!EnemyManager.Instance.UnitGroupsToDestroy[i].IsDestroyed)
			{
				if (EnemyManager.Instance.UnitGroupsToDestroy[i].IsSomebodyReachedMiddlePoint )
				{
					SetTargetGroup(EnemyManager.Instance.UnitGroupsToDestroy[i]);
				}
			}
			else
			{
				TargetGroup = null;
				EnemyManager.Instance.UnitGroupsToDestroy.RemoveAt(i--);
			}
		}
	}

	public void SetTargetGroup(UnitGroup group)
	{
		TargetGroup = group;
		FindTargetUnit();
	}

	public void FindTargetUnit()
	{
		// No break, so the last living unit at the middle point in UnitsTracks becomes the target;
		// if none qualifies, TargetUnit keeps its previous value.
		for (int i = 0; i < TargetGroup.UnitsTracks.Count; ++i)
		{
			if (TargetGroup.UnitsTracks[i].Unit != null
			    && TargetGroup.UnitsTracks[i].Unit.UnitData.HP > 0
			    && TargetGroup.UnitsTracks[i].Unit.MiddlePointReached)
			{
				TowerCanon.TargetUnit = TargetGroup.UnitsTracks[i].Unit;
			}
		}
	}

	private void OnTowerUpgradeHandler(int upLVL)
	{
		// upLVL is 1-based: level 2 adds TowerDamageUpgrades[1]. Levels beyond the trimmed list
		// log an error and change nothing.
		if (upLVL > TowerDamageUpgrades.Count)
		{
			Debug.LogError("Tower damage upgrade levels not set properly.");
			return;
		}
		CalculateDirection();
		Damage += TowerDamageUpgrades[upLVL-1];
	}

	void OnGameStateChangedEventHandler(GameManager.GameState State)
	{
		// Reset runs when the event's state is not Battle and the manager's current State is
		// neither Pause nor Tutorial.
		if (State != GameManager.GameState.Battle && GameManager.Instance.State != GameManager.GameState.Pause
		    && GameManager.Instance.State != GameManager.GameState.Tutorial)
		{
			Reset();
		}
	}
	
	public void Reset()
	{
		TargetGroup = null;
		TowerCanon.TargetUnit = null;
		// Zero lets the first shot after a reset fire as soon as Time.time exceeds ReloadSpeed.
		TowerCanon.PreviousAttackTime = 0;
		// With TargetGroup null, this turns the tower to its default ID-based direction.
		CalculateDirection();
		// Clears the list shared by all towers, not only this tower's groups.
		EnemyManager.Instance.UnitGroupsToDestroy.Clear();
	}

	private void Shoot()
	{
		// Spawns at the first child of the active cannon direction object, which serves as the
		// muzzle, taking a bullet from the Tower pool slot.
		Bullet bullet = EnemyManager.Instance.BulletPools[(int)EnemyUnit.EnemyType.Tower].GetRandomPoolItem(TowerCanon.CanonDirections[Direction].GetChild(0).position, Quaternion.identity).Obj.GetComponent<Bullet>();
		bullet.Target = TowerCanon.TargetUnit.transform;
		bullet.Type = EnemyUnit.EnemyType.Tower;
		bullet.Damage = Damage;
		// Random speed between 1.5 and 2 units per second, so successive bullets travel at
		// slightly different rates.
		bullet.Speed = UnityEngine.Random.Range(1.5f, 2f);
		// The flash shown here is undone by ShootSprite 0.3 seconds later.
		TowerCanon.SetBoom(Direction);
		StartCoroutine(ShootSprite(TowerCanon));
		GameSound.Instance.PlaySound(GameSound.SoundType.Building_Shoot);
		TowerCanon.PreviousAttackTime = Time.time;
	}

	/// <summary>
	/// Serializable so the cannon's arrays are set in the Inspector as part of Tower.
	/// </summary>
	[Serializable]
	public class Canon
	{
		public Transform[] CanonDirections;
		public tk2dSprite[] CanonSprites;
		public Transform[] CanonBooms;
		/// <summary>
		/// Unit currently being shot; Tower's targeting methods read, set and clear it.
		/// </summary>
		public EnemyUnit TargetUnit;
		public float PreviousAttackTime;
		
		/// <summary>
		/// Shows only the direction object at the given index and hides the rest, then clears any
		/// muzzle flash.
		/// </summary>
		public void SetDirection(int direction)
		{
			for(int i = 0; i < CanonDirections.Length; ++i)
			{
				if (i == direction)
				{
					if (!CanonDirections[i].gameObject.activeSelf)
					{
						CanonDirections[i].gameObject.SetActive(true);
					}
				}
				else
				{
					if (CanonDirections[i].gameObject.activeSelf)
					{
						CanonDirections[i].gameObject.SetActive(false);
					}
				}
			}
			ResetBoom();
		}
		
		public void SetBoom(int direction)
		{
			for (int i = 0; i < CanonBooms.Length; ++i)
			{
				if (i == direction)
				{
					if (!CanonBooms[i].gameObject.activeSelf)
					{
						CanonBooms[i].gameObject.SetActive(true);
					}
					// Sprite names end in the direction index; CanonSprites must be at least as
					// long as CanonBooms.
					CanonSprites[i].SetSprite("Building_Tower_HeadCannonStoot" + i);
				}
				else
				{
					if (CanonBooms[i].gameObject.activeSelf)
					{
						CanonBooms[i].gameObject.SetActive(false);
					}
					CanonSprites[i].SetSprite("Building_Tower_HeadCannon" + i);
				}
			}
		}
		
		public void ResetBoom()
		{
			for (int i = 0; i < CanonBooms.Length; ++i)
			{
				if (CanonBooms[i].gameObject.activeSelf)
				{
					CanonBooms[i].gameObject.SetActive(false);
				}
				CanonSprites[i].SetSprite("Building_Tower_HeadCannon" + i);
			}
		}
		
		/// <summary>
		/// Hides every direction object; DestroyStructure calls it when the tower is destroyed.
		/// </summary>
		public void DisableCanon()
		{
			for (int i = 0; i < CanonDirections.Length; ++i)
			{
				if (CanonDirections[i].gameObject.activeSelf)
				{
					CanonDirections[i].gameObject.SetActive(false);
				}
			}
		}
	}

	IEnumerator ShootSprite(Canon canon)
	{
		yield return new WaitForSeconds(0.3f);
		
		canon.ResetBoom();
	}
}
