/*
 * A structure that accumulates gold over time during battle and pays it straight into the player's
 * Storage. BuildStructure seeds capacity, production and interval from the Base fields. Each
 * level-up raised by Structure.Upgrade adds the matching CapacityUpgrades and
 * GoldPruductionUpgrades entries through the subscribed handler. Update adds one production tick
 * per interval and grabs it at once, while the CurrentGoldMined setter clamps to capacity and
 * reports the first time it is reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Mine : Structure
{
	public int BaseGoldProduction = 100;
	public float BaseProductionTime = 1.0f;
	public int BaseCapacity;

	public List<int> CapacityUpgrades;
	public List<int>  GoldPruductionUpgrades;

    [HideInInspector]
    private int _currentCapacity;
    private int _currentGoldMined;
    private int _currentGoldProduction;
	// How long does it take to produce the base coins value
	private float _currentProductionTime;

    private float _lastCoinAdditionTimeStamp;
    private bool _isCapacityFilled;

    public event Action<int> CapacityFilledEvent;

    public int CurrentGoldMined
    {
        get
        {
            return _currentGoldMined;
        }
        set
        {
            // Values at or above capacity are clamped, and CapacityFilledEvent fires only on the
            // change to full. Any assignment below capacity re-arms it.
            if (value >= _currentCapacity)
            {
                _currentGoldMined = _currentCapacity;
                if (_isCapacityFilled == false)
                {
                    _isCapacityFilled = true;
                    if (CapacityFilledEvent != null)
                    {
                        CapacityFilledEvent(_currentCapacity);
                    }
                }
                
            }
            else
            {
                _isCapacityFilled = false;
                _currentGoldMined = value;
            }

           

        }
    }
    public int CurrentCapacity
    {
        get
        {
            return _currentCapacity; 
        }
    }

    protected override void Awake()
	{
		LVLUpEvent += OnMineUpgradeEventHandler;
		base.Awake();
	}

	protected override void OnDestroy()
    {
        LVLUpEvent -= OnMineUpgradeEventHandler;
		base.OnDestroy();
	}

    public override void BuildStructure()
	{
		_currentCapacity = BaseCapacity;
		_currentGoldProduction = BaseGoldProduction;
		_currentProductionTime = BaseProductionTime;
        base.BuildStructure();

	}

	protected override void DestroyStructure()
	{
		_currentCapacity = 0;
		_currentGoldProduction = 0;
		// Capacity was zeroed just before, so assigning 0 counts as full here and can raise
		// CapacityFilledEvent.
		CurrentGoldMined = 0;
        // Losing a mine during battle ends the game through GameOver(false).
        if (GameManager.Instance.State == GameManager.GameState.Battle)
        {
            GameManager.Instance.GameOver(false);
        }
        base.DestroyStructure();
	}

	public void GrabMoney()
	{
		Player.Instance.Storage.CurrentCoins += CurrentGoldMined;
		CurrentGoldMined = 0;
	}

	// Use this for initialization
	protected override void Start()
	{
		// Upgrade entries beyond MaxLVL are dropped. Having fewer than MaxLVL entries only logs an
		// error.
		if (GoldPruductionUpgrades.Count > MaxLVL)
		{
			GoldPruductionUpgrades.RemoveRange(MaxLVL, GoldPruductionUpgrades.Count - MaxLVL);
		}
		else if (GoldPruductionUpgrades.Count < MaxLVL)
		{
			Debug.LogError("Gold production upgrades setting failed.");
		}

        _lastCoinAdditionTimeStamp = Time.time;
        base.Start();
	}

	// Update is called once per frame
	protected override void Update()
	{
        if (GameManager.Instance.State == GameManager.GameState.Battle)
        {
            float delta = Time.time - _lastCoinAdditionTimeStamp;
            
            // One tick per interval, clamped by capacity: with capacity 50 and production 100, the
            // player gains 50 coins.
            if (delta >= _currentProductionTime)
            {
                CurrentGoldMined += _currentGoldProduction;
                GrabMoney();
                _lastCoinAdditionTimeStamp = Time.time;
            }
        }
        else
        {
            // Outside battle the timestamp moves forward with time, so paused or menu time does
            // not count toward the next tick.
            _lastCoinAdditionTimeStamp += Time.deltaTime;
        }

        base.Update();
	}

    private void OnMineUpgradeEventHandler(int upLVL)
    {
        if (upLVL > GoldPruductionUpgrades.Count)
        {
            Debug.LogError("Mine GPM upgrade levels not set properly.");
            return;
        }
        if (upLVL > CapacityUpgrades.Count)
        {
            Debug.LogError("Mine capacity upgrade levels not set properly.");
            return;
        }
        
        // upLVL is the new 1-based level, so level 1 adds element 0.
        _currentCapacity += CapacityUpgrades[upLVL - 1];
        _currentGoldProduction += GoldPruductionUpgrades[upLVL - 1];
    }
}
