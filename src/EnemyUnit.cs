/*
 * Drives one pooled enemy soldier through its life: it runs along its UnitTrack to the middle
 * point, optionally plays a "fun" animation, runs on to the end point, then repeatedly shoots the
 * nearest living player structure. Update runs this as a state machine gated by the
 * MiddlePointReached, FunAnimationPlayed and EndPointReached flags, which OnEnable clears each
 * time the object is taken from the pool. When HP drops to zero, Death removes the unit from
 * EnemyManager's active list, frees its track, grants coins and starts the Dying coroutine. Dying
 * plays the death animation, returns the object to its pool and can end the game once no active
 * units remain.
 */
using System.Collections;
using UnityEngine;

public class EnemyUnit : MonoBehaviour
{
    [System.Serializable]
    public class Unit
    {
        public int HP;
        public int FullHP;
        public int XP;
        public int Damage;
        /// <summary>
        /// Minimum seconds between shots. Update compares it with the time since the last Shoot.
        /// </summary>
        public float ReloadSpeed;
        public int Priority;
        public float TravelSpeed;
        public EnemyType EType;
        public int WaveIndex;

        public float NearRadius;
        public float FarRadius;

        /// <summary>
        /// Index into EnemyManager.FunAnimationsTitle. A value of 0 skips the fun animation
        /// entirely.
        /// </summary>
        public int FunType;
    }

    /// <summary>
    /// MassDeath is played like Regular but grants no coins or XP.
    /// </summary>
    public enum DeathType
    {
        Regular,
        Explode,
        MassDeath
    }

    public enum EnemyType
    {
        None,
        Marine,
        Marauder,
        MashineGunner,
        BazukaMan,
        Kamikadze,
        Tower
    }

    public Unit UnitData;
    /// <summary>
    /// Time.time of the most recent shot, written by Shoot and read by the reload check.
    /// </summary>
    private float _previousAttackTime;

    public UnitTrack Track;

    public Transform ShootingTarget;
    public Transform[] ShootingPoints;
    public Transform HitPoint;
    public Transform DeathPointsHolder;
    public tk2dTextMesh DeathPointsTextMesh;

    /// <summary>
    /// 0 or 1, chosen by CheckRightLeft. It picks which Animator, shooting point and Objects entry
    /// is active.
    /// </summary>
    public int LeftOrRightFlag;

    public Animator[] Animators;
    public GameObject[] Objects;
    public tk2dUIProgressBar HealthBar;
    public GameObject TapButton;

    public bool IsCommander;
    public bool MiddlePointReached;
    public bool EndPointReached;
    public bool FunAnimationPlayed;

    protected virtual void Start()
    {
        TapButton.transform.GetChild(0).gameObject.SetActive(false);
    }

    protected virtual void OnEnable()
    {
        Animators[0].Play("Enemy_Trooper_Idle");
        Animators[1].Play("Enemy_Trooper_Idle");

        MiddlePointReached = false;
        EndPointReached = false;
        FunAnimationPlayed = false;

        if (DeathPointsHolder != null)
            DeathPointsHolder.gameObject.SetActive(false);
    }

