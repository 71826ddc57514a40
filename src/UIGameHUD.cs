/*
 * Refreshes the battle HUD's coin count and score progress each frame and pulses the coin text
 * when coins change. The coin event only starts a timer. Update then scales the text up and back
 * down through AnimatedScale, which clears the timer when the pulse ends.
 */
using UnityEngine;

public class UIGameHUD : MonoBehaviour
{
	public static UIGameHUD Instance;

	public tk2dTextMesh CoinsText;
	public tk2dTextMesh Wave;
	public tk2dTextMesh WaveCount;
	public tk2dUIProgressBar WaveProgress;
	public tk2dUIProgressBar ScoreProgress;
	public GameObject Tutorial1;
	public GameObject Tutorial2;
	public GameObject PauseButton;

	private float _startAnimTime = 0.0f;
	private int _direction = 1;
	private float _animationDuration = 0.5f;

	#region UNITY_API

	private void Awake() 
	{
		Instance = this;
	}
	private void Start() 
	{
		Player.Instance.Storage.OnCoinsUpdatedEvent += AnimateCoinsScale;
		Tutorial1.gameObject.SetActive(false);
		Tutorial2.gameObject.SetActive(false);
	}

	private void OnDestroy() 
	{
		Player.Instance.Storage.OnCoinsUpdatedEvent -= AnimateCoinsScale;
	}

	private void Update() 
	{
		CoinsText.text = Player.Instance.Storage.CurrentCoins.ToString();
		// Progress is coins over the Star3 value of the current level's first wave entry; 150 of
		// 300 gives 0.5.
		ScoreProgress.Value = (float)Player.Instance.Storage.CurrentCoins/WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Star3;
		
		if (_startAnimTime != 0.0f) 
		{
			float scale = 1.0f + AnimatedScale();
			CoinsText.transform.localScale = new Vector3(scale, scale, scale);
		}
	}

	#endregion

	#region PRIVATE_METHODS

	private void AnimateCoinsScale () 
	{
		// A pulse already running is not restarted by further coin updates.
		if (_startAnimTime == 0.0f) 
		{
			_startAnimTime = Time.time;
		}
	}

	private float AnimatedScale () 
	{
		float maxScale = 0.5f;

		float elapsedTime = Time.time - _startAnimTime;
		// On the way back, elapsed time counts down from the duration, so the extra scale eases
		// back toward 0. Going below zero ends the pulse and resets the direction, giving roughly
		// 1 to 1.5 and back in about 1 s.
		if (_direction < 0) 
		{
			elapsedTime = _animationDuration - elapsedTime;
		}

		float result = Tween.Apply(Tween.QuadEaseIn, elapsedTime, 0.0f, maxScale, _animationDuration);
		if (elapsedTime >= _animationDuration) 
		{
			_direction *= -1;
			_startAnimTime = Time.time;
		}
		else if (elapsedTime < 0.0f) 
		{
			_startAnimTime = 0.0f;
			_direction = 1;
		}

		return result;
	}

	#endregion
}
