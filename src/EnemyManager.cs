/*
 * Spawns enemy units from per-type pools and tracks them until a reset. SpawnUnit indexes both
 * EnemiesPools and Units by the EnemyType value. It scales the base stats by the wave's
 * multipliers, binds the unit to its track and adds it to ActiveUnits. Reset removes every active
 * unit, empties the enemy and blood pools and detaches units from all tower tracks, so later
 * spawns can claim those tracks again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using TextAsset = UnityEngine.TextAsset;
using Vector3 = UnityEngine.Vector3;

public class EnemyManager : MonoBehaviour {
  
    public static EnemyManager Instance;

    /// <summary>
    /// Base stats per enemy type, in EnemyType order so they match EnemiesPools.
    /// </summary>
    public List<EnemyUnit.Unit> Units;
	public List<EnemyUnit> ActiveUnits; 
  
    public List<GameObjectPool> EnemiesPools;

    public List<GameObjectPool> BulletPools;
    public List<GameObjectPool> BloodPools;
  
    public GameObjectPool ExplosionPool;

    public List<Tower> Towers;

    public List<string> FunAnimationsTitle;

    public Vector3[] TapPointScale; 

    public List<GameObjectPool.PoolItem> BloodList = new List<GameObjectPool.PoolItem>();

    public TextAsset UnitsCSV; 
   
  
    public void Awake() {
        Instance = this;
    }

	public void SpawnUnit(UnitTrack unitTrack, EnemyUnit.EnemyType etype, float hpMultiplier, float damageMultiplier, float reloadSpeedMultiplier, float xpMultiplier, int waveIndex, int funType) {
        var pItem = EnemiesPools[(int)etype].GetRandomPoolItem(unitTrack.StartPoint.position, Quaternion.identity);
        var unit = pItem.Obj.GetComponent<EnemyUnit>();


        // Multiplied stats are truncated toward zero: base HP 101 with multiplier 1.5 gives 151,
        // stored both as HP and as FullHP.
        unit.UnitData.HP = (int)(Units[(int)etype].HP * hpMultiplier);
        unit.UnitData.FullHP = (int) (Units[(int) etype].HP*hpMultiplier);
        unit.UnitData.XP = (int)(Units[(int)etype].XP * xpMultiplier);
        unit.UnitData.Damage = (int)(Units[(int)etype].Damage * damageMultiplier);
        unit.UnitData.ReloadSpeed = Units[(int)etype].ReloadSpeed * reloadSpeedMultiplier;


        // Speed is randomized per unit to between 70% and 100% of the base, so a base of 2 gives
        // 1.4 to 2.
        unit.UnitData.TravelSpeed = Units[(int)etype].TravelSpeed * Random.Range(0.7f, 1f);
        unit.UnitData.NearRadius = Units[(int)etype].NearRadius;
        unit.UnitData.FarRadius = Units[(int)etype].FarRadius;

        unit.UnitData.EType = etype;
        unit.UnitData.WaveIndex = waveIndex;
        unit.UnitData.FunType = funType;

        unit.Track = unitTrack;
        // A track keeps the first unit bound to it. Later units share the track without replacing
        // that unit until Reset clears it.
        if (unitTrack.Unit == null)
            unitTrack.Unit = unit;



        ActiveUnits.Add(unit);
    }

	public void Reset() {
		for (int i = 0; i < ActiveUnits.Count; i++) {
			ActiveUnits[i].JustRemove();
		}
		ActiveUnits.Clear();

		for (int i = 0; i < EnemiesPools.Count; i++) {
			if (EnemiesPools[i] != null) {
				EnemiesPools[i].ReturnAllObjectsToThisPool();
			}
		}

		for (int i = 0; i < BloodPools.Count; i++) {
			if (BloodPools[i] != null) {
				BloodPools[i].ReturnAllObjectsToThisPool();
			}
		}

        // Hides each group's tap button and unbinds its tracks.
        for (int i = 0; i < Towers.Count; i++) {
            for (int j = 0; j < Towers[i].UnitGroups.Count; j++) {
                Towers[i].UnitGroups[j].TapButton.gameObject.SetActive(false);
                for (int l = 0; l < Towers[i].UnitGroups[j].UnitsTracks.Count; l++) {
                    Towers[i].UnitGroups[j].UnitsTracks[l].Unit = null;
                }
            }
        }
		
	}

    public List<UnitGroup> UnitGroupsToDestroy;
}
