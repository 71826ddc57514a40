/*
 * Animates a uniform scale between MinScale and MaxScale with a quadratic ease-in. It runs once
 * forward, then once in reverse, and stops when the reverse pass passes zero elapsed time.
 */
using UnityEngine;


public class UITweenScale : MonoBehaviour 
{
	public float MinScale;
	public float MaxScale;
	public float AnimationDuration;
	
	private float _startAnimTime;

	private int _direction = 1;

	public void StartAnimation()
	{
		_startAnimTime = Time.time;
		transform.localScale = Vector3.zero;
	}

	// Update is called once per frame
	void Update () 
	{
		if(_startAnimTime != 0)
		{
			float scale = AnimatedScale();
			transform.localScale = new Vector3(scale, scale, scale);
		}
	}
	
	
	//--------
	// Get scale
	
	private float AnimatedScale()
	{
		// On the reverse pass, elapsed time is mirrored as AnimationDuration minus the time since
		// the flip, so it counts down toward the start. When it drops below zero, _startAnimTime
		// is cleared and Update stops changing the scale.
		float max = MaxScale - MinScale;
		float totalScale = max/max;
		float elapsedTime = Time.time - _startAnimTime;

		if(_direction < 0)
			elapsedTime = AnimationDuration - elapsedTime;
		
		float newValue = Tween.Apply(Tween.QuadEaseIn, elapsedTime, MinScale, max, AnimationDuration * totalScale);

		if(elapsedTime >= AnimationDuration)
		{
			_direction *= -1;

			_startAnimTime = Time.time;
		}
		else if(elapsedTime < 0)
		{
			_startAnimTime = 0;
			_direction = 1;
		}
		
		return newValue;
	}
}
