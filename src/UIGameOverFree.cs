/*
 * Runs the game-over screen: picks the win or loss panel, reveals earned stars one at a time,
 * counts the score up and flags a new record. It also ends play from level index 2 onward.
 * SetGameOverType seeds the timers that Update advances each frame, with zero meaning idle. Once
 * the 2 s count-up finishes, Update shows the final coins and checks for a record on a win. Past
 * the end level, it then opens a store page.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGameOverFree : MonoBehaviour 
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
	private bool _isEnd = false;
	
	#region IN-GAME_METHODS
	
	public void SetGameOverType (bool isWin) 
	{
		if (isWin) 
		{
			_isWin = isWin;
			SetWinStars(0);
			// The first star appears 0.5 s after this call, and each further one 0.5 s after the
			// previous.
			_starShownTime = Time.time;
			_starsShown = 0;
			EnableNewRecord(false);
			_winStarsCount = LevelManager.Instance.StarAmount(GameManager.Instance.CurrentLVL, Player.Instance.Storage.CurrentCoins);
			Win.SetActive(true);
			Loose.SetActive(false);
		}
		else
		{
			_isWin = false;
			Win.SetActive(false);
			Loose.SetActive(true);
		}
		
		// Hides Next on the last wave set; with 5 sets, index 4 or higher hides it.
		if (GameManager.Instance.CurrentLVL >= WavesManager.Instance.Waves.Count - 1) 
		{
			NextButton.SetActive(false);
		} 
		else
		{
			NextButton.SetActive(true);
		}
		// From level index 2, Next is hidden whatever the check above decided. _isEnd then makes
		// Update open the store page when the count-up ends.
		if (GameManager.Instance.CurrentLVL >= 2) 
		{
			_isEnd = true;
			NextButton.SetActive(false);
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
					// Both star lists need at least as many entries as StarAmount can return.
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
			// Covers a win that earns zero stars: the timer is set but nothing is owed, so it is
			// cleared here.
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
				// Restarts any stopped source with this name so counting stays audible until the
				// count-up ends.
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
					// The level's score is read when the count-up ends, not when SetGameOverType
					// runs.
					if (GameManager.Instance.CurrentLVL + 1 == LevelManager.Instance.LevelData.Count || Player.Instance.Storage.CurrentCoins > LevelManager.Instance.LevelData[GameManager.Instance.CurrentLVL].Score) 
					{
						EnableNewRecord(true);
						NewRecordParticleSystem.Emit(NewRecordParticleSystem.maxParticles);
					}
				}
				if (_isEnd) 
				{
					// Runs once, in the same frame that ends the score count-up.
					Application.OpenURL ("market://details?q=pname:com.example.notewar/");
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
	/// Hides all stars, then shows the first count; count must not exceed Stars.Count.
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
	/// Eases from 0 to the current coins over 2 s, then zeroes the start time to signal the end.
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
