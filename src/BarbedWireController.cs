using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Pooled barbed wire that tracks the enemies inside it so their slowdown can be undone when it
/// expires.
/// </summary>
public class BarbedWireController : MonoBehaviour
{
    private float _barbedWirePlacedTime;

    public float BarbedWireLifetime = 10f;

    private List<GameObject> _collidedUnits = new List<GameObject>(); 

    public void OnEnable()
    {
        // Clears the timer on each pool reuse so a stale start time cannot expire the wire before
        // PlaceBarbedWire is called, and forgets the units of the last use.
        _barbedWirePlacedTime = 0;
        _collidedUnits.Clear();
    }

    public void PlaceBarbedWire()
    {
        _barbedWirePlacedTime = Time.time;
    }

    void Update()
    {
        if (_barbedWirePlacedTime != 0)
        {
            var duration = (Time.time - _barbedWirePlacedTime);
            if (duration >= BarbedWireLifetime)
            {
                _barbedWirePlacedTime = 0;
                // Reverses the multiply done on enter for units still inside, because a pooled
                // object leaving gives them no exit event. Each entry undoes one slowdown.
                _collidedUnits.ForEach(x => x.GetComponent<EnemyUnit>().UnitData.TravelSpeed /= AbilityManager.Instance.BarbedWireSpeedDecrease);
                transform.parent.GetComponent<GameObjectPool>().Put(gameObject);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // Matching is by object name, so enemies must keep "enemy" in their names.
        if(collider.name.ToLower().Contains("enemy"))
            _collidedUnits.Add(collider.gameObject);
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.name.ToLower().Contains("enemy"))
            _collidedUnits.Remove(collider.gameObject);
    }
}
