/*
 * Base behaviour for a buildable, damageable and upgradable structure, driven by GameManager state
 * changes. Building takes its HP from the current level and wave in WavesManager. Damage lowers HP
 * and swaps between the main, damaged and destroyed models, while Repair and Upgrade spend coins
 * from the player's Storage. Start hides the object and subscribes to state changes. Entering
 * Battle at game start builds the structures marked IsBuiltAtStartup and shows the object, while
 * SelectLevel resets everything through DestroyStructure. Subclasses hook in through the virtual
 * lifecycle methods and the protected LVLUpEvent, which is raised with the new level after a paid
 * upgrade.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Structure : MonoBehaviour
{

    [HideInInspector]
	public int LVL;
	public int BaseHP;
	[HideInInspector]
	public int MaxLVL;
	public float BuildPriceMultiplier;
    public bool IsBuiltAtStartup;

    public Transform MainStructure;
    public Transform DestroyedStructure;

	// List of upgrades: Cost, Increased HP and its according model
	public List<int> UpgradeStructureHP;
	public List<int> UpgradePrices;


	public List<Transform> DamageTransforms;
	public List<Transform> UpgradeTransforms;

	// Current hp and HUD
	private int _hp;
	protected bool _isFullyUpgraded;
	[HideInInspector]
	public UIStructureHUDD HUD;
    public Transform HitPoint;
	private bool _isStructureBuilt = true;

	protected event Action<int> LVLUpEvent;

	// Event and event handler for HP changes
	public event Action<bool> HPChangedEvent;
	
	public int HP
	{
		get { return _hp; }
		set
		{
			// Caps HP at BaseHP but sets no lower bound, so damage can drive it below zero.
			if (value >= BaseHP)
			{
				_hp = BaseHP;
			}
			else
			{
				_hp = value;
			}
 
		}
	}

	public int FullHP
	{
		get
		{ if (IsStructureBuilt) return BaseHP;
		// While the structure is unbuilt this is the build target: BaseHP 200 with
		// BuildPriceMultiplier 1.5 gives 300, truncated to int.
		return (int)(BaseHP*BuildPriceMultiplier); }
	}

	public bool IsStructureBuilt
	{
		get { return _isStructureBuilt; }
		set
		{
			// Either value swaps the models, showing MainStructure when built and
			// DestroyedStructure otherwise.
			_isStructureBuilt = value;
			if (value == false)
			{
				SetStructureBuiltState(value);
			}
			else
			{
				SetStructureBuiltState(value);
			}
		}
	}

    public virtual void Repair()
    {
        if (IsStructureBuilt)
        {

            // The cost is the missing HP divided by the Repair value of the current level's first
            // wave: missing 180 with Repair 2 costs 90 coins.
            int repair = (int)((FullHP - HP) / WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair); 

            if (Player.Instance.Storage.CurrentCoins >= repair)
            {
                HP = FullHP;
                Player.Instance.Storage.CurrentCoins -= repair;
                GameSound.Instance.PlaySound(GameSound.SoundType.Building_Repair);

                SetActiveDamage(HP);

                //if structure needed repair
                if (HPChangedEvent != null)
                {
                    HPChangedEvent(false);
                }
            }
            else if (Player.Instance.Storage.CurrentCoins < repair)
            {
                // Without enough coins, all coins are spent for coins times Repair HP, so 50 coins
                // at Repair 2 restore 100. The HP setter caps the result at BaseHP.
                var availableCoins = Player.Instance.Storage.CurrentCoins;
                HP += (int)(availableCoins * WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair);
                Player.Instance.Storage.CurrentCoins = 0;
                GameSound.Instance.PlaySound(GameSound.SoundType.Building_Repair); 

                // HPChangedEvent carries whether the structure is still at or below 0.66 of FullHP
                // after the repair.
                if (HP > FullHP * 0.66f)
                {
                    SetActiveDamage(HP);

                    //if structure needed repair
                    if (HPChangedEvent != null)
                    {
                            HPChangedEvent(false);
                    }
                }
                else if (HP <= FullHP * 0.66f)
                {
                    SetActiveDamage(HP);

                    //if structure needed repair
                    if (HPChangedEvent != null)
                        {
                                HPChangedEvent(true);
                        }
                }
            }

        }
        else
        {
            // An unbuilt structure is rebuilt for BaseHP times BuildPriceMultiplier divided by
            // Repair, and only when the player has a non-zero balance that covers it.
            int repair = (int)(BaseHP * BuildPriceMultiplier / WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][0].Repair); 
            if (Player.Instance.Storage.CurrentCoins != 0 && Player.Instance.Storage.CurrentCoins >= repair)
            {
                // BuildStructure recomputes BaseHP from the current wave, so the price was taken
                // from the previous BaseHP.
                BuildStructure();
                Debug.Log("BUILD for " + repair + " you have " + Player.Instance.Storage.CurrentCoins);
                Player.Instance.Storage.CurrentCoins -= repair;
                GameSound.Instance.PlaySound(GameSound.SoundType.Building_Build);
            }
            
        }
    }

	public virtual void Upgrade()
	{
        // LVL is raised first so that LVL - 1 indexes the level being bought: from level 0,
        // UpgradePrices[0] is checked. Past MaxLVL the level is clamped and the structure is
        // marked fully upgraded.
        LVL++;
        if (LVL > MaxLVL)
        {
            LVL = MaxLVL;
            _isFullyUpgraded = true;
        }

        if (_isFullyUpgraded)
		{
			return;
		}
		if (UpgradePrices[LVL - 1] <= Player.Instance.Storage.CurrentCoins)
		{
			ChangeUpgradeState(LVL);
			// The upgrade raises the HP cap as well, so it adds HP at full health too.
			BaseHP += UpgradeStructureHP[LVL - 1];
			HP += UpgradeStructureHP[LVL - 1];
			Player.Instance.Storage.CurrentCoins -= UpgradePrices[LVL - 1];

         
			if (LVLUpEvent != null)
			{
				LVLUpEvent(LVL);
			}
          
		}
		else
		{		 
			// The purchase failed, so the level returns to its previous value.
			LVL--;
		}
	}

	public virtual void BuildStructure()
	{
		// Any structure whose name contains mine, ignoring case, gets the wave's TowerHP scaled by
		// Player.MineHPMultiplier.
		if (transform.name.ToLower().Contains("mine"))
		{
			BaseHP = (int)(WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][WavesManager.Instance.CurrentWaveIndex].TowerHP * Player.Instance.MineHPMultiplier);
		}
		else
		{
            
            BaseHP = (int)WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][WavesManager.Instance.CurrentWaveIndex].TowerHP;
		}
        HP = BaseHP;
        IsStructureBuilt = true;
		// Both calls use -1, which hides every damage and upgrade model, so a rebuilt structure
		// loses its upgrade model.
		ChangeDamageState();
		ChangeUpgradeState();
	}

	/// <summary>
	/// Enable Transform with structure in certian DamageState
	/// </summary>
	/// <param name="hp">Structures HP</param>
	private void SetActiveDamage(int hp)
	{
		// Thresholds for FullHP 300: HP of 198 or more shows the healthy model, HP above 99 up to
		// 198 shows the first damage model, and positive HP below 99 shows the second.
		if (hp >= FullHP * 0.66f)
		{
			// An upgrade model that is showing stays in place of the main one.
			MainStructure.gameObject.SetActive(!UpgradeTransforms.Exists(t => t.gameObject.activeSelf));
			foreach (Transform transformm in DamageTransforms)
			{
				transformm.gameObject.SetActive(false);
			}       
		}
		else if (hp > FullHP * 0.33f && hp <= FullHP * 0.66f)
		{
			EnableDamageTransform(0);
		}
		else if (hp > 0 && hp != FullHP * 0.33f)
		{
			EnableDamageTransform(1);
		}
	}

	/// <summary>
	/// Changes the damage state.
	/// </summary>
	/// <param name="enableIndex">Enable index; any number other than -1 is the transform of the damage model that will be enabled. -1 is full health model.</param>
	private void ChangeDamageState(int enableIndex = -1)
	{
		//Deactivate all the stuff because upgrade structure brings new state
		if (enableIndex == -1)
		{
			// The callers shown pass no argument, so only this loop runs here.
			foreach (Transform transformm in DamageTransforms)
			{
				transformm.gameObject.SetActive(false);
			}
		}
		else if (enableIndex <= DamageTransforms.Count)
		{
			for (int i = 0; i < enableIndex; i++)
			{
                //Switching Damaged on and off
				if (i != enableIndex)
				{
					DamageTransforms[i].gameObject.SetActive(false);
				}
				else
				{
					DamageTransforms[i - 1].gameObject.SetActive(true);
				}
			}
		}
		else
		{
			Debug.LogError("Damage transforms count error.");
		}
	}

	// Enables respective upgrade model
	private void ChangeUpgradeState(int enableIndex = -1)
	{
		//Deactivate all the stuff because upgrade structure brings new state
		if (enableIndex == -1)
		{
			foreach (Transform transformm in UpgradeTransforms)
			{
				transformm.gameObject.SetActive(false);
			}
		}
		else if (enableIndex <= UpgradeTransforms.Count)
		{
			// enableIndex is a 1-based level: level 2 shows UpgradeTransforms[1] and hides the
			// main model and every other upgrade model.
			MainStructure.gameObject.SetActive(false);

			for (int i = 0; i < UpgradeTransforms.Count; i++)
			{
				if (i == enableIndex - 1)
				{
					UpgradeTransforms[i].gameObject.SetActive(true);
				}
				else
				{
					UpgradeTransforms[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			Debug.LogError("Upgrade transforms count error.");
		}
	}

    private void EnableDamageTransform(int index) {
        MainStructure.gameObject.SetActive(false);
        // Plays on every call, so each hit or partial repair that lands in a damaged band plays
        // Building_Damage.
        GameSound.Instance.PlaySound(GameSound.SoundType.Building_Damage);
        for (int i = 0; i < DamageTransforms.Count; i++) {
            if (i != index) {
                DamageTransforms[i].gameObject.SetActive(false);
                }
            else {
                DamageTransforms[i].gameObject.SetActive(true);
                }
        }
    }

    private void SetStructureBuiltState(bool isStructBuilt) {
        MainStructure.gameObject.SetActive(isStructBuilt);
        DestroyedStructure.gameObject.SetActive(isStructBuilt == false);
    }

	protected virtual void DestroyStructure()
	{    
		HP = 0;
		LVL = 0;
		_isFullyUpgraded = false;
		ChangeDamageState();
		ChangeUpgradeState();
        // Counted only when the structure was built, so resetting a structure that is already
        // destroyed, for example on SelectLevel, is not counted again.
        if (IsStructureBuilt)
        {
            StatisticsManager.Instance.StatisticsData.StructuresLost++;
        }      
        IsStructureBuilt = false;
        if (GameManager.Instance.State == GameManager.GameState.Battle)
        {
            GameSound.Instance.PlaySound(GameSound.SoundType.Building_Dead);
        }
    }

	public virtual void DamageStructure(int hp)
	{
		HP -= hp;
	
		SetActiveDamage(HP);
		if (HP <= FullHP*0.66f && HP > 0)
		{
			if (HPChangedEvent != null)
			{
				HPChangedEvent(true);
			}
		}
		else if (HP <= 0)
		{
            DestroyStructure();
		}

		// Damage statistics are recorded only for hits the structure survives. The wave record
		// also needs valid level and wave indices.
		if (HP > 0)
		{
			StatisticsManager.Instance.StatisticsData.OverallDamage += hp;
			if (GameManager.Instance.CurrentLVL > -1 & WavesManager.Instance.CurrentWaveIndex > -1)
			{
				WavesManager.Instance.Waves[
					GameManager.Instance.CurrentLVL][
					WavesManager.Instance.CurrentWaveIndex].Damage += hp;
			}
		}
		// Tutorial 2 is shown once, on the first hit during level 0's wave index 1, a second after
		// that hit.
		if (GameManager.Instance.State == GameManager.GameState.Battle && GameManager.Instance.CurrentLVL == 0 &&
		    WavesManager.Instance.CurrentWaveIndex == 1 && GameManager.Instance.IsTutor2Shown == false)
		{
			GameManager.Instance.IsTutor2Shown = true;
			StartCoroutine(EnableTutorial2());
		}
	}

    private IEnumerator EnableTutorial2()
    {
        yield return new WaitForSeconds(1.0f);
        GameManager.Instance.EnableTutorial(2);
    }

	// Use this for initialization
	protected virtual void Awake()
	{
		HUD = transform.GetComponentInChildren<UIStructureHUDD>();
		if (HUD == null)
		{
			Debug.Log(transform.name + " HUD not found.");
		}
	}

	protected virtual void Start()
	{
		// Structures stay inactive until the state changes to Battle, which reactivates them.
		gameObject.SetActive(false);
		GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
		// Entries past MaxLVL are removed when there are more than MaxLVL upgrade entries.
		if ((UpgradeStructureHP.Count > MaxLVL))
		{
            // The price list is trimmed by the same length test, so it also needs at least MaxLVL
            // entries.
            UpgradePrices.RemoveRange(MaxLVL, UpgradePrices.Count - MaxLVL);
            UpgradeStructureHP.RemoveRange(MaxLVL, UpgradeStructureHP.Count - MaxLVL);
		}
    
	}
    
	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
		GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
	}

	private void OnGameStateChangedEventHandler(GameManager.GameState newState)
	{
		switch (newState)
		{
	
			case GameManager.GameState.MainMenu:
				{
                    gameObject.SetActive(false);
					break;
				}
			case GameManager.GameState.SelectLevel:
				{
                    // Leaving for level selection resets HP, level and models.
                    DestroyStructure();
					break;
				}
			case GameManager.GameState.Battle:
				{
					// Structures are built or have their models refreshed only while
					// IsGameStarting is set. Otherwise Battle just reactivates the object.
					if (GameManager.Instance.IsGameStarting)
					{
					    if (IsBuiltAtStartup)
					    {
					        BuildStructure();
					    }
					    else
					    {
					        SetActiveDamage(100500);
					    }
						
					}
                    gameObject.SetActive(true);
					break;
				}
			case GameManager.GameState.GameOver:
				{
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
					Debug.Log("Unknown game state for Structure eventHandler");
					break;
				}
		}
	}
}
