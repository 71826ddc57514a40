/*
 * Drives the HUD shown over a structure: its hit point texts, progress bar and colored background,
 * and repair buttons that switch between an on and an off look by whether the player can pay. The
 * HUD must be a child of the object holding the Structure. Awake links to its hit point event,
 * Start links to game state and restart events, and Update refreshes the bar and repair state
 * every frame. A parent whose name contains "mine" never shows repair buttons. Subclasses extend
 * EnableFullHUD and Update to add their own buttons.
 */
using UnityEngine;

public class UIStructureHUD : MonoBehaviour
{
	[HideInInspector]
	public bool IsFullHUDShowing;

	public tk2dTextMesh HP;
	public tk2dTextMesh FullHP;
	public tk2dTextMesh FullRepairCostON;
	public tk2dTextMesh FullRepairCostOFF;

	public tk2dClippedSprite HPSpriteBG;

	public tk2dUIProgressBar HPProgress;

	public GameObject HPBar;

	public GameObject RepairButtonON;
	public GameObject RepairButtonOFF;
	public GameObject BuildButtonON;

	/// <summary>
	/// Stays true after the full HUD closes if a hit point drop opened the repair buttons, so
	/// Update keeps their on/off choice current.
	/// </summary>
	private bool _isRepairShowing;

	private tk2dUIProgressBar _hpProgressBar;
	protected Structure _struct;


	protected virtual void Awake()
	{
		_struct = transform.parent.GetComponent<Structure>();
		if (_struct == null) {
			Debug.LogError("HUD was unable to get " + transform.parent.name + " Structure component.");
		}
		else {
			_struct.HPChangedEvent += OnHPLoweredEventHandler;
		}
	}
	private void Start ()
	{
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent += OnRestartGameEventHandler;

		_hpProgressBar = HPBar.GetComponent<tk2dUIProgressBar>();
	}
	private void OnDestroy()
	{
		_struct.HPChangedEvent -= OnHPLoweredEventHandler;

		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
		GameManager.Instance.OnRestartGameEvent -= OnRestartGameEventHandler;
	}

	protected virtual void Update()
	{
		HP.text = _struct.HP.ToString();
		FullHP.text = _struct.FullHP.ToString();

		// A zero HP gives an empty bar without dividing; otherwise, for example, 30 of 120 fills a
		// quarter.
		_hpProgressBar.Value = _struct.HP == 0 ? 0f : (float)_struct.HP / _struct.FullHP;

		// Colors follow thirds of full HP and are set only when different. With 120 full, 80 is
		// above 79.2 and gets the full color, while 30 is at most 39.6 and gets the bad one.
		if (_struct.HP > _struct.FullHP * 0.66f && HPSpriteBG.color != GameManager.Instance.HPBarFullColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarFullColor;
		}
		else if (_struct.HP > _struct.FullHP * 0.33f && _struct.HP <= _struct.FullHP * 0.66f && HPSpriteBG.color != GameManager.Instance.HPBarHalfColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarHalfColor;

		}
		else if (_struct.HP <= _struct.FullHP * 0.33f && HPSpriteBG.color != GameManager.Instance.HPBarBadColor)
		{
			HPSpriteBG.color = GameManager.Instance.HPBarBadColor;
		}

		if (IsFullHUDShowing && !transform.parent.name.ToLower().Contains("mine"))
		{
			CheckRepairPosibility();
			EnableRepairButton(true);
		}

		if (_isRepairShowing && !IsFullHUDShowing && !transform.parent.name.ToLower().Contains("mine"))
		{
			CheckRepairPosibility();
		}
	}

	public virtual void EnableFullHUD(bool isEnabled)
	{
		EnableHPBar(isEnabled);
		EnableRepairButton(isEnabled);
		EnableUpgradeButton(isEnabled);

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
	/// Both buttons are switched on first, so the check that follows always sees a mismatch and
	/// leaves exactly one of them showing.
	/// </summary>
	private void EnableRepairButton(bool isEnabled)
	{
		if (transform.parent.name.ToLower().Contains("mine")) {
			isEnabled = false;
		}
		RepairButtonON.SetActive(isEnabled);
		RepairButtonOFF.SetActive(isEnabled);
		_isRepairShowing = isEnabled;

		if (isEnabled)
			CheckRepairPosibility();
	}
	private void SetRepairButtonPosibility(bool isPosible)
	{
		RepairButtonON.SetActive(isPosible);
		RepairButtonOFF.SetActive(!isPosible);
	}
	private void CheckRepairPosibility()
	{
		// Compares against the repair cost of the current level's first wave and needs strictly
		// more coins: with a cost of 50, 51 coins lights the on button.
		if (Player.Instance.Storage.CurrentCoins > WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair)
		{
			if (!RepairButtonON.activeSelf || RepairButtonOFF.activeSelf)
			{
				SetRepairButtonPosibility(true);
				return;
			}
		}
		// Up to the repair cost only the off button shows.
		if (Player.Instance.Storage.CurrentCoins <= WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair)
		{
			if (RepairButtonON.activeSelf || !RepairButtonOFF.activeSelf)
			{
				SetRepairButtonPosibility(false);
			}
		}
	}
	private void EnableUpgradeButton(bool isEnabled)
	{
		isEnabled = false;

		if (isEnabled)
			CheckUpgradePosibiblity();
	}
	private void SetUpgradeButtonPosibility(bool isPosible)
	{
	}
	private void CheckUpgradePosibiblity()
	{
	}

	protected virtual void OnGameStateChangedEventHandler(GameManager.GameState state)
	{
		if (state == GameManager.GameState.GameOver || state == GameManager.GameState.LevelComplete || state == GameManager.GameState.Battle)
		{
			EnableFullHUD(false);
		}
	}
	private void OnRestartGameEventHandler()
	{
		EnableFullHUD(false);
	}
	/// <summary>
	/// A drop in HP shows the repair buttons; any other change hides them.
	/// </summary>
	private void OnHPLoweredEventHandler(bool isLowered)
	{
		if (isLowered)
		{
			EnableRepairButton(true);
		}
		else
		{
			EnableRepairButton(false);
		}
	}
}
