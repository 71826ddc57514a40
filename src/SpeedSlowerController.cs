/*
 * Keeps a pooled slowing field alive for SpeedSlowerLifetime seconds after PlaceSpeedSlower. While
 * enemies are inside it, it tracks colliders whose names contain "enemy". When the lifetime ends,
 * it divides each tracked unit's TravelSpeed by SpeedSlowAbilityEffect, undoing the multiplication
 * EnemyObstacleCollisions applied on entry, and then returns itself to its parent's
 * GameObjectPool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpeedSlowerController : MonoBehaviour
{
    private float _speedSlowerPlacedTime;

    public float SpeedSlowerLifetime = 10f;

    private List<GameObject> _collidedUnits = new List<GameObject>();

    public void PlaceSpeedSlower()
    {
        _speedSlowerPlacedTime = Time.time;
        // A reused field forgets the units of its last use, whether it expired or was put back.
        _collidedUnits.Clear();
    }

    void Update()
    {
        if (_speedSlowerPlacedTime != 0)
        {
            var duration = (Time.time - _speedSlowerPlacedTime);
            if (duration >= SpeedSlowerLifetime)
            {
                _speedSlowerPlacedTime = 0;
                _collidedUnits.ForEach(x => x.GetComponent<EnemyUnit>().UnitData.TravelSpeed /= AbilityManager.Instance.SpeedSlowAbilityEffect);
                transform.parent.GetComponent<GameObjectPool>().Put(gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.name.ToLower().Contains("enemy"))
            _collidedUnits.Add(collider.gameObject);
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        // Only units that leave before expiry are dropped from the list here, because their speed
        // is restored by their own exit handler.
        if (collider.name.ToLower().Contains("enemy"))
            _collidedUnits.Remove(collider.gameObject);
    }
}
