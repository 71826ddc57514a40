/*
 * Runs one pooled air bomb through a delay, a short hit window and a return to its pool.
 * EnableAirBomb starts a clock; Update turns the trigger collider on once 2.5 seconds have passed,
 * keeps it on for 0.4 seconds, then stops the animation and puts the object back into its parent's
 * GameObjectPool.
 */
using UnityEngine;

public class AirBombController : MonoBehaviour
{
    private float _startAnimTime;

    public float AnimationDuration = 1.0f;
    private float _activateTime = 2.5f;
    private float _lifetimeStart;

    private Animation _animation;
    private CircleCollider2D _collider;

    void Awake()
    {
        _animation = transform.GetComponent<Animation>();
        _collider = transform.GetComponent<CircleCollider2D>();
        _collider.enabled = false;
    }

	public void EnableAirBomb()
	{
	    _startAnimTime = Time.time;
        _lifetimeStart = 0;
        _collider.enabled = false;
	}
	
	void Update()
	{
	    // A time of zero means that stage is idle, and each stage clears its own time when it
	    // fires, so each stage runs once per EnableAirBomb call.
	    if (_startAnimTime != 0)
	    {
	        var duration = (Time.time - _startAnimTime);
	        if (duration >= _activateTime)
	        {
	            _startAnimTime = 0;
                _collider.enabled = true;
                _lifetimeStart = Time.time;
	        }
	    }

        if (_lifetimeStart != 0)
        {
            var duration = (Time.time - _lifetimeStart);
            if (duration >= 0.4f)
            {
                _animation.Stop();
                _lifetimeStart = 0;
                _collider.enabled = false;
                transform.parent.GetComponent<GameObjectPool>().Put(gameObject);
            }
        }
	}
}
