using UnityEngine;

public class Armory : Structure
{

	// Upgrade deltas for damage and HP parameters
	public int UpgradeStructuresHPDelta;
	public int UpgradeStructuresHPCostDelta;
	public int UpgradeTowersDamageDelta;
	public int UpgradeTowersDamageCostDelta;

	// Upgrades levels
	[HideInInspector]
	public int TowerDamageUpgradeLVL;
	[HideInInspector]
	public int StructuresHPUpgradeLVL;
	
	// Current additional damage and hp applied to all structures.
	public int TowersAdditionalDamage;
	public int StructuresAdditionalHP;

    private UIArmoryHUD ArmoryHUD;

	// Use this for initialization
	protected override void Awake()
	{
        ArmoryHUD = transform.GetComponentInChildren<UIArmoryHUD>();
        if (ArmoryHUD == null)
        {
            Debug.Log("Armory HUD not found.");
        }
		base.Awake();
	}

	protected override void OnDestroy()
	{       
		base.OnDestroy();
	}

	protected override void DestroyStructure()
	{
		base.DestroyStructure();
        // The global upgrades are lost together with the armoury.
        TowersAdditionalDamage = 0;
		StructuresAdditionalHP = 0;
		TowerDamageUpgradeLVL = 0;
		StructuresHPUpgradeLVL = 0;
 
	}
     
	public override void BuildStructure()
	{
 
		base.BuildStructure();
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
	}

	// Update is called once per frame
	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Upgrades the towers damage.
	/// </summary>
	public void UpgradeTowersDamage()
	{
        // Each level costs more: with a cost delta of 50, level 0 costs 50 and level 2 costs 150.
        int towerPrice = UpgradeTowersDamageCostDelta * (TowerDamageUpgradeLVL + 1);

        if (Player.Instance.Storage.CurrentCoins < towerPrice)
        {
            return;
        }

        // The level and the bonus change only after the coin check passes; with too few coins
        // nothing changes.
        TowerDamageUpgradeLVL++;            
        Player.Instance.Storage.CurrentCoins -= towerPrice;
        TowersAdditionalDamage += UpgradeTowersDamageDelta;
	}

	/// <summary>
	/// Upgrades all structures HP.
	/// </summary>
	public void UpgradeAllStructuresHP()
	{
        
        // Same pricing as the damage upgrade: delta times the next level number.
        int structurePrice = UpgradeStructuresHPCostDelta * (StructuresHPUpgradeLVL + 1);

        if (Player.Instance.Storage.CurrentCoins < structurePrice)
        {
            return;
        }

        StructuresHPUpgradeLVL++;            
        Player.Instance.Storage.CurrentCoins -= structurePrice;
        StructuresAdditionalHP += UpgradeStructuresHPDelta;
	}
}
