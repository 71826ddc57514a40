/*
 * Arms one player ability at a time and places it where the player taps. Buttons call the Enable
 * methods, which arm an ability only while its start time is still zero and otherwise play the
 * recharging sound. The GameManager tap, drag and release events then spawn the armed ability from
 * its pool, clear its flag and stamp its start time. Barbed wire spans three events: the tap takes
 * a segment, drags rotate it toward the pointer, and the release places it. Mass death skips
 * arming and spawns a countdown object whose pool item KillAll later returns.
 */
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

public class AbilityManager : MonoBehaviour {

    /// <summary>
    /// Set in Awake to this instance; other code reaches the manager through it.
    /// </summary>
    public static AbilityManager Instance;

    /// <summary>
    /// True when any of the four armed flags is set; mass death has no flag and is not counted
    /// here.
    /// </summary>
    public bool IsAnyAbilityActive {
        get {
            if (IsMiningEnabled || IsBarbedWireEnabled || IsBombingEnabled || IsSlowSpeedEnabled) return true;
            if (!IsMiningEnabled && !IsBarbedWireEnabled && !IsBombingEnabled && !IsSlowSpeedEnabled) return false;
            Debug.LogError("Active abilities ruturned not correctly.");
            return false;
        }
    }

    public int AirBombCost = 100;
    public int AirBombDamage = 100;
    public int BarbedWireCost;
    public int BarbedWireDamage = 1;
    public float BarbedWireDamageTiming = 0.5F;
    public int MineCost;
    public int MineDamage = 100500;
    public int MassDamage = 100500;
    public int SlowSpeedCost;

    public float AirBombCD = 5.0F;
    public float BarbedWireCD = 5.0F;
    public float MiningCD = 5.0F;
    public float MassDeathCD = 5.0F;
    public float SpeedSlowCD = 5.0F;

    public float BarbedWireSpeedDecrease = 0.1F;
    public float SpeedSlowAbilityEffect = 0.1F;
    public float SlowedXPMultiplier = 1.5F;

    /// <summary>
    /// Time.time of each ability's last use. Zero means ready, because the Enable methods and
    /// ActivateMassDeath act only when their own value is zero.
    /// </summary>
    [HideInInspector]
    public float MiningStartTime = 0;
    [HideInInspector]
    public float BarbedWireStartTime = 0;
    [HideInInspector]
    public float LocalExplosionStartTime = 0;
    [HideInInspector]
    public float SlowSpeedStartTime = 0;
    [HideInInspector]
    public float MassDeathStartTime = 0;

    /// <summary>
    /// Armed flags read by the tap handler. Each Enable method clears all of them before setting
    /// its own, so through those methods at most one is set.
    /// </summary>
    [HideInInspector]
    public bool IsMiningEnabled = false;
    [HideInInspector]
    public bool IsBarbedWireEnabled = false;
    [HideInInspector]
    public bool IsBombingEnabled = false;
    [HideInInspector]
    public bool IsSlowSpeedEnabled = false;

    public GameObjectPool AirBombsPool;
    public GameObjectPool BarbedWirePool;
    public GameObjectPool LocalExplosionMinePool;
    public GameObjectPool SpeedSlowerPool;
    public GameObjectPool MassDeathPool;

    /// <summary>
    /// Links the drag and the release to the wire taken on the tap: _startPosition is that tap's
    /// point and _barbedWireSegment is the segment being aimed.
    /// </summary>
    private bool _isWirePlacingStarted = false;
    private Vector3 _startPosition;
    private GameObjectPool.PoolItem _barbedWireSegment;

    /// <summary>
    /// Pool item taken by ActivateMassDeath and put back by KillAll, so KillAll expects
    /// ActivateMassDeath to have run first.
    /// </summary>
    private GameObjectPool.PoolItem _massDeath;

    void Awake() {
        Instance = this;
    }

    void Start() {
        // Subscribed here and removed in OnDestroy with the same handlers, so the GameManager
        // keeps no handler of a destroyed manager.
        GameManager.Instance.OnEnvironmentTapedEvent += OnEnvironmentTapEventHandler;
        GameManager.Instance.OnEnvironmentMovingEvent += OnEnvironmentMovingEventHandler;
        GameManager.Instance.OnEnvironmentReleasedTapEvent += OnEnvironmentReleaseTapEventHandler;
        GameManager.Instance.OnGameStateChangedEvent += OnGameStateChangedEventHandler;
    }

    void OnDestroy() {
        GameManager.Instance.OnEnvironmentTapedEvent -= OnEnvironmentTapEventHandler;
        GameManager.Instance.OnEnvironmentMovingEvent -= OnEnvironmentMovingEventHandler;
        GameManager.Instance.OnEnvironmentReleasedTapEvent -= OnEnvironmentReleaseTapEventHandler;
        GameManager.Instance.OnGameStateChangedEvent -= OnGameStateChangedEventHandler;
    }

