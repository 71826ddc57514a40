/*
 * Applies ability effects to the enemy unit on the same object, chosen by the lowercased name of
 * the trigger it touches. Mine explosions and air bombs deal damage once on entry. Barbed wire and
 * speed-slower fields multiply TravelSpeed on entry and divide it back on exit, and barbed wire
 * also hurts the unit at a fixed interval while it stays inside. Kills by mine or wire, and every
 * air-bomb hit, add the matching cost from AbilityManager to the player's coins.
 */
using UnityEngine;

public class EnemyObstacleCollisions : MonoBehaviour {

    private float _barbedWireEnterTime;

    [HideInInspector]
    public bool _isSlowed;

    private EnemyUnit _unit;

    void Awake()
    {
        _unit = transform.GetComponent<EnemyUnit>();
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // A unit that is already dead or dying does not set the mine off.
        if (collider.name.ToLower().Contains("explosion") && !_unit.EndPointReached && _unit.UnitData.HP > 0)
        {
            // Damage equal to the remaining HP counts as a kill, so coins come only through the
            // Death branch; for example, HP 5 with mine damage 5 takes the else branch.
            if (_unit.UnitData.HP > AbilityManager.Instance.MineDamage)
            {
                _unit.DamageUnit(AbilityManager.Instance.MineDamage);
            }
            else
            {
                _unit.Death(EnemyUnit.DeathType.Explode);
                Player.Instance.Storage.CurrentCoins += AbilityManager.Instance.MineCost;
            }
            collider.transform.GetComponent<LocalExplosionMineController>().Explode();
        }

        if (collider.name.ToLower().Contains("barbed"))
        {
            // The entry time starts the first damage interval in OnTriggerStay2D, and the speed
            // factor applied here is undone in OnTriggerExit2D by dividing by the same value.
            _barbedWireEnterTime = Time.time;
            _unit.UnitData.TravelSpeed *= AbilityManager.Instance.BarbedWireSpeedDecrease;
            _isSlowed = true;
        }

        if (collider.name.ToLower().Contains("speedslower"))
        {
            _unit.UnitData.TravelSpeed *= AbilityManager.Instance.SpeedSlowAbilityEffect;
            _isSlowed = true;
        }

        if (collider.name.ToLower().Contains("airbomb"))
        {
            _unit.DamageUnit(AbilityManager.Instance.AirBombDamage);
            Player.Instance.Storage.CurrentCoins += AbilityManager.Instance.AirBombCost;
        }
    }

    void OnTriggerStay2D(Collider2D collider)
    {
        if (collider.name.ToLower().Contains("barbed"))
        {
            // With a timing of 1, a unit that enters at 3.0 takes its first wire damage on the
            // first stay callback at or after 4.0, and the reset below starts the next interval.
            var duration = (Time.time - _barbedWireEnterTime);
            if (duration >= AbilityManager.Instance.BarbedWireDamageTiming)
            {
                if (_unit.UnitData.HP > AbilityManager.Instance.BarbedWireDamage)
                {
                    _unit.DamageUnit(AbilityManager.Instance.BarbedWireDamage);
                }
                else if (_unit.UnitData.HP > 0)
                {
                    _unit.Death(EnemyUnit.DeathType.Regular);
                    Player.Instance.Storage.CurrentCoins += AbilityManager.Instance.BarbedWireCost;
                }
                _barbedWireEnterTime = Time.time;
            }

            _isSlowed = true;
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.name.ToLower().Contains("barbed"))
        {
            _barbedWireEnterTime = 0;
            _unit.UnitData.TravelSpeed /= AbilityManager.Instance.BarbedWireSpeedDecrease;
            _isSlowed = false;
        }

        if (collider.name.ToLower().Contains("speedslower"))
        {
            _unit.UnitData.TravelSpeed /= AbilityManager.Instance.SpeedSlowAbilityEffect;
            _isSlowed = false;
        }
    }

    void Update()
    {
        
    }
}