    protected virtual void Update()
    {
        // Units not in the active list do nothing. This also stops Death from repeating every
        // frame, because Death removes the unit before its HP check could fire again.
        if(!EnemyManager.Instance.ActiveUnits.Contains(this))
        {
            return;
        }

        // A track carries one unit at a time. Whichever unit claims it first keeps it until Death
        // or JustRemove clears Track.Unit.
        if (Track.Unit != null && Track.Unit != this)
            return;

        Track.Unit = this;

        CheckRightLeft();

        if(UnitData.HP > 0)
        {
            AnimatorStateInfo stateInfo = Animators[LeftOrRightFlag].GetCurrentAnimatorStateInfo(0);

            if (!MiddlePointReached)
            {
                if (!stateInfo.IsName("Enemy_Trooper_Run"))
                    Animators[LeftOrRightFlag].Play("Enemy_Trooper_Run");

                // The step is TravelSpeed * deltaTime * 4. For example, with TravelSpeed 0.5 at 60
                // fps the unit moves about 0.033 units per frame. MoveTowards never overshoots and
                // lands exactly on the point, so the squared-distance test then succeeds on the
                // next frame.
                if (Vector3.SqrMagnitude(Track.MiddlePoint.position - transform.position) <= 0.001f)
                    MiddlePointReached = true;
                else
                    transform.position = Vector3.MoveTowards(transform.position, Track.MiddlePoint.position,
                        UnitData.TravelSpeed * Time.deltaTime * 4f);
            }
            else if (!FunAnimationPlayed)
            {
                if (UnitData.FunType == 0)
                    FunAnimationPlayed = true;
                else if (!stateInfo.IsName(EnemyManager.Instance.FunAnimationsTitle[UnitData.FunType]))
                {
                    Animators[LeftOrRightFlag].Play(EnemyManager.Instance.FunAnimationsTitle[UnitData.FunType]);

                    if (UnitData.FunType > 0)
                        GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_FunAnim, UnitData.FunType);
                }
                else if (stateInfo.normalizedTime >= 1.0f)
                    FunAnimationPlayed = true;
            }
            else if(!EndPointReached)
            {
                if (!stateInfo.IsName("Enemy_Trooper_Run"))
                    Animators[LeftOrRightFlag].Play("Enemy_Trooper_Run");

                if (Vector3.SqrMagnitude(Track.EndPoint.position - transform.position) <= 0.001f)
                    EndPointReached = true;
                else
                    transform.position = Vector3.MoveTowards(transform.position, Track.EndPoint.position,
                        UnitData.TravelSpeed * Time.deltaTime * 4f);
            }
            else
            {
                if (ShootingTarget == null)
                    FindNewTarget();

                if(ShootingTarget != null)
                {
                    // A target whose structure has been destroyed since the last frame is swapped
                    // for the nearest living one before shooting.
                    if (ShootingTarget.GetComponent<Structure>().HP <= 0)
                        FindNewTarget();

                    if(ShootingTarget != null)
                    {
                        if (!stateInfo.IsName("Enemy_Trooper_Shooting_Marine"))
                            Animators[LeftOrRightFlag].Play("Enemy_Trooper_Shooting_Marine");

                        if (Time.time - _previousAttackTime > UnitData.ReloadSpeed)
                        {
                            Shoot();
                            // Retargeting after every shot spreads fire across whichever structure
                            // is closest at that moment.
                            FindNewTarget();
                        }
                    }
                }
            }
        }
        else
        {
            Death(DeathType.Regular);
        }