    /// <summary>
    /// Each armed ability spawns at the tap with z forced to 0. The blocks run in turn, but with
    /// one flag set only one of them acts. The wire block also needs no placement in progress, so a
    /// second tap during a drag starts nothing.
    /// </summary>
    private void OnEnvironmentTapEventHandler(Vector3 position) {
        if (IsMiningEnabled) {
            var explo = LocalExplosionMinePool.GetRandomPoolItem(new Vector3(position.x, position.y, 0), Quaternion.identity);
            explo.Obj.GetComponent<LocalExplosionMineController>().EnableMine();
            // Disarming and stamping the time makes the next EnableMining call play the recharging
            // sound instead.
            IsMiningEnabled = false;
            MiningStartTime = Time.time;
           
            
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Mine);

            // Counters are saved at once after each use. Wire use is counted on the tap, before
            // the wire is placed.
            StatisticsManager.Instance.StatisticsData.MineTimesUsed++;

            StatisticsManager.Instance.Save();
        }

        if (IsBarbedWireEnabled && !_isWirePlacingStarted) {
            _startPosition = position;
            // The segment stays in _barbedWireSegment for the move and release handlers, which
            // activate it if it is still inactive.
            _barbedWireSegment = BarbedWirePool.GetRandomPoolItem(new Vector3(position.x, position.y, 0), Quaternion.identity);
            Debug.Log("Got wire = " + _barbedWireSegment + " is active" + _barbedWireSegment.Obj.activeSelf);

            _isWirePlacingStarted = true;

            StatisticsManager.Instance.StatisticsData.WireTimesUsed++;

            StatisticsManager.Instance.Save();

            
        }

        // Bombing stamps LocalExplosionStartTime, which is the value EnableBombing checks.
        if (IsBombingEnabled) {
            var expl = AirBombsPool.GetRandomPoolItem(new Vector3(position.x, position.y, 0), Quaternion.identity);
            expl.Obj.transform.GetComponent<AirBombController>().EnableAirBomb();
            IsBombingEnabled = false;
            LocalExplosionStartTime = Time.time;
            

            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Artillery);

