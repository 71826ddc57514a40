/*
 * Runs the game-over screen: picks the win or loss panel, reveals earned stars one at a time,
 * counts the score up and flags a new record. SetGameOverType must run first, because it seeds the
 * timers that Update advances each frame. Star reveal and count-up run side by side, and each
 * treats a zero time as idle. When the 2 s count-up ends, Update shows the final coins and stops
 * the counting sound. On a win it also checks for a record.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGameOver : MonoBehaviour 
{
	public GameObject Win;
	public GameObject Loose;
	public GameObject NextButton;
	public tk2dTextMesh WinScore;
	public GameObject NewRecord;
	public List<GameObject> Stars;
	public List<ParticleSystem> WinStarsParticleSystems;
	public ParticleSystem NewRecordParticleSystem;
	public tk2dTextMesh LooseScore;

	private float _starShowInterval = 0.5f;
	private int _winStarsCount = 0;
	private int _starsShown = 0;
	private float _starShownTime = 0.0f;
	private float _scoreToShow = 0.0f;
	private float _startShowingScoreTime = 0.0f;
	private bool _isWin = false;
	private bool _isScoreAnimStarted = false;
	private int _storedScore = 0;

	#region IN-GAME_METHODS

	public void SetGameOverType (bool isWin) 
	{
		if (isWin) 
		{
			_isWin = isWin;
			SetWinStars(0);
			// The star timer starts now, so the first star appears 0.5 s after this call and each
			// further one 0.5 s later.
			_starShownTime = Time.time;
			_starsShown = 0;
			EnableNewRecord(false);
			_winStarsCount = LevelManager.Instance.StarAmount(GameManager.Instance.CurrentLVL, Player.Instance.Storage.CurrentCoins);
			// Taken now: the level's stored score is overwritten with these coins right after this call.
			_storedScore = GameManager.Instance.CurrentLVL < LevelManager.Instance.LevelData.Count ? LevelManager.Instance.LevelData[GameManager.Instance.CurrentLVL].Score : 0;
			Win.SetActive(true);
			Loose.SetActive(false);
		}
		else
		{
			_isWin = false;
			Win.SetActive(false);
			Loose.SetActive(true);
		}

		// Next is hidden on the last wave set; with 5 sets, level index 4 or higher hides it.
		if (GameManager.Instance.CurrentLVL >= WavesManager.Instance.Waves.Count - 1) 
		{
            NextButton.SetActive(false);
        } 
		else
		{
			NextButton.SetActive(true);
		}

		_isScoreAnimStarted = true;
		_startShowingScoreTime = Time.time;
		_scoreToShow = 0.0f;
	}

	#endregion

	#region UNITY_API

	private void Update() 
	{
		if (_winStarsCount > _starsShown) 
		{
			if (_starShownTime != 0.0f) 
			{
				float elapsedTime = Time.time - _starShownTime;
				if (elapsedTime >= _starShowInterval) 
				{
					// Stars and WinStarsParticleSystems need at least as many entries as
					// StarAmount can return.
					Stars[_starsShown].SetActive(true);
					WinStarsParticleSystems[_starsShown].Emit(WinStarsParticleSystems[_starsShown].maxParticles);
					_starShownTime = Time.time;
					_starsShown++;
					GameSound.Instance.PlaySound(GameSound.SoundType.GameOver_ShowStar);

					if (_winStarsCount == _starsShown) 
					{
						_starShownTime = 0.0f;
					}
				}
			}
		}
		else if (_starShownTime != 0.0f) 
		{
			// Reached when no stars are owed but the timer is set, as when a win earns zero stars;
			// clearing it ends the reveal.
			_starShownTime = 0.0f;
			_winStarsCount = 0;
			_starsShown = 0;
		}

		if (_isScoreAnimStarted) 
		{
			if (_startShowingScoreTime != 0.0f) 
			{
				// Animate score count up
				_scoreToShow = (int)AnimatedScore();
				// Restarts any stopped source with this name, so the counting sound keeps playing
				// until the count-up ends.
				for (int i = 0; i < GameSound.Instance.SoundsAudioSources.Count; i++) 
				{
					if ("GameOver_CountScores" == GameSound.Instance.SoundsAudioSources[i].name && !GameSound.Instance.SoundsAudioSources[i].isPlaying) 
					{
						GameSound.Instance.SoundsAudioSources[i].Play();
					}
				}
			}
			else
			{
				// Runs once, on the frame after AnimatedScore clears its start time.
				_isScoreAnimStarted = false;
				for (int i = 0; i < GameSound.Instance.SoundsAudioSources.Count; i++) 
				{
					if ("GameOver_CountScores" == GameSound.Instance.SoundsAudioSources[i].name && GameSound.Instance.SoundsAudioSources[i].isPlaying) 
					{
						GameSound.Instance.SoundsAudioSources[i].Stop();
					}
				}
				_scoreToShow = Player.Instance.Storage.CurrentCoins;
				if (_isWin) 
				{
					// The last level always counts as a new record; otherwise the coins must be
					// higher than the level's score stored before this win.
					if (GameManager.Instance.CurrentLVL + 1 == LevelManager.Instance.LevelData.Count || Player.Instance.Storage.CurrentCoins > _storedScore) 
					{
						EnableNewRecord(true);
						NewRecordParticleSystem.Emit(NewRecordParticleSystem.maxParticles);
					}
				}
			}
		}
		WinScore.text = _scoreToShow.ToString();
		LooseScore.text = _scoreToShow.ToString();
	}

	#endregion

	#region PRIVATE_METHODS

	private void EnableNewRecord (bool isEnabled) 
	{
		NewRecord.SetActive(isEnabled);
	}

	/// <summary>
	/// Hides every star, then shows the first count of them; count must not exceed Stars.Count.
	/// </summary>
	private void SetWinStars (int count) 
	{
		for (int i = 0; i < Stars.Count; i++) 
		{
			Stars[i].SetActive(false);
		}
		for (int i = 0; i < count; i++) 
		{
			Stars[i].SetActive(true);
		}
	}

	/// <summary>
	/// Eases from 0 to the current coins over 2 s. At 2 s it zeroes the start time, and Update
	/// reads that as the end of the count-up.
	/// </summary>
	private float AnimatedScore () 
	{
		float maxScale = Player.Instance.Storage.CurrentCoins;

		float elapsedTime = Time.time - _startShowingScoreTime;

		float result = Tween.Apply(Tween.QuadEaseIn, elapsedTime, 0.0f, maxScale, 2.0f);
		if (elapsedTime >= 2.0f) 
		{
			_startShowingScoreTime = 0.0f;
		}

		return result;
	}

	#endregion
}
