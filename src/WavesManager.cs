/*
 * Builds per-level wave lists from two CSV assets in Awake, then in Update spawns each next wave
 * once the battle camera has finished moving out, no enemies remain and the wave's delay has
 * passed. CurrentWaveIndex is shared by Update, SpawnWave, Enable and Reset, and it indexes the
 * list for GameManager.Instance.CurrentLVL. Enemy column j of a wave spawns on UnitTracks[j].
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class WavesManager : MonoBehaviour 
{
    public static WavesManager Instance;
    public Dictionary<int, List<Wave>> Waves;
    public int CurrentWaveIndex;
    public float CurrentWaveTime;
    public UITweenScale NewWaveSign;
    public Transform UnitTracksHolder;
    public List<UnitTrack> UnitTracks;
    public TextAsset WavesCSV;
    public TextAsset FunCSV;
    #region unity callbacks
    /// <summary>
    /// Instance is set first so other objects can reach this manager once Awake has run.
    /// </summary>
    public void Awake()
    {
        Instance = this;        
        // Track order follows the child hierarchy, and it must match the CSV enemy column order.
        UnitTracks = UnitTracksHolder.GetComponentsInChildren<UnitTrack>().ToList();
        string[,] grid = CSVReader.SplitCsvGrid(WavesCSV.text);
        string[,] funGrid = CSVReader.SplitCsvGrid(FunCSV.text);
        Waves = new Dictionary<int, List<Wave>>();

        // grid is indexed [column, row]: row 0 is skipped as a header, and the last row index is
        // not read because the bound is exclusive.
        for (int i = 1; i < grid.GetUpperBound(1); i++)
        {
            Wave wave = new Wave();
            // Columns before the last eleven are enemy slots; with a last column index of 15,
            // columns 0–4 are enemies, 5–14 are stats and 15 is unread. FunCSV must use the same
            // cells for its values.
            for (int j = 0; j < grid.GetUpperBound(0) - 10; j++)
            {

                wave.EnemiesInWave.Add(new EnemyInWave { EnemyType = (EnemyUnit.EnemyType)int.Parse(grid[j, i]), FunType = int.Parse(funGrid[j, i])});
            }
            // Stats are read from the end of the row, so adding an enemy column never shifts them.
            // The sheet writes decimals with a dot on every device.
            wave.TowerHP = float.Parse(grid[grid.GetUpperBound(0) - 10, i], CultureInfo.InvariantCulture);
            wave.HPMultiplier = float.Parse(grid[grid.GetUpperBound(0) - 9, i], CultureInfo.InvariantCulture);
            wave.XPMultiplier = float.Parse(grid[grid.GetUpperBound(0) - 8, i], CultureInfo.InvariantCulture);
            wave.DamageMultiplier = float.Parse(grid[grid.GetUpperBound(0) - 7, i], CultureInfo.InvariantCulture);
            wave.ReloadTimeMultiplier = float.Parse(grid[grid.GetUpperBound(0) - 6, i], CultureInfo.InvariantCulture);
            wave.Delay = float.Parse(grid[grid.GetUpperBound(0) - 5, i], CultureInfo.InvariantCulture);
            wave.Level = int.Parse(grid[grid.GetUpperBound(0) - 4, i]);
            wave.Star2 = int.Parse(grid[grid.GetUpperBound(0) - 3, i]);
            wave.Star3 = int.Parse(grid[grid.GetUpperBound(0) - 2, i]);
            wave.Repair = float.Parse(grid[grid.GetUpperBound(0) - 1, i], CultureInfo.InvariantCulture);
            // Waves are grouped by their Level column and kept in file order within each level.
            if (!Waves.ContainsKey(wave.Level))
            {
                Waves.Add(wave.Level, new List<Wave> {wave});
            }
            else
            {
                Waves[wave.Level].Add(wave);
            }
        }
    }
    
    private void Update()
    {
        if (GameManager.Instance.State == GameManager.GameState.Battle)
        {
            AnimatorStateInfo state = GameManager.Instance.MainCameraAnimator.GetCurrentAnimatorStateInfo(0);
            // Waves only start after the camera's out animation has played through once.
            if (state.IsName("MainCameraOut") && state.normalizedTime >= 1)
            {
                    // While enemies remain, CurrentWaveTime is pushed forward each frame, so the
                    // delay counts from when the last enemy was cleared.
                    if (EnemyManager.Instance.ActiveUnits.Count <= 0)
                    {
                        float delay = 0.0f;
                        // After Enable the index is -1, so the first wave's own Delay is used;
                        // otherwise the delay of the wave just cleared is used.
                        if (CurrentWaveIndex == -1)
                        {
                            delay = Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex + 1].Delay;
                        }
                        else
                        {
                            delay = Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].Delay;
                        }
                        if (Time.time - CurrentWaveTime > delay)
                        {
                            // Stops at the last wave: with 3 waves the index goes -1, 0, 1, 2, and
                            // at 2 the check 2 < 2 fails.
                            if (GameManager.Instance.CurrentLVL > -1 & CurrentWaveIndex < Waves[GameManager.Instance.CurrentLVL].Count - 1)
                            {
                                SpawnWave();
                                Debug.Log("SPAWN WAVE:" + CurrentWaveIndex + "ON LEVEL:" + GameManager.Instance.CurrentLVL + "WAVES COUNT:" + Waves[GameManager.Instance.CurrentLVL].Count);
                            }
                        }
                    }
                    else
                    {
                        CurrentWaveTime = Time.time;
                    }
            }
        }
    }
    #endregion
    #region private Methods
    /// <summary>
    /// One enemy slot in a wave; FunType is read from the matching FunCSV cell.
    /// </summary>
    public class EnemyInWave
    {
        public EnemyUnit.EnemyType EnemyType;
        public int FunType;
    }

    [System.Serializable]
    public class Wave
    {
        public List<EnemyInWave> EnemiesInWave = new List<EnemyInWave>();
        public float TowerHP;
        public float HPMultiplier;
        public float XPMultiplier;
        public float DamageMultiplier;
        public float ReloadTimeMultiplier;
        public float Delay;
        public int Level;
        public int Star2;
        public int Star3;
        public float Repair;
        public float Damage;
    }

    /// <summary>
    /// Advances the index before reading the wave, so the wave spawned is the one after the
    /// previous index, and it counts toward WavesSurvived.
    /// </summary>
    public void SpawnWave()
    {
        this.CurrentWaveIndex++;
        StatisticsManager.Instance.StatisticsData.WavesSurvived++;
        NewWaveSign.StartAnimation();
        for (int i = 0; i < Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].EnemiesInWave.Count; i++)
        {
            // Slots of type None leave their track empty, and every other slot is spawned with the
            // wave's multipliers.
            if (Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].EnemiesInWave[i].EnemyType != EnemyUnit.EnemyType.None)
            {
                EnemyManager.Instance.SpawnUnit(UnitTracks[i], Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].EnemiesInWave[i].EnemyType,
                    Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].HPMultiplier, Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].DamageMultiplier,
                     Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].ReloadTimeMultiplier, Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].XPMultiplier, CurrentWaveIndex, Waves[GameManager.Instance.CurrentLVL][CurrentWaveIndex].EnemiesInWave[i].FunType);
            }
        }
    }
	
    /// <summary>
    /// Sets the index to -1 so that the next SpawnWave starts at wave 0.
    /// </summary>
    public void Enable()
    {
        CurrentWaveIndex = -1;
    }

    /// <summary>
    /// Sets the index to 0, so that the next SpawnWave call from Update spawns wave 1.
    /// </summary>
    public void Reset()
    {
        CurrentWaveIndex = 0;
    }
	#endregion
}
