/*
 * Shows a row of wave markers for the current level and ticks them off during battle. SetWaves
 * shows one marker per wave in the level and hides the rest. It marks waves before the current one
 * finished, with a visible child and the finished color. In battle, Update either runs that setup
 * once or compares CurrentWaveIndex with _prevWaveIndex to finish the wave just left and paint the
 * current one in the free color. Leaving for the menus or game over clears _isLVLSet, so the next
 * battle rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIWaves : MonoBehaviour
{
	public List<Transform> WaveNumbers;

	private int _prevWaveIndex;
	private int _currentWaveIndex;
	private int _totalLevelWaves;
	private bool _isLVLSet;


	#region LIFECYCLE
	private void Start()
	{
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
	}
	private void OnDestroy()
	{
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
	}

	private void Update()
	{
		if (GameManager.Instance.State == GameManager.GameState.Battle)
		{
			if (_isLVLSet)
			{
				// When the index rises, for example from 1 to 2, marker 1 is finished and 2
				// becomes the new previous index; on later frames the equal branch colors marker
				// 2.
				if (WavesManager.Instance.CurrentWaveIndex > _prevWaveIndex && WavesManager.Instance.CurrentWaveIndex > 0)
				{
					WaveNumbers[WavesManager.Instance.CurrentWaveIndex - 1].transform.GetChild(0).gameObject.SetActive(true);
					WaveNumbers[WavesManager.Instance.CurrentWaveIndex - 1].GetComponent<tk2dTextMesh>().color = GameManager.Instance.LevelFinishedColor;
					_prevWaveIndex = WavesManager.Instance.CurrentWaveIndex;
				}
				else if (WavesManager.Instance.CurrentWaveIndex == _prevWaveIndex && WavesManager.Instance.CurrentWaveIndex >= 0) {
					tk2dTextMesh meshEl = WaveNumbers[WavesManager.Instance.CurrentWaveIndex].GetComponent<tk2dTextMesh>();
					if (meshEl.color != GameManager.Instance.LevelFreeColor) {
						meshEl.color = GameManager.Instance.LevelFreeColor;
					}
				}
				else if (WavesManager.Instance.CurrentWaveIndex > _prevWaveIndex && WavesManager.Instance.CurrentWaveIndex == 0) {
					_prevWaveIndex = WavesManager.Instance.CurrentWaveIndex;
				}
			}
			else
			{
				SetWaves();
				_isLVLSet = true;
			}
		}
	}
	#endregion

	#region METHODS
	private void SetWaves()
	{
		// Update indexes WaveNumbers by the wave index, so the list needs a marker for every wave
		// of the level.
		_totalLevelWaves = WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL].Count;
		_currentWaveIndex = WavesManager.Instance.CurrentWaveIndex;
		_prevWaveIndex = _currentWaveIndex;

		for (int i = 0; i < WaveNumbers.Count; i++)
		{
			if (i >= _totalLevelWaves)
			{
				WaveNumbers[i].gameObject.SetActive(false);
			}
			else
			{
				WaveNumbers[i].gameObject.SetActive(true);

				if (i < _currentWaveIndex)
				{
					WaveNumbers[i].transform.GetChild(0).gameObject.SetActive(true);
					WaveNumbers[i].GetComponent<tk2dTextMesh>().color = GameManager.Instance.LevelFinishedColor;
				}
				else
				{
					WaveNumbers[i].transform.GetChild(0).gameObject.SetActive(false);
					WaveNumbers[i].GetComponent<tk2dTextMesh>().color = GameManager.Instance.LevelNotFinishedColor;
				}
			}
		}

		_isLVLSet = true;
	}
	#endregion

	#region EVENT HANDLERS
	private void OnGameStateChangedEventHandler(GameManager.GameState newState)
	{
		switch (newState)
		{
			case GameManager.GameState.MainMenu:
				{
					_isLVLSet = false;
					break;
				}
			case GameManager.GameState.SelectLevel:
				{
					_isLVLSet = false;
					break;
				}
			case GameManager.GameState.Battle:
				{
					SetWaves();
					break;
				}
			case GameManager.GameState.GameOver:
				{
					_isLVLSet = false;
					break;
				}
			case GameManager.GameState.Pause:
				{
					break;
				}
			case GameManager.GameState.Tutorial:
				{
					break;
				}
			default:
				{
					Debug.Log("Unknown game state for UIStates eventHandler");
					break;
				}
		}
	}
	#endregion
}
