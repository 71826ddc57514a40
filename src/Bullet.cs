/*
 * Moves a pooled projectile toward its target each frame, deals damage on arrival, then returns
 * itself to the enemy manager's pool for its Type. A Tower-type bullet hits an EnemyUnit and may
 * count a kill in the statistics; any other type hits a Structure. If the bullet has a Hit object,
 * arrival starts ShowHit, and IsHitEnabled keeps Update idle until the effect ends and the bullet
 * is pooled.
 */
using System.Collections;
using UnityEngine;

public class Bullet : MonoBehaviour
{
	public Transform Target;
	public Transform HitPoint;
	/// <summary>
	/// Selects both the pool index and the component Target must carry: EnemyUnit for Tower,
	/// Structure for any other type.
	/// </summary>
	public EnemyUnit.EnemyType Type;
	public int Damage;
	public float Speed;
	public GameObject Hit;
	
	/// <summary>
	/// Set while the hit effect plays so Update neither moves nor damages again; OnEnable clears it
	/// when a bullet with a Hit object is reused from the pool.
	/// </summary>
	public bool IsHitEnabled;
	
	void OnEnable()
	{
		if (Hit != null)
		{
			Hit.SetActive(false);
			IsHitEnabled = false;
		}
	}
	
	void Update()
	{
		if (IsHitEnabled)
		{
			return;
		}
		
		if (Target != null)
		{
			if (Type == EnemyUnit.EnemyType.Tower)
			{
				EnemyUnit unit = Target.GetComponent<EnemyUnit>();
				HitPoint = unit.HitPoint;
				// A target that is already dead is not hit again; the bullet goes back to the pool
				// without dealing damage.
				if (unit.UnitData.HP <= 0)
				{
					EnemyManager.Instance.BulletPools[(int) Type].Put(gameObject);
					return;
				}
			}
			else
			{
				Structure structure = Target.GetComponent<Structure>();
				HitPoint = Target.GetComponent<Structure>().HitPoint;
				if (structure.HP <= 0)
				{
					EnemyManager.Instance.BulletPools[(int)Type].Put(gameObject);
					return;
				}
			}
			
			// Keeps the bullet's own z so it travels only in the x–y plane.
			Vector3 hitPoint = new Vector3(HitPoint.position.x, HitPoint.position.y, transform.position.z);
			
			// The threshold is a squared distance, so 0.001 means within about 0.032 units.
			// MoveTowards never overshoots, so the bullet ends exactly on the point.
			if ((hitPoint - transform.position).sqrMagnitude <= 0.001f)
			{
				if (Type == EnemyUnit.EnemyType.Tower)
				{
					var enemyUnit = Target.GetComponent<EnemyUnit>();
					enemyUnit.DamageUnit(Damage);
					enemyUnit.Animators[enemyUnit.LeftOrRightFlag].Play("Enemy_Trooper_Hit");

					// Only the hit that kills counts in the statistics.
					if (enemyUnit.UnitData.HP <= 0)
					switch (enemyUnit.UnitData.EType)
					{
					case EnemyUnit.EnemyType.Marine:
					{
						StatisticsManager.Instance.StatisticsData.KilledMarines++;
						// Equality fires the achievement and the event once, on the kill that
						// brings the count to exactly 100.
						if (StatisticsManager.Instance.StatisticsData.KilledMarines == 100)
						{
							GameCenterController.Adapter.ReportAchievement("notewar.achievement.3", 100f);
							FlurryController.Instance.LogEvent("Killed_100_Marines");
						}
					}
						break;
					case EnemyUnit.EnemyType.MashineGunner:
					{
						StatisticsManager.Instance.StatisticsData.KilledMachineGunners++;
						if (StatisticsManager.Instance.StatisticsData.KilledMachineGunners == 100)
						{
							GameCenterController.Adapter.ReportAchievement("notewar.achievement.4", 100f);
							FlurryController.Instance.LogEvent("Killed_100_Machine_Gunners");
						}
					}
						break;
					case EnemyUnit.EnemyType.BazukaMan:
					{
						StatisticsManager.Instance.StatisticsData.KilledBazookaMen++;
						if (StatisticsManager.Instance.StatisticsData.KilledBazookaMen == 100)
						{
							GameCenterController.Adapter.ReportAchievement("notewar.achievement.5", 100f);
							FlurryController.Instance.LogEvent("Killed_100_Bazooka_Men");
						}
					}
						break;
					}
				}
				else
				{
					Target.GetComponent<Structure>().DamageStructure(Damage);
				}
				
				if (Hit == null)
				{
					EnemyManager.Instance.BulletPools[(int)Type].Put(gameObject);
				}
				else
				{
					IsHitEnabled = true;
					// Started by name, so the string must match the coroutine method.
					StartCoroutine("ShowHit");
				}
			}
			else
			{
				transform.position = Vector3.MoveTowards(transform.position, hitPoint, Speed*Time.deltaTime);
				
				Vector3 moveDir = hitPoint - transform.position;
				
				// Skipped on a zero vector, which occurs on the frame the bullet lands on the
				// point.
				if (moveDir != Vector3.zero)
				{
					transform.rotation = Quaternion.LookRotation(new Vector3(moveDir.x, moveDir.y, 0));
				}
			}
		}
		else
		{
			EnemyManager.Instance.BulletPools[(int)Type].Put(gameObject);
		}
	}
	
	IEnumerator ShowHit()
	{
		Hit.SetActive(true);
		Hit.GetComponent<tk2dSpriteAnimator>().StopAndResetFrame();
		Hit.GetComponent<tk2dSpriteAnimator>().Play();

		// After 0.7 seconds the effect is hidden and the bullet is pooled; IsHitEnabled stays set
		// until OnEnable clears it on reuse.
		yield return new WaitForSeconds(0.7f);

		Hit.SetActive(false);
		EnemyManager.Instance.BulletPools[(int)Type].Put(gameObject);
	}
}