            StatisticsManager.Instance.StatisticsData.BombTimesUsed++;
            StatisticsManager.Instance.Save();
        }

        if (IsSlowSpeedEnabled) {
            var expl = SpeedSlowerPool.GetRandomPoolItem(new Vector3(position.x, position.y, 0), Quaternion.identity);
            expl.Obj.transform.GetComponent<SpeedSlowerController>().PlaceSpeedSlower();
            IsSlowSpeedEnabled = false;
            SlowSpeedStartTime = Time.time;
            
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_SlowDown);

            StatisticsManager.Instance.StatisticsData.SlowTimesUsed++;

            StatisticsManager.Instance.Save();
        }
    }

    private void OnEnvironmentMovingEventHandler(Vector3 tempPosition) {
        if (IsBarbedWireEnabled) {
            // Null before a tap has started a wire or after a release has cleared it, so drags
            // without a wire do nothing.
            if (_barbedWireSegment == null) return;

            if (!_barbedWireSegment.Obj.activeSelf)
                _barbedWireSegment.Obj.SetActive(true);

            // Turns the segment about z so it points from the tap point to the pointer; dragging
            // straight up gives 90 degrees.
            _barbedWireSegment.Obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, CalculateAngle(new Vector2(_startPosition.x, _startPosition.y), new Vector2(tempPosition.x, tempPosition.y))));
        }
    }

    private void OnEnvironmentReleaseTapEventHandler(Vector3 endPosition) {
        // Reads the tap's own flag, so a wire is committed even if another ability was armed
        // during the drag.
        if (_isWirePlacingStarted) {
            if (_barbedWireSegment == null) return;
            if (!_barbedWireSegment.Obj.activeSelf)
                _barbedWireSegment.Obj.SetActive(true);

            _barbedWireSegment.Obj.transform.GetComponent<BarbedWireController>().PlaceBarbedWire();

            // Clearing the segment and both flags ends this wire, so the next tap with wire armed
            // starts a new one.
            _barbedWireSegment = null;
            IsBarbedWireEnabled = false;
            _isWirePlacingStarted = false;

            // The wire's start time is stamped only on release, so during a drag EnableBarbedWire
            // still sees zero.
            BarbedWireStartTime = Time.time;

            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Wire);
        }
    }

    void OnGameStateChangedEventHandler(GameManager.GameState newState) {
        switch (newState) {
            case GameManager.GameState.MainMenu:
                break;
            case GameManager.GameState.SelectLevel:
                break;
            case GameManager.GameState.Battle:
                // Placed objects go back to their pools only when Battle comes with a new game
                // starting. GameOver clears the same four pools with no condition.
                if(GameManager.Instance.IsGameStarting) {
                    AirBombsPool.ReturnAllObjectsToThisPool();
                    BarbedWirePool.ReturnAllObjectsToThisPool();
                    LocalExplosionMinePool.ReturnAllObjectsToThisPool();
                    SpeedSlowerPool.ReturnAllObjectsToThisPool();
                }
                break;
            case GameManager.GameState.GameOver:
                AirBombsPool.ReturnAllObjectsToThisPool();
                BarbedWirePool.ReturnAllObjectsToThisPool();
                LocalExplosionMinePool.ReturnAllObjectsToThisPool();
                SpeedSlowerPool.ReturnAllObjectsToThisPool();
                break;

            case GameManager.GameState.Pause:
                break;

            case GameManager.GameState.Tutorial:
                break;

            default:
                Debug.Log("Unknown game state for AbilityManager eventHandler");
                break;
        }
    }

    public void EnableMining() {

        // A nonzero start time means the ability was used, so the recharging sound plays.
        // Otherwise all flags are cleared first, which makes this ability the only armed one.
        if (MiningStartTime == 0) {
            DisableAllAbilities();
            if (!IsAnyAbilityActive)
                IsMiningEnabled = true;
        }
        else {
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Recharging);
        }
    }

    public void EnableBarbedWire() {
        // Same gate as EnableMining, keyed on BarbedWireStartTime.
        if (BarbedWireStartTime == 0) {
            DisableAllAbilities();
            if (!IsAnyAbilityActive)
                IsBarbedWireEnabled = true;
        }
        else {
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Recharging);
        }
    }

    public void EnableBombing() {
        if (LocalExplosionStartTime == 0) {
            DisableAllAbilities();
            if (!IsAnyAbilityActive)
                IsBombingEnabled = true;
        }
        else {
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Recharging);
        }
    }

    public void EnableSlowSpeed() {
        if (SlowSpeedStartTime == 0) {
            DisableAllAbilities();
            if (!IsAnyAbilityActive)
                IsSlowSpeedEnabled = true;
        }
        else {
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Recharging);
        }

    }

    /// <summary>
    /// Clears only the armed flags. A wire that was already tapped keeps _isWirePlacingStarted and
    /// is still placed on release.
    /// </summary>
    public void DisableAllAbilities() {
        IsMiningEnabled = false;
        IsBarbedWireEnabled = false;
        IsBombingEnabled = false;
        IsSlowSpeedEnabled = false;
    }

    /// <summary>
    /// Acts at once instead of arming: it disarms the others, spawns the countdown object at the
    /// origin and stamps MassDeathStartTime, which then turns repeat calls into the recharging
    /// sound.
    /// </summary>
    public void ActivateMassDeath() {
        if (MassDeathStartTime == 0) {
            DisableAllAbilities();
            _massDeath = MassDeathPool.GetRandomPoolItem(new Vector3(0, 0, 0), Quaternion.identity);
            _massDeath.Obj.transform.GetComponent<KillAllController>().EnableMassDeathCountDown();

            MassDeathStartTime = Time.time;


            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_MassDeath);

            StatisticsManager.Instance.StatisticsData.ArmageddonTimesUsed++;
            StatisticsManager.Instance.Save();
        }
        else {
            GameSound.Instance.PlaySound(GameSound.SoundType.Ability_Recharging);
        }
    }

    /// <summary>
    /// Visits every child of each non-null enemy pool and skips the inactive and dead ones. Units
    /// with HP of at most MassDamage die. The rest take MassDamage. With the default 100500, a
    /// 300 HP unit dies.
    /// </summary>
    public void KillAll() {
        for (int i = 0; i < EnemyManager.Instance.EnemiesPools.Count; i++) {
            var pool = EnemyManager.Instance.EnemiesPools[i];

            if (pool != null) {

                for (int j = 0; j < pool.transform.childCount; j++) {
                    // Every child of a pool object is expected to carry an EnemyUnit component.
                    var enemy = pool.transform.GetChild(j).GetComponent<EnemyUnit>();

                    if (enemy.gameObject.activeSelf && enemy.UnitData.HP > 0) {
                        if (MassDamage >= enemy.UnitData.HP) {
                            // XP is zeroed only for the Death call and restored afterwards, so
                            // Death runs with 0 XP while UnitData keeps its value.
                            var xp = enemy.UnitData.XP;
                            enemy.UnitData.XP = 0;
                            enemy.Death(EnemyUnit.DeathType.Regular);
                            enemy.UnitData.XP = xp;
                        }
                        else {
                            enemy.DamageUnit(MassDamage);
                        }
                    }
                }

            }
        }
        // The countdown object goes back to the pool it is parented under; _massDeath itself is
        // not cleared here.
        _massDeath.Obj.transform.parent.GetComponent<GameObjectPool>().Put(_massDeath.Obj);

    }


    /// <summary>
    /// Returns the drag's angle from the x axis in degrees. (0,1) gives 90, (1,1) gives 45 and
    /// (0,-1) gives -90.
    /// </summary>
    private float CalculateAngle(Vector2 startPoint, Vector2 endPoint) {
        // A zero-length drag normalizes to the zero vector and falls through to 0.
        Vector2 d = endPoint - startPoint;
        d.Normalize();

        // The dot product with (1,0) equals d.x, so Atan2 gets the usual y and x parts.
        var dot = Vector2.Dot(new Vector2(1, 0), d);

        if (d.y > 0) {
            return Mathf.Atan2(d.y, dot) * Mathf.Rad2Deg;
        }
        else if (d.y < 0) {
            return -(Mathf.Atan2(-d.y, dot) * Mathf.Rad2Deg);
        }

        // Reached when d.y is zero, so drags straight right and straight left both give 0.
        return 0;


    }
}
