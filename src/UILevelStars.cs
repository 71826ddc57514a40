/*
 * Shows a level-select button's star rating and finished look from saved level data. Start reads
 * the level number from the object's name and sorts its children by name into stars, a done
 * marker, a text label and a ring sprite. The display is drawn then and redrawn whenever the game
 * enters level selection. SetStars turns the saved count into a shown count, which
 * SetStarsEnabledState applies.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILevelStars : MonoBehaviour
{
	private int _levelIndex = -1;

	private List<GameObject> _ownedStars = new List<GameObject>();
	private GameObject _levelDone;
	private tk2dTextMesh _levelIndexText;
	private tk2dSprite _levelRingSprite;


	#region LIFECYCLE
	private void Start()
	{
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;

		// The object name must be the 1-based level number, since SetStars reads LevelData at
		// _levelIndex - 1.
		int.TryParse(transform.name, out _levelIndex);
		if (_levelIndex < 0) Debug.LogError("Level index parsed incorrectly at " + transform.name);

		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);

			// Matching is case-insensitive and runs in this order, so any child name containing 1,
			// 2 or 3 is taken as a star before the done, text or sprite checks. The star object is
			// that child's first child, and stars are added, and later lit, in hierarchy order.
			if (child.name.ToLower().Contains("1"))
			{
				_ownedStars.Add(child.GetChild(0).gameObject);
			}
			else if (child.name.ToLower().Contains("2"))
			{
				_ownedStars.Add(child.GetChild(0).gameObject);
			}
			else if (child.name.ToLower().Contains("3"))
			{
				_ownedStars.Add(child.GetChild(0).gameObject);
			}
			else if (child.name.ToLower().Contains("done"))
			{
				_levelDone = child.gameObject;
			}
			else if (child.name.ToLower().Contains("text"))
			{
				_levelIndexText = child.GetComponent<tk2dTextMesh>();
			}
			else if (child.name.ToLower().Contains("sprite"))
			{
				_levelRingSprite = child.GetComponent<tk2dSprite>();
			}
		}

		SetStars();
	}
	private void OnDestroy()
	{
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
	}
	#endregion

	#region METHODS
	private void SetStars()
	{
		// Levels beyond the saved data show no stars, and saved counts above 3 are capped at 3.
		if (_levelIndex <= LevelManager.Instance.LevelData.Count)
		{
			switch (LevelManager.Instance.LevelData[_levelIndex - 1].Stars)
			{
				case 0:
					SetStarsEnabledState(0);
					break;
				case 1:
					SetStarsEnabledState(1);
					break;
				case 2:
					SetStarsEnabledState(2);
					break;
				case 3:
					SetStarsEnabledState(3);
					break;
				default:
					SetStarsEnabledState(3);
					break;
			}
		}
		else
		{
			SetStarsEnabledState(0);
		}
	}
	private void SetStarsEnabledState(int ownedStarsCount)
	{
		_ownedStars.ForEach(x => { x.SetActive(false); });

		for (int i = 0; i < ownedStarsCount; i++)
		{
			_ownedStars[i].SetActive(true);
		}

		if (ownedStarsCount == 0)
		{
			_levelDone.SetActive(false);
			_levelIndexText.color = GameManager.Instance.LevelNotFinishedColor;
			_levelRingSprite.color = GameManager.Instance.LevelNotFinishedColor;
		}
		else
		{
			_levelDone.SetActive(true);
			_levelIndexText.color = GameManager.Instance.LevelFinishedColor;
			_levelRingSprite.color = GameManager.Instance.LevelFinishedColor;
		}

		// The first level after the saved data overrides the zero-star look with the free color
		// and a hidden done marker; for example, level 5 when LevelData holds 4 entries.
		if (_levelIndex - 1 == LevelManager.Instance.LevelData.Count)
		{
			_levelDone.SetActive(false);
			_levelIndexText.color = GameManager.Instance.LevelFreeColor;
			_levelRingSprite.color = GameManager.Instance.LevelFreeColor;
		}
	}
	#endregion

	#region EVENT HANDLERS
	private void OnGameStateChangedEventHandler(GameManager.GameState state)
	{
		if (state == GameManager.GameState.SelectLevel) {
			SetStars();
		}
	}
	#endregion
}