        // The health bar is updated even on the frame the unit dies, so it reads 0 after Death.
        HealthBar.Value = (float)UnitData.HP / UnitData.FullHP;
    }

    public void CheckRightLeft()
    {
        // Tracks with TapID 3 to 8 use the second (index 1) animator and object set, and all
        // others use the first. Objects[0] is toggled first, and Objects[1] is set to the opposite
        // state.
        if (Track.TapID >= 3 && Track.TapID <= 8)
            LeftOrRightFlag = 1;
        else
            LeftOrRightFlag = 0;

        if(LeftOrRightFlag == 0)
        {
            if (!Objects[0].activeSelf)
                Objects[0].SetActive(true);

            if (Objects[0].activeSelf)
                Objects[1].SetActive(false);
        }
        else
        {
            if (Objects[0].activeSelf)
                Objects[0].SetActive(false);

            if (!Objects[0].activeSelf)
                Objects[1].SetActive(true);
        }
    }

    public void Shoot()
    {
        // The bullet pool is indexed by the enemy type's enum value, so BulletPools must have an
        // entry at that index for every type that shoots.
        Bullet bullet = EnemyManager.Instance.BulletPools[(int)UnitData.EType].GetRandomPoolItem(
            ShootingPoints[LeftOrRightFlag].position,
            Quaternion.identity).Obj.GetComponent<Bullet>();

        bullet.Target = ShootingTarget;
        bullet.Type = UnitData.EType;
        bullet.Damage = UnitData.Damage;
        bullet.Speed = 1.0f;

        _previousAttackTime = Time.time;
        
        // Only these three types have a shot sound, so other types fire silently.
        if (UnitData.EType == EnemyType.BazukaMan)
            GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_BazookamanShoot, -1);
        else if(UnitData.EType == EnemyType.Marine)
             GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_MarineShoot, -1);
        else if(UnitData.EType == EnemyType.MashineGunner)
             GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_MachineGunnerShoot, -1);
    }

    public void FindNewTarget()
    {
        var targets = Player.Instance.AllPosibleTargets;
        var viableTargets = new System.Collections.Generic.List<Transform>();

        // Only structures with positive HP are candidates.
        for( int i = 0; i < targets.Count; ++i )
        {
            if( targets[i].HP > 0 )
            {
                viableTargets.Add( targets[i].transform );
            }
        }

        // The player's Mine must also be alive. Otherwise, or when no candidate remains, the
        // target is cleared and the unit switches to a fist-up animation instead of shooting.
        if (viableTargets.Count > 0 && Player.Instance.Mine.HP > 0)
        {
            float distance = Mathf.Infinity;
            Transform closest = null;

            for (int i = 0; i < viableTargets.Count; i++)
            {
                // Distance is measured in the XY plane with z dropped, so depth offsets between
                // sprites don't affect the choice.
                Vector3 targetPosition = new Vector3(
                    viableTargets[i].transform.position.x,
                    viableTargets[i].transform.position.y,
                    0);

                Vector3 position = new Vector3(transform.position.x, transform.position.y, 0);

                float curDistance = Vector3.Distance(targetPosition, position);

                if (curDistance < distance)
                {
                    closest = viableTargets[i].transform;
                    distance = curDistance;
                }
            }

            if (closest != null)
                ShootingTarget = closest;
        }
        else
        {
            ShootingTarget = null;

            AnimatorStateInfo stateInfo = Animators[LeftOrRightFlag].GetCurrentAnimatorStateInfo(0);

            if (!stateInfo.IsName("Enemy_T_Fun_FistUpLoose"))
                Animators[LeftOrRightFlag].Play("Enemy_T_Fun_FistUpLoose");
        }
    }

    public void DamageUnit(int hp)
    {
        UnitData.HP -= hp;
    }

    public void JustRemove()
    {
        // Removes the unit like Death does, but grants no coins, adds nothing to statistics and
        // plays no sound. Only the explode animation runs.
        EnemyManager.Instance.ActiveUnits.Remove(this);
        UnitData.HP = 0;
        ShootingTarget = null;
        Track.Unit = null;

        StartCoroutine(Dying(DeathType.Explode));
    }

    public void Death(DeathType type)
    {
        EnemyManager.Instance.ActiveUnits.Remove(this);
        UnitData.HP = 0;
        ShootingTarget = null;
        Track.Unit = null;

        // Rewards are only paid while a level and wave are active and the death is not a
        // MassDeath.
        if (GameManager.Instance.CurrentLVL > -1 && WavesManager.Instance.CurrentWaveIndex > -1 && type != DeathType.MassDeath)
        {
            // The value is truncated to int. For example, XP 10 with an XPMultiplier of 1.5 gives
            // 15 coins, and with a SlowedXPMultiplier of 2 a slowed unit pays 30. The statistic
            // always records the unslowed 15.
            int coinsPerUnit = (int)(UnitData.XP * WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][WavesManager.Instance.CurrentWaveIndex].XPMultiplier);
            bool slowed = (transform.GetComponent<EnemyObstacleCollisions>())._isSlowed;

            if (slowed)
            {
                Player.Instance.Storage.CurrentCoins += (int)(coinsPerUnit * AbilityManager.Instance.SlowedXPMultiplier);
            }
            else
            {
                Player.Instance.Storage.CurrentCoins += coinsPerUnit;
            }

            StatisticsManager.Instance.StatisticsData.XPEarned += coinsPerUnit;
        }

        // From here on, MassDeath is treated as Regular for both sound and animation.
        type = (type == DeathType.MassDeath) ? DeathType.Regular : type;

        if(type == DeathType.Explode)
            GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_Explosion, -1);
        else
            GameSound.Instance.PlaySound(GameSound.SoundType.Enemy_Death, -1);

        StatisticsManager.Instance.StatisticsData.EnemiesKilled++;

        FlurryController.Instance.LogEvent("Enemy_Killed");

        StartCoroutine(Dying(type));
    }

    /// <summary>
    /// Shows the tap button's first child for one second.
    /// </summary>
    public IEnumerator Delay()
    {
        TapButton.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        TapButton.transform.GetChild(0).gameObject.SetActive(false);
    }

    IEnumerator Dying(DeathType type)
    {
        int deathInt = 0;
        string deathString = "";

        switch(type)
        {
            case DeathType.Regular:
                // Random.Range with int arguments excludes the maximum, so this picks death clips
                // 1 to 4, and the explode case picks 1 or 2.
                deathInt = Random.Range(1, 5);
                deathString = "Enemy_T_Marine_Death" + deathInt;
                break;
            case DeathType.Explode:
                deathInt = Random.Range(1, 3);
                deathString = "Enemy_T_Marine_DeathExplode" + deathInt;
                break;
        }

        Animators[0].Play(deathString);
        Animators[1].Play(deathString);

        ShowDeathScores();

        // Play takes effect on the next frame; until then the state is the old, perhaps looping one.
        yield return null;

        // Waits for the side actually shown, given by LeftOrRightFlag, to finish one pass of the
        // death clip.
        while (Animators[LeftOrRightFlag].GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }

        HideDeathScores();

        yield return new WaitForSeconds(2);
        Animators[0].Play("Enemy_Trooper_Idle");
        Animators[1].Play("Enemy_Trooper_Idle");

        // The unit is parked far off-screen before it goes back to the pool.
        transform.position = Vector3.one * 1000;

        yield return new WaitForSeconds(2);

        // Put must come after the delays, since the pooled object may be re-enabled and reused
        // straight away.
        EnemyManager.Instance.EnemiesPools[(int)UnitData.EType].Put(gameObject);

        // When the last active unit finishes dying, the coroutine stops if more waves remain in
        // the current level. Otherwise, or with no level set, it triggers a win-state GameOver
        // once.
        if(EnemyManager.Instance.ActiveUnits.Count <= 0)
        {
            if (GameManager.Instance.CurrentLVL > -1 &&
                WavesManager.Instance.CurrentWaveIndex < WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL].Count - 1)
            {
                yield break;
            }
            else if (GameManager.Instance.State != GameManager.GameState.GameOver)
            {
                GameManager.Instance.GameOver(true);
                Debug.Log("GAME OVER");
            }
        }
    }

    public void ShowDeathScores()
    {
        if (DeathPointsHolder != null)
            DeathPointsHolder.gameObject.SetActive(true);

        if (DeathPointsTextMesh != null)
        {
            // The popup shows the product as a float before truncation, so it can differ from the
            // coins actually paid.
            if (WavesManager.Instance.CurrentWaveIndex >= 0 && GameManager.Instance.CurrentLVL >= 0)
                DeathPointsTextMesh.text = "+" + UnitData.XP * WavesManager.Instance.Waves[GameManager.Instance.CurrentLVL][WavesManager.Instance.CurrentWaveIndex].XPMultiplier;
        }
    }

    public void HideDeathScores()
    {
        if (DeathPointsHolder != null)
            DeathPointsHolder.gameObject.SetActive(false);

        if (DeathPointsTextMesh != null)
        {
            DeathPointsTextMesh.text = string.Empty;
        }
    }
}
