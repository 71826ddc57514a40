/*
 * Plays level 1 with both tutorials marked as shown, and checks what structures do. Taps open and
 * close their full HUD, and damage swaps models and HP bar colours. Repair and build spend coins,
 * the mine yields gold up to a cap, zoom hides HUDs, and upgrades stop at MaxLVL. Several tests
 * zero the mine's BaseGoldProduction and call its BuildStructure before setting coins, then assert
 * exact coin counts.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StructureTests
{
    /// <summary>
    /// Looks a structure up by GameObject name in AllStructures; First throws if no structure has
    /// that name.
    /// </summary>
    static Structure Structure(string name) => GameManager.Instance.AllStructures.First(s => s.name == name);

    /// <summary>
    /// The invariant culture keeps the decimal point a dot in the tap command whatever the
    /// machine's locale.
    /// </summary>
    static void Tap(Vector3 p) => TestScene.Run(string.Format(CultureInfo.InvariantCulture, "tap {0} {1}", p.x, p.y));

    /// <summary>Level 1 once its first wave is on the field, with no tutorials.</summary>
    static void Battle()
    {
        TestScene.Start();
        TestScene.StartLevel(1, false);
    }

    [Fact]
    public void ATapOpensAndClosesAStructuresFullHUDAndTheGroundClosesTheOthers()
    {
        Battle();
        var totem = Structure("Totem");
        var tower = Structure("TopLeftTower");
        Tap(totem.transform.position);
        Assert.True(totem.HUD.IsFullHUDShowing);
        Assert.True(totem.HUD.RepairButtonON.activeSelf);
        Assert.False(totem.HUD.RepairButtonOFF.activeSelf);
        // Tapping a second structure opens its HUD and closes the first, whose HP bar stays
        // visible.
        Tap(tower.transform.position);
        Assert.True(tower.HUD.IsFullHUDShowing);
        Assert.False(totem.HUD.IsFullHUDShowing);
        Assert.True(totem.HUD.HPBar.activeSelf);

        Tap(tower.transform.position);
        Assert.False(tower.HUD.IsFullHUDShowing);
        Assert.False(tower.HUD.RepairButtonON.activeSelf);

        // With no coins, the totem's HUD shows the off repair button instead of the on one; a tap
        // on bare ground at (-3, 0) closes it.
        Player.Instance.Storage.CurrentCoins = 0;
        Player.Instance.Mine.BaseGoldProduction = 0;
        Player.Instance.Mine.BuildStructure();
        Tap(totem.transform.position);
        Assert.True(totem.HUD.RepairButtonOFF.activeSelf);
        Assert.False(totem.HUD.RepairButtonON.activeSelf);
        Tap(new Vector3(-3, 0, 0));
        Assert.False(totem.HUD.IsFullHUDShowing);

        // The same through a touch.
        var point = Camera.main.WorldToScreenPoint(tower.transform.position);
        Input.AddTouch(new Touch { position = point, phase = TouchPhase.Began });
        Engine.Step();
        Assert.True(tower.HUD.IsFullHUDShowing);
        // A touch that the device also reports as a click toggles once.
        Input.AddTouch(new Touch { position = point, phase = TouchPhase.Began });
        Input.PressMouse(point);
        Engine.Step();
        Input.ReleaseMouse(point);
        Engine.Step();
        Assert.False(tower.HUD.IsFullHUDShowing);
    }

    [Fact]
    public void DamageShowsTheModelsTheColoursAndTheRepairButtons()
    {
        Battle();
        var tower = Structure("TopLeftTower");
        // The tower has 200 HP. 60 damage leaves 140, with the whole model and the full colour. 40
        // more leaves 100, which shows the first damaged model and the half colour and opens the
        // HUD with repair on. 50 more leaves 50, with the second damaged model and the bad colour.
        tower.DamageStructure(60);
        Engine.Step();
        Assert.True(tower.MainStructure.gameObject.activeSelf);
        Assert.False(tower.HUD.IsFullHUDShowing);
        Assert.Equal(GameManager.Instance.HPBarFullColor, tower.HUD.HPSpriteBG.color);

        tower.DamageStructure(40);
        Engine.Step();
        Assert.False(tower.MainStructure.gameObject.activeSelf);
        Assert.True(tower.DamageTransforms[0].gameObject.activeSelf);
        Assert.Equal(GameManager.Instance.HPBarHalfColor, tower.HUD.HPSpriteBG.color);
        Assert.True(tower.HUD.IsFullHUDShowing);
        Assert.True(tower.HUD.RepairButtonON.activeSelf);

        tower.DamageStructure(50);
        Engine.Step();
        Assert.True(tower.DamageTransforms[1].gameObject.activeSelf);
        Assert.False(tower.DamageTransforms[0].gameObject.activeSelf);
        Assert.Equal(GameManager.Instance.HPBarBadColor, tower.HUD.HPSpriteBG.color);
        // OverallDamage sums the three hits: 60 + 40 + 50 = 150.
        Assert.Equal(150, StatisticsManager.Instance.StatisticsData.OverallDamage);

        // With fewer coins than the repair rate only the off buttons show, on both HUD kinds.
        Player.Instance.Mine.BaseGoldProduction = 0;
        Player.Instance.Mine.BuildStructure();
        Player.Instance.Storage.CurrentCoins = 1;
        var armory = Structure("Armory");
        // The HUD found under the armory is checked next to armory.HUD; one coin is too few, so
        // both show only the off button.
        var old = armory.GetComponentInChildren<UIStructureHUD>();
        armory.DamageStructure(100);
        Engine.Step();
        Assert.Equal((false, true), (armory.HUD.RepairButtonON.activeSelf, armory.HUD.RepairButtonOFF.activeSelf));
        Assert.Equal((false, true), (old.RepairButtonON.activeSelf, old.RepairButtonOFF.activeSelf));
    }

    [Fact]
    public void RepairRestoresHPForCoinsOrSpendsAllCoinsAndBuildsAFallenStructure()
    {
        Battle();
        Player.Instance.Mine.BaseGoldProduction = 0;
        Player.Instance.Mine.BuildStructure();
        var tower = Structure("TopLeftTower");
        var coins = Player.Instance.Storage;
        tower.DamageStructure(100);
        coins.CurrentCoins = 200;
        // Repairing 100 lost HP costs 50 coins: 200 coins buy the full 200 HP and leave 150, and
        // the HUD closes.
        TestScene.Run("click TopLeftTower/HUD/RepairButtonON");
        Assert.Equal(200, tower.HP);
        Assert.Equal(150, coins.CurrentCoins);
        Assert.False(tower.HUD.IsFullHUDShowing);

        tower.DamageStructure(150);
        coins.CurrentCoins = 20;
        // 50 HP remain after 150 damage. At 2 HP per coin, 20 coins buy only 40 HP, reaching 90,
        // and every coin is spent.
        tower.Repair();
        Assert.Equal(90, tower.HP);
        Assert.Equal(0, coins.CurrentCoins);

        // 90 more damage brings HP to 0, so the tower falls and FullHP reads 300 while it is down.
        tower.DamageStructure(90);
        Assert.False(tower.IsStructureBuilt);
        Assert.Equal(300, tower.FullHP);
        Engine.Step();
        Assert.True(tower.HUD.BuildButtonON.activeSelf);
        Assert.True(tower.DestroyedStructure.gameObject.activeSelf);
        // Building needs 150 coins: 149 fails, while 150 rebuilds the tower at 200 HP and spends
        // them all.
        coins.CurrentCoins = 149;
        tower.Repair();
        Assert.False(tower.IsStructureBuilt);
        coins.CurrentCoins = 150;
        TestScene.Run("click TopLeftTower/HUD/BuildButtonON");
        Assert.True(tower.IsStructureBuilt);
        Assert.Equal(200, tower.HP);
        Assert.Equal(0, coins.CurrentCoins);
        Assert.False(tower.HUD.BuildButtonON.activeSelf);
    }

    [Fact]
    public void TheMinesGoldReachesThePlayerAndLosingTheMineLosesTheBattle()
    {
        Battle();
        var mine = Player.Instance.Mine;
        int coins = Player.Instance.Storage.CurrentCoins;
        TestScene.Run("wait 3");
        // With production on, 3 s adds 20 to 30 coins to storage, while the mine's own counter
        // reads 0.
        Assert.InRange(Player.Instance.Storage.CurrentCoins - coins, 20, 30);
        Assert.Equal(0, mine.CurrentGoldMined);

        // Destroying the mine ends the battle at once; 5.1 s later the game-over screen shows its
        // loss panel.
        mine.DamageStructure(mine.HP);
        Assert.Equal(GameManager.GameState.GameOver, GameManager.Instance.State);
        TestScene.Run("wait 5.1");
        Assert.NotNull(GameObject.Find("GameOver"));
        Assert.True(TestScene.Find<UIGameOver>().Loose.activeSelf);
    }

    [Fact]
    public void ZoomingInHidesTheHUDsAndZoomingOutRestoresThem()
    {
        Battle();
        var totem = Structure("Totem");
        var academy = Structure("Academy");
        Tap(totem.transform.position);
        // At zoom 0.8 HP bars, full HUDs and build buttons hide, and a tap opens nothing; zoom 2.5
        // brings bars and build buttons back.
        TestScene.Run("zoom 0.8", "wait 0.1");
        Assert.False(totem.HUD.HPBar.activeSelf);
        Assert.False(totem.HUD.IsFullHUDShowing);
        Assert.False(academy.HUD.BuildButtonON.activeSelf);
        Tap(totem.transform.position);
        Assert.False(totem.HUD.IsFullHUDShowing);

        TestScene.Run("zoom 2.5", "wait 0.1");
        Assert.True(totem.HUD.HPBar.activeSelf);
        Assert.True(academy.HUD.BuildButtonON.activeSelf);
    }

    [Fact]
    public void HPIsCappedAndUnbuiltFullHPIsTheBuildPrice()
    {
        Battle();
        var academy = Structure("Academy");
        Assert.False(academy.IsStructureBuilt);
        Assert.Equal(150, academy.FullHP);
        var totem = Structure("Totem");
        // HP is clamped to the totem's full 200.
        totem.HP = 500;
        Assert.Equal(200, totem.HP);
    }

    [Fact]
    public void MinedGoldStopsAtCapacityAndTheFillIsReportedOncePerFill()
    {
        Battle();
        var mine = Player.Instance.Mine;
        int fills = 0;
        // The event fires on reaching the 100 cap. 160 is clamped to 100 and fires once, and 200
        // while already full does not fire. Dropping to 10 and climbing back to 100 fires a second
        // time.
        mine.CapacityFilledEvent += capacity => fills++;
        mine.CurrentGoldMined = 60;
        mine.CurrentGoldMined = 160;
        Assert.Equal(100, mine.CurrentGoldMined);
        mine.CurrentGoldMined = 200;
        Assert.Equal(1, fills);
        mine.CurrentGoldMined = 10;
        mine.CurrentGoldMined = 100;
        Assert.Equal(2, fills);
    }

    [Fact]
    public void UpgradeRaisesTheLevelOnlyWhenPaidAndNotPastMaxLevel()
    {
        Battle();
        var totem = Structure("Totem");
        // Upgrading to level 1 costs 50 for +10 HP, and level 2 costs 80 for +20. With 60 coins
        // the first upgrade leaves 10 coins and 110 HP, and the next fails. With 100 coins it
        // gives 130 HP and 20 coins, and a third upgrade is refused at MaxLVL without spending.
        totem.MaxLVL = 2;
        totem.UpgradePrices.AddRange(new[] { 50, 80 });
        totem.UpgradeStructureHP.AddRange(new[] { 10, 20 });
        totem.HP = 100;
        Player.Instance.Storage.CurrentCoins = 60;
        totem.Upgrade();
        Assert.Equal((1, 110, 10), (totem.LVL, totem.HP, Player.Instance.Storage.CurrentCoins));
        totem.Upgrade();
        Assert.Equal(1, totem.LVL);
        Player.Instance.Storage.CurrentCoins = 100;
        totem.Upgrade();
        Assert.Equal((2, 130, 20), (totem.LVL, totem.HP, Player.Instance.Storage.CurrentCoins));
        totem.Upgrade();
        Assert.Equal((2, 20), (totem.LVL, Player.Instance.Storage.CurrentCoins));
    }
}
