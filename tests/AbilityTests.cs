/*
 * Drives the abilities through the scripted test scene. Each test starts level 1 through Battle,
 * sends click, tap, drag and wait commands with TestScene.Run, then steps the engine until a
 * condition holds. It then checks the pooled ability objects, the units' HP and speed, the coins
 * and the statistics. A placed object is read as the single active entry of its ability's pool. A
 * test that places a second one first zeroes the ability's start time, which skips the cooldown.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    static AbilityManager Abilities => AbilityManager.Instance;

    /// <summary>
    /// Picks the active unit whose track has this TapID. First throws when no such unit is active,
    /// so call it only while that track's unit is on the field.
    /// </summary>
    static EnemyUnit UnitOn(int track) => EnemyManager.Instance.ActiveUnits.First(u => u.Track.TapID == track);

    /// <summary>Level 1 with its first wave (tracks 1 and 6) on the field, no tutorials and no gold from the mine.</summary>
    static void Battle()
    {
        TestScene.Start();
        // Zeroed before the level starts, so that the exact coin sums asserted below come only
        // from kills and ability payouts.
        Player.Instance.Mine.BaseGoldProduction = 0;
        // The false keeps the tutorials away; a tutorial would stop time in the middle of these
        // waits.
        TestScene.StartLevel(1, false);
    }

    [Fact]
    public void AnArmedMineKillsTheFirstEnemyOnItOnceAndGoesBack()
    {
        Battle();
        int coins = Player.Instance.Storage.CurrentCoins;
        // The click arms the mine. The tap then places it at the tapped point, disarms the ability
        // and counts one use.
        TestScene.Run("click MineAbility");
        Assert.True(Abilities.IsMiningEnabled);
        TestScene.Run("tap 2.8 1.8");
        Assert.False(Abilities.IsMiningEnabled);
        Assert.Equal(1, StatisticsManager.Instance.StatisticsData.MineTimesUsed);
        // Single throws unless exactly one mine is active, so this also shows that the tap placed
        // only one.
        var mine = Abilities.LocalExplosionMinePool.Pool.Single(p => p.Obj.activeSelf).Obj;
        Assert.Equal(new Vector3(2.8f, 1.8f, 0), mine.transform.position);
        var trigger = mine.GetComponent<CircleCollider2D>();
        // The trigger is off right after placement and on two seconds later: the mine needs time
        // to arm.
        Assert.False(trigger.enabled);
        TestScene.Run("wait 2");
        Assert.True(trigger.enabled);

        // The test relies on (2.8, 1.8) lying on track 1's path, so stepping until that unit's HP
        // reaches zero waits for it to walk onto the mine.
        var unit = UnitOn(1);
        TestScene.StepUntil(() => unit.UnitData.HP <= 0);
        // The kill pays its XP (10) besides MineCost.
        Assert.Equal(coins + 10 + Abilities.MineCost, Player.Instance.Storage.CurrentCoins);
        // After the blast the trigger is off again while the explosion sprite plays. Another 0.8 s
        // later the mine is back in its pool.
        Assert.False(trigger.enabled);
        Assert.True(mine.GetComponent<LocalExplosionMineController>().AnimatedSprite.activeSelf);
        TestScene.Run("wait 0.8");
        Assert.False(mine.activeSelf);
        // The coins are unchanged over those 0.8 s, so the kill was paid only once.
        Assert.Equal(coins + 10 + Abilities.MineCost, Player.Instance.Storage.CurrentCoins);

        // Mass death does not kill the unit that is still dying a second time.
        TestScene.Run("click MassDeathAbility", "wait 2.6");
        // 2 is the mine's kill plus the unit on track 6.
        Assert.Equal(2, StatisticsManager.Instance.StatisticsData.EnemiesKilled);
    }

    [Fact]
    public void AMineWeakerThanTheEnemyHurtsItOnce()
    {
        Battle();
        // At 10 damage the track-6 unit survives with 20 HP, i.e. one hit taken from 30. A second
        // hit would leave 10.
        Abilities.MineDamage = 10;
        TestScene.Run("click MineAbility", "tap 2.8 -1.25", "wait 2");
        var unit = UnitOn(6);
        var mine = Abilities.LocalExplosionMinePool.Pool.Single(p => p.Obj.activeSelf).Obj;
        // Step until the trigger switches off at the blast, then wait a further second so that a
        // second hit would show.
        TestScene.StepUntil(() => !mine.GetComponent<CircleCollider2D>().enabled);
        TestScene.Run("wait 1");
        Assert.Equal(20, unit.UnitData.HP);
        Assert.Contains(unit, EnemyManager.Instance.ActiveUnits);
    }

    [Fact]
    public void BarbedWireSlowsAndHurtsThoseInsideAndRestoresTheirSpeedOnceWhenItGoes()
    {
        Battle();
        var unit = UnitOn(6);
        float speed = unit.UnitData.TravelSpeed;
        // The drag from (2.8, -1.2) to (2.8, -1.0) points straight up, so the wire is turned 90
        // degrees. Placing it disarms the ability.
        TestScene.Run("click WireAbility", "drag 2.8 -1.2 2.8 -1.0");
        var wire = Abilities.BarbedWirePool.Pool.Single(p => p.Obj.activeSelf).Obj;
        Assert.Equal(90f, wire.transform.localRotation.eulerAngles.z, 2);
        Assert.False(Abilities.IsBarbedWireEnabled);
        Assert.Equal(1, StatisticsManager.Instance.StatisticsData.WireTimesUsed);

        TestScene.StepUntil(() => unit.GetComponent<EnemyObstacleCollisions>()._isSlowed);
        // Inside the wire the unit moves at half its speed.
        Assert.Equal(speed * 0.5f, unit.UnitData.TravelSpeed, 4);
        TestScene.Run("wait 1.6");
        Assert.InRange(unit.UnitData.HP, 26, 28);
        // Wait until the wire has gone back to its pool, then another second, to show that the
        // speed is restored exactly and not left halved.
        TestScene.StepUntil(() => !wire.activeSelf);
        TestScene.Run("wait 1");
        Assert.Equal(speed, unit.UnitData.TravelSpeed, 4);

        // The same wire, reused away from the unit, forgets it.
        Abilities.BarbedWireStartTime = 0;
        TestScene.Run("click WireAbility", "drag -3 0 -3 0.5");
        // The pool hands back the same wire object.
        Assert.True(wire.activeSelf);
        TestScene.StepUntil(() => !wire.activeSelf);
        // The speed still equals the starting speed, so the wire's second expiry did not restore
        // the unit's speed again.
        Assert.Equal(speed, unit.UnitData.TravelSpeed, 4);
    }

    [Fact]
    public void WireAngleFollowsTheDrag()
    {
        Battle();
        // Clears the cooldown, places a wire along the given drag and reads the z rotation of the
        // last active wire. Examples: (2,0)→(3,1) has dx = dy = 1, giving 45 degrees. A
        // straight-down drag gives -90. A leftward drag gives 0, so the angle is the line's angle
        // and not the drag's direction.
        float Angle(string drag)
        {
            Abilities.BarbedWireStartTime = 0;
            TestScene.Run("click WireAbility", drag);
            return Abilities.BarbedWirePool.Pool.Last(p => p.Obj.activeSelf).Obj.transform.localRotation.eulerAngles.z;
        }
        Assert.Equal(45f, Angle("drag 2 0 3 1"), 1);
        Assert.Equal(-90f, Angle("drag 2 -0.2 2 -1"), 1);
        Assert.Equal(0f, Angle("drag 2 0.3 1.5 0.3"), 1);
    }

    [Fact]
    public void AirBombHitsThoseInsideAfterTwoAndAHalfSeconds()
    {
        Battle();
        int coins = Player.Instance.Storage.CurrentCoins;
        TestScene.Run("click AirBombAbility", "tap 3.2 1.9");
        var bomb = Abilities.AirBombsPool.Pool.Single(p => p.Obj.activeSelf).Obj;
        var trigger = bomb.GetComponent<CircleCollider2D>();
        // The bomb's trigger is still off at 2.4 s and on at 2.55 s.
        TestScene.Run("wait 2.4");
        Assert.False(trigger.enabled);
        TestScene.Run("wait 0.15");
        Assert.True(trigger.enabled);
        // The bomb at (3.2, 1.9) covers track 1's unit, which is gone 2.65 s after the tap.
        TestScene.Run("wait 0.1");
        // The kill pays its XP (10) besides AirBombCost.
        Assert.Equal(coins + 10 + Abilities.AirBombCost, Player.Instance.Storage.CurrentCoins);
        Assert.DoesNotContain(EnemyManager.Instance.ActiveUnits, u => u.Track.TapID == 1);
        // By 3.05 s the bomb has returned to its pool.
        TestScene.Run("wait 0.4");
        Assert.False(bomb.activeSelf);
    }

    [Fact]
    public void SlowDownFieldSlowsUntilItExpires()
    {
        Battle();
        var unit = UnitOn(6);
        float speed = unit.UnitData.TravelSpeed;
        TestScene.Run("click SlowDownAbility", "tap 2.6 -1.2");
        var field = Abilities.SpeedSlowerPool.Pool.Single(p => p.Obj.activeSelf).Obj;
        TestScene.StepUntil(() => unit.GetComponent<EnemyObstacleCollisions>()._isSlowed);
        // Inside the field the speed is scaled by SpeedSlowAbilityEffect.
        Assert.Equal(speed * Abilities.SpeedSlowAbilityEffect, unit.UnitData.TravelSpeed, 4);
        TestScene.StepUntil(() => !field.activeSelf);
        // One more step after the field goes inactive, and only then is the speed back at its
        // start value.
        Engine.Step();
        Assert.Equal(speed, unit.UnitData.TravelSpeed, 4);

        // The same field, reused away from the unit, forgets it.
        Abilities.SlowSpeedStartTime = 0;
        TestScene.Run("click SlowDownAbility", "tap -3 0");
        Assert.True(field.activeSelf);
        TestScene.StepUntil(() => !field.activeSelf);
        Assert.Equal(speed, unit.UnitData.TravelSpeed, 4);
    }

    [Fact]
    public void MassDeathKillsEveryActiveEnemyWithoutCoinsOrHurtsThoseWithMoreHP()
    {
        Battle();
        int coins = Player.Instance.Storage.CurrentCoins;
        var unit = UnitOn(6);
        // At 2.4 s both first-wave units are still active. By 2.6 s none are, yet no coins were
        // paid.
        TestScene.Run("click MassDeathAbility", "wait 2.4");
        Assert.Equal(2, EnemyManager.Instance.ActiveUnits.Count);
        TestScene.Run("wait 0.2");
        Assert.Empty(EnemyManager.Instance.ActiveUnits);
        Assert.Equal(coins, Player.Instance.Storage.CurrentCoins);
        Assert.DoesNotContain(Abilities.MassDeathPool.Pool, p => p.Obj.activeSelf);

        // A mine armed under a dying unit does not go off.
        TestScene.Run("click MineAbility", FormattableString.Invariant($"tap {unit.transform.position.x} {unit.transform.position.y}"), "wait 2.1");
        // The mine is armed, but neither the kill count nor the coins move.
        Assert.True(Abilities.LocalExplosionMinePool.Pool.Single(p => p.Obj.activeSelf).Obj.GetComponent<CircleCollider2D>().enabled);
        Assert.Equal(2, StatisticsManager.Instance.StatisticsData.EnemiesKilled);
        Assert.Equal(coins, Player.Instance.Storage.CurrentCoins);

        // Wait for the next wave's units before trying the non-lethal case.
        TestScene.StepUntil(() => EnemyManager.Instance.ActiveUnits.Count > 0);
        Abilities.MassDamage = 10;
        Abilities.MassDeathStartTime = 0;
        TestScene.Run("click MassDeathAbility", "wait 2.6");
        // With MassDamage at 10, below these units' HP, each unit is left at FullHP - 10.
        Assert.All(EnemyManager.Instance.ActiveUnits, u => Assert.Equal(u.UnitData.FullHP - 10, u.UnitData.HP));
    }

    [Fact]
    public void CoolDownsRechargeArmingOneDisarmsTheOthersAndTheListShowsAndHides()
    {
        Battle();
        var recharge = TestScene.Find<AudioSource>("Ability_Recharging");
        var bars = TestScene.Find<UIAbilities>();
        TestScene.Run("click MineAbility", "tap 2.8 1.8", "wait 2.5");
        // 2.5 s after the mine was used, the mine's cooldown bar reads about 0.5.
        Assert.Equal(0.5f, bars.MiningCD.Value, 1);
        TestScene.Run("click MineAbility");
        // A click while the mine is cooling down does not arm it.
        Assert.False(Abilities.IsMiningEnabled);
        // Played once: each source is listed once.
        Assert.Equal(1, recharge.timesPlayed);
        TestScene.Run("wait 2.6");
        // After 5.1 s in total the cooldown is over and MiningStartTime is reset to 0.
        Assert.Equal(0f, Abilities.MiningStartTime);

        TestScene.Run("click SlowDownAbility");
        Assert.True(Abilities.IsAnyAbilityActive);
        // Arming the air bomb disarms the slow-down ability that was armed a moment before.
        TestScene.Run("click AirBombAbility");
        Assert.False(Abilities.IsSlowSpeedEnabled);
        Assert.True(Abilities.IsBombingEnabled);
        // A tap on a button in the field disarms.
        TestScene.Run("tap " + GameObject.Find("Group0").GetComponent<UnitGroup>().TapButton.position.x.ToString(System.Globalization.CultureInfo.InvariantCulture)
                      + " " + GameObject.Find("Group0").GetComponent<UnitGroup>().TapButton.position.y.ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.False(Abilities.IsAnyAbilityActive);

        // Closing the abilities list disarms the wire that was just armed. A second click shows
        // the list again.
        TestScene.Run("click WireAbility", "click Abilities");
        Assert.Null(GameObject.Find("AbilitiesList"));
        Assert.False(Abilities.IsAnyAbilityActive);
        TestScene.Run("click Abilities");
        Assert.NotNull(GameObject.Find("AbilitiesList"));
    }

    [Fact]
    public void PlacedAbilitiesGoBackOnGameOverAndOnANewBattle()
    {
        Battle();
        TestScene.Run("click SlowDownAbility", "tap 2 0");
        // Losing returns a placed slow-down field to its pool at once.
        GameManager.Instance.GameOver(false);
        Assert.DoesNotContain(Abilities.SpeedSlowerPool.Pool, p => p.Obj.activeSelf);

        // Wait for the lose screen, restart, then wait through the intro before placing a field
        // again.
        TestScene.Run("wait 5.5", "click Restart", "wait 6");
        Abilities.SlowSpeedStartTime = 0;
        // Pausing and restarting also returns the field and resets the cooldown's start time to 0.
        TestScene.Run("click SlowDownAbility", "tap 2 0", "click Pause", "click Restart");
        Assert.DoesNotContain(Abilities.SpeedSlowerPool.Pool, p => p.Obj.activeSelf);
        Assert.Equal(0f, Abilities.SlowSpeedStartTime);
    }
}
