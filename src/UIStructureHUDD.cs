/*
 * A standalone variant of the structure HUD that also handles a build button and camera zoom.
 * Update colors and fills the HP bar and keeps the repair buttons current. For an unbuilt
 * structure it shows the build button instead of repair when the camera's orthographic size is at
 * least 1. It also closes the full HUD on every frame outside battle, tutorial and pause. An HP
 * drop opens the full HUD, any other HP change falls back to the HP bar alone, and zoom changes
 * hide or restore the HUD.
 */
using UnityEngine;

public class UIStructureHUDD : MonoBehaviour
{
	[HideInInspector]
	public bool IsFullHUDShowing;

	public GameObject HPBar;
	public tk2dClippedSprite HPSpriteBG;

	public GameObject RepairButtonON;
	public GameObject RepairButtonOFF;
	public GameObject BuildButtonON;

	private tk2dUIProgressBar _hpProgressBar;
	[HideInInspector]
	public Structure Struct;


	private void Awake()
	{
		Struct = transform.parent.GetComponent<Structure>();
		if (Struct == null) {
			Debug.LogError("HUD was unable to get " + transform.parent.name + " Structure component.");
		}
		else {
			Struct.HPChangedEvent += OnHPLoweredEventHandler;
		}
	}
	private void Start ()
	{
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent += OnRestartGameEventHandler;
		Player.Instance.OnCameraZoomChangedEvent += OnCameraZoomChangedEventHandler;

		_hpProgressBar = HPBar.GetComponent<tk2dUIProgressBar>();
	}
	private void OnDestroy()
	{
		Struct.HPChangedEvent -= OnHPLoweredEventHandler;
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent -= OnRestartGameEventHandler;
		Player.Instance.OnCameraZoomChangedEvent -= OnCameraZoomChangedEventHandler;
	}

	protected virtual void Update()
	{
		if (Struct.HP > Struct.FullHP * 0.66f && HPSpriteBG.color != GameManager.Instance.HPBarFullColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarFullColor;
		}
		else if (Struct.HP > Struct.FullHP * 0.33f && Struct.HP <= Struct.FullHP * 0.66f && HPSpriteBG.color != GameManager.Instance.HPBarHalfColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarHalfColor;
		}
		else if (Struct.HP <= Struct.FullHP * 0.33f && HPSpriteBG.color != GameManager.Instance.HPBarBadColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarBadColor;
		}

		_hpProgressBar.Value = Struct.HP == 0 ? 0f : (float)Struct.HP / Struct.FullHP;

		if (IsFullHUDShowing && !transform.parent.name.ToLower().Contains("mine"))
		{
			CheckRepairPosibility();
		}

		// With the structure unbuilt, the repair buttons are hidden every frame while the build
		// button shows.
		if (!Struct.IsStructureBuilt && Player.Instance.MainCam.orthographicSize >= 1f)
		{
			if (!BuildButtonON.activeSelf)
			{
				BuildButtonON.SetActive(true);
			}

			EnableRepairButton(false);
		}
		else if (Player.Instance.MainCam.orthographicSize >= 1f && BuildButtonON.activeSelf)
		{
			BuildButtonON.SetActive(false);
		}

		// Outside these three states this runs each frame, hiding the HP bar and repair buttons
		// and clearing IsFullHUDShowing.
		if (GameManager.Instance.State != GameManager.GameState.Battle && GameManager.Instance.State != GameManager.GameState.Tutorial && GameManager.Instance.State != GameManager.GameState.Pause)
		{
			EnableFullHUD(false);
		}
	}

	public virtual void EnableFullHUD(bool isEnabled)
	{
		EnableHPBar(isEnabled);
		EnableRepairButton(isEnabled);

		IsFullHUDShowing = isEnabled;
	}
	private void EnableHPBar(bool isEnabled)
	{
		HPBar.SetActive(isEnabled);
	}
	public void EnableGameHUD()
	{
		EnableFullHUD(false);
		EnableHPBar(true);
	}
	/// <summary>
	/// Unlike the base HUD, enabling here also marks the full HUD as showing.
	/// SetRepairButtonPosibility does the same, so any repair check that switches buttons sets the
	/// flag.
	/// </summary>
	private void EnableRepairButton(bool isEnabled)
	{
		if (transform.parent.name.ToLower().Contains("mine"))
		{
			isEnabled = false;
		}
		RepairButtonON.SetActive(isEnabled);
		RepairButtonOFF.SetActive(isEnabled);

		if (isEnabled)
		{
			CheckRepairPosibility();
			IsFullHUDShowing = true;
		}
	}
	private void SetRepairButtonPosibility(bool isPosible)
	{
		RepairButtonON.SetActive(isPosible);
		RepairButtonOFF.SetActive(!isPosible);

		IsFullHUDShowing = true;
	}
	private void CheckRepairPosibility()
	{
		if (Struct.IsStructureBuilt)
		{
			// A CurrentLVL of -1 means no wave data is read and only the off button can show.
			// Otherwise, having more coins than the first wave's repair cost lights the on button.
			if (GameManager.Instance.CurrentLVL != -1 && Player.Instance.Storage.CurrentCoins > WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair)
			{
				if (!RepairButtonON.activeSelf || RepairButtonOFF.activeSelf)
				{
					SetRepairButtonPosibility(true);
					return;
				}
			}
			// Up to the repair cost, or with no level loaded, only the off button shows.
			if (GameManager.Instance.CurrentLVL == -1 || Player.Instance.Storage.CurrentCoins <= WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair)
			{
				if (RepairButtonON.activeSelf || !RepairButtonOFF.activeSelf)
				{
					SetRepairButtonPosibility(false);
				}
			}
			if (BuildButtonON.activeSelf)
			{
				BuildButtonON.SetActive(false);
			}
		}
		else
		{
			// An unbuilt structure gets the build button; EnableRepairButton(false) skips its own
			// check, so this does not recurse.
			if (!BuildButtonON.activeSelf)
			{
				BuildButtonON.SetActive(true);
				EnableRepairButton(false);
			}
		}
	}

	private void OnCameraZoomChangedEventHandler(int changedParam)
	{
		// A parameter of 0 hides the full HUD and the build button; 1 restores the HP bar alone,
		// but only during battle; other values are logged as errors.
		switch (changedParam)
		{
			case 0:
				{
					EnableFullHUD(false);
					BuildButtonON.SetActive(false);
					break;
				}
			case 1:
				{
					if (GameManager.Instance.State == GameManager.GameState.Battle)
					{
						EnableGameHUD();
					}
					break;
				}
			default:
				{
					Debug.LogError("UIStructureHUD recieved bad param.");
					break;
				}
		}
	}
	protected virtual void OnGameStateChangedEventHandler(GameManager.GameState state)
	{
		// Entering battle closes the full HUD only while the game is starting, whereas the base
		// HUD closes it on every battle entry.
		if (state == GameManager.GameState.GameOver || state == GameManager.GameState.LevelComplete || (state == GameManager.GameState.Battle && GameManager.Instance.IsGameStarting))
		{
			EnableFullHUD(false);
		}
	}
	private void OnRestartGameEventHandler()
	{
		EnableFullHUD(false);
	}
	private void OnHPLoweredEventHandler(bool isLowered)
	{
		if (isLowered)
		{
			EnableFullHUD(true);
		}
		else
		{
			EnableGameHUD();
		}
	}
}
