/*
 * Drives a pooled mine from placement to explosion. EnableMine keeps the trigger collider off for
 * EnableMineDuration seconds, and then Update turns it on. Explode, called by the enemy that
 * touches it, shows AnimatedSprite, and 0.75 seconds later the mine goes back to its parent's
 * GameObjectPool.
 */
using UnityEngine;

public class LocalExplosionMineController : MonoBehaviour
{
    public GameObject AnimatedSprite;

    private float _explodeTime;
    private float _mineEnableTime;

    public float EnableMineDuration = 2;
    private CircleCollider2D _mineCollider;

    void Awake()
    {
        _mineCollider = transform.GetComponent<CircleCollider2D>();
    }

    public void EnableMine()
    {
        _explodeTime = 0;
        _mineEnableTime = Time.time;
        _mineCollider.enabled = false;
        AnimatedSprite.SetActive(false);
    }

    public void Explode()
    {
        _explodeTime = Time.time;
        // Turning the collider off at once keeps other enemies from setting off the same mine
        // during its 0.75-second explosion.
        _mineCollider.enabled = false;
        AnimatedSprite.SetActive(true);
    }
    
    void Update()
    {
        if (_mineEnableTime != 0)
        {
            var duration = (Time.time - _mineEnableTime);
            if (duration >= EnableMineDuration)
            {
                _mineEnableTime = 0;
                _mineCollider.enabled = true;
            }
        }

        if (_explodeTime != 0)
        {
            var duration = (Time.time - _explodeTime);
            if (duration >= 0.75f)
            {
                _explodeTime = 0;
                transform.parent.GetComponent<GameObjectPool>().Put(gameObject);
            }
        }
	}
}
