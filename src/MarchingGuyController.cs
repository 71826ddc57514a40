/*
 * Drives a pooled marching enemy on a timer. EnableMarchingGuy records the start time and hides
 * every weapon. After WeaponEnableTime seconds, Update shows one random weapon, and after 6
 * seconds it returns the object to the parent's GameObjectPool. Explode only acts once a weapon is
 * shown: it updates and saves the kill statistic, refreshes the menu text, spawns an explosion and
 * returns the object to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class MarchingGuyController : MonoBehaviour
{
	public List<GameObject> MarchingGuyWeapon;
	public float WeaponEnableTime = 3;

	private float _startAnimTime;
	private bool _weaponEnabled;
	private Animation _anim;
	private GameObjectPool _pool;
	public GameObjectPool _explosionPool;

	void Start ()
	{
		_anim = transform.GetComponent<Animation>();
		if(_anim == null)
		{
		    Debug.LogError("Marching guy animation component not found.");		    
		}

		_pool = transform.parent.GetComponent<GameObjectPool>();
		if(_pool == null)
		{
		    Debug.LogError("Marching guy pool not found.");	    
		}
	}
	
	public void EnableMarchingGuy()
	{
		_startAnimTime = Time.time;
		_weaponEnabled = false;

	    EnableWeapon(-1);
	}

	void Update () 
	{
		// A start time of zero means EnableMarchingGuy has not been called yet, so the timer stays
		// idle.
		if(_startAnimTime != 0)
		{
			float timeFromStartOfAnimation = Time.time - _startAnimTime;
			
			if(timeFromStartOfAnimation >= WeaponEnableTime && !_weaponEnabled)
			{
				// The integer Range excludes its upper bound, so with 3 weapons the index is 0, 1
				// or 2.
				EnableWeapon(UnityEngine.Random.Range(0, MarchingGuyWeapon.Count));
				_weaponEnabled = true;
			}

		    if (timeFromStartOfAnimation >= 6)
		    {
		        Remove();
		    }
		}
	}

    /// <summary>
    /// Activates only the weapon at weaponIndex and deactivates the rest. Passing -1 matches no
    /// index, so every weapon is hidden.
    /// </summary>
    private void EnableWeapon(int weaponIndex)
    {
        for(int i = 0; i < MarchingGuyWeapon.Count; i++)
        {
            if (i == weaponIndex)
            {
                MarchingGuyWeapon[i].SetActive(true);
            }
            else
            {
                MarchingGuyWeapon[i].SetActive(false);
            }
        }
    }

    private void Remove()
    {
        EnableWeapon(-1);
        _pool.Put(gameObject);
    }

    public void Explode()
    {
        // Before the weapon appears, hits are ignored, so the kill count and explosion only happen
        // for an armed enemy.
        if (!_weaponEnabled)
            return;

        StatisticsManager.Instance.StatisticsData.MainScreenEnemiesKilled++;
        StatisticsManager.Instance.Save();

        UIMainMenu.Instance.SetTextMesh();

        var exp = EnemyManager.Instance.ExplosionPool.GetRandomPoolItem(transform.position, Quaternion.identity);

        exp.Obj.GetComponent<Explosion>().Enable();
        Remove();
        GameCenterController.Adapter.ReportScore("notewar.leaderboard.2", StatisticsManager.Instance.StatisticsData.MainScreenEnemiesKilled);
    }
}
