/*
 * Drives the game's screen states and the battle flow, and turns mouse or touch presses into
 * world-space events. Private state methods such as Pause and Restart each set State, which raises
 * OnGameStateChangedEvent. They also adjust Time.timeScale and switch screens through the
 * UIInterface found in Awake. EnableBattle is the shared entry into a fight. It resets statistics
 * only when IsGameStarting is true, refills coins and starts the PlayIntro coroutine. GameOver
 * ends a fight by running a win or lose outro coroutine; that coroutine resets enemies and waves
 * and, on a win, records level progress. Awake must run before the rest, since it caches the
 * interface and the structures array used by the HUD logic.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if more than one GameManager wakes, the last one overwrites it.
    /// </summary>
    public static GameManager Instance;
    public ChartboostController ChartboostController;
    public enum GameState
    {
        MainMenu,
        SelectLevel,
        Battle,
        Pause,
        GameOver,
        Tutorial,
        LevelComplete,
    }

    public int LevelCount = 10;
    public Color HPBarFullColor = Color.green;
    public Color HPBarHalfColor = Color.yellow;
    public Color HPBarBadColor = Color.red;
    public Color LevelFinishedColor = Color.yellow;
    public Color LevelNotFinishedColor = Color.red;
    public Color LevelFreeColor = new Color(29 / 255f, 158 / 255f, 22 / 255f);

    [HideInInspector] public int WaveCount;

    /// <summary>
    /// -1 means no level is selected, and the menu screens reset it to that. Battle and PlayNext
    /// set it as a zero-based level index.
    /// </summary>
    [HideInInspector] public int CurrentLVL = -1;

    /// <summary>
    /// When true, the next EnableBattle plays the start sound and resets statistics. SelectLevel,
    /// Restart and PlayNext set it before entering a battle, and EnableBattle clears it.
    /// </summary>
    [HideInInspector] public bool IsGameStarting = true;

    [HideInInspector] public bool IsTutor2Shown;

    /// <summary>
    /// Set by the main-menu branch of Update when the ad controller reports a loaded interstitial.
    /// </summary>
    private bool _isFullScreenADShownAtStartup;

    /// <summary>
    /// Every Structure found in the scene when Awake runs; structures created afterwards are not in
    /// this array.
    /// </summary>
    private Structure[] _structures;

    private GameState _state;
    private UIInterface Interface;

    public event System.Action<GameState> OnGameStateChangedEvent;

    public event System.Action<Vector3> OnEnvironmentTapedEvent;

    public event System.Action<Vector3> OnEnvironmentMovingEvent;

    public event System.Action<Vector3> OnEnvironmentReleasedTapEvent;

    public event System.Action OnRestartGameEvent;

    /// <summary>
    /// The setter raises OnGameStateChangedEvent on every assignment, even when the new value
    /// equals the current one.
    /// </summary>
    public GameState State
    {
        get { return _state; }
        set
        {
            _state = value;
            if (OnGameStateChangedEvent != null) OnGameStateChangedEvent(value);
        }
    }

    public Structure[] AllStructures
    {
        get { return _structures; }
    }

    public Animator MainCameraAnimator;
    public GameObject TrooperIntro;
    public tk2dTextMesh TrooperIntro1TextMesh;
    public tk2dTextMesh TrooperIntro2TextMesh;
    public GameObject TrooperOutro;

    private void MainMenu()
    {
        State = GameState.MainMenu;
        // Resetting timeScale matters because Pause and EnableTutorial leave it at 0.
        Time.timeScale = 1;
        CurrentLVL = -1;
        Interface.EnableMainMenu();
        EnemyManager.Instance.Reset();
        WavesManager.Instance.Reset();
        GameMusic.Instance.SwitchMusicPlayingState(true);
        MainCameraAnimator.Play("MainCameraIn");
        TrooperIntro.SetActive(false);
        TrooperOutro.SetActive(false);
        ChartboostController.ShowFullScreenAD();
    }

    private void SelectLevel()
    {
        // Set here so the battle chosen from this screen starts with fresh statistics.
        IsGameStarting = true;
        State = GameState.SelectLevel;
        CurrentLVL = -1;
        Interface.EnableLevelSelect();
    }

    /// <summary>
    /// The level comes from the tapped item's object name, read as a one-based number; for example,
    /// an item named 3 gives CurrentLVL 2.
    /// </summary>
    private void Battle(tk2dUIItem level = null)
    {
        if (level != null)
        {
            // If the name does not parse, TryParse sets CurrentLVL to 0, so the decrement gives
            // -1; EnableBattle then logs an error but still starts.
            int.TryParse(level.transform.name, out CurrentLVL);
            CurrentLVL--;
        }
        else
        {
            // With no item, CurrentLVL keeps whatever value it already had.
            Debug.LogError("Starting at unknown level.");
        }

        // An index up to the number of saved levels is allowed, which is any recorded level or the
        // first one after them. For example, with 3 saved entries, indexes 0 to 3 start a battle
        // and 4 only logs a warning.
        if (CurrentLVL <= LevelManager.Instance.LevelData.Count)
        {
            Debug.Log("Starting from menu with lvl index = " + CurrentLVL);
            EnableBattle(CurrentLVL);
        }
        else
        {
            Debug.LogWarning("Complete previous level first.");
        }
    }

    /// <summary>
    /// Shared by Battle, Restart and PlayNext. A negative index is only logged, and the battle
    /// setup continues.
    /// </summary>
    private void EnableBattle(int lvlIndex)
    {
        if (lvlIndex < 0) Debug.LogError("Incorrect level index passed. " + lvlIndex);
        Interface.EnableBattle();
        State = GameState.Battle;
        GameMusic.Instance.SwitchMusicPlayingState(false);
        Time.timeScale = 1;
        if (IsGameStarting)
        {
            GameSound.Instance.PlaySound(GameSound.SoundType.Battle_Begin, -1);
            ResetGameStats();
        }

        // Coins are refilled to the base amount on every entry, whether or not statistics were
        // reset.
        Player.Instance.Storage.CurrentCoins = Player.Instance.BaseCoins;
        WavesManager.Instance.Enable();
        // Started by name so that Restart can stop it with StopCoroutine using the same string.
        StartCoroutine("PlayIntro");

        // Cleared so that statistics are reset only on entries that set the flag again first.
        IsGameStarting = false;

        Interface.IsTutor1Shown = false;
        IsTutor2Shown = false;
    }

    private void Pause()
    {
        State = GameState.Pause;
        // A timeScale of 0 also halts WaitForSeconds, so a running intro or outro coroutine waits
        // until time resumes.
        Time.timeScale = 0;
        Interface.EnablePause();
    }

    /// <summary>
    /// Used both to leave Pause and to dismiss a tutorial, which is why it also hides the tutorial
    /// overlay.
    /// </summary>
    private void Continue()
    {
        State = GameState.Battle;
        Time.timeScale = 1;
        Interface.DeactivateTutorial();
        Interface.EnableBattle();
    }

    public void GameOver(bool isWin)
    {
        // The local record is taken from TimeSurvived before any reset, so it holds this battle's
        // length.
        State = GameState.GameOver;
        StatisticsManager.Instance.SetLocalRecord();
        Time.timeScale = 1;
        // timeScale is set to 1 just above so that the outro's WaitForSeconds delays can elapse.
        if (isWin)
        {
            // Win bonus is the mine's remaining HP as a percentage, e.g. 450 of 600 HP adds 75
            // coins; the division is done in floats so a damaged mine adds its share too.
            Player.Instance.Storage.CurrentCoins += (int)((float)Player.Instance.Mine.HP / Player.Instance.Mine.FullHP * 100);
            GameSound.Instance.PlaySound(GameSound.SoundType.Battle_Win, -1);
            StartCoroutine("PlayOutroWin");
        }
        else
        {
            GameSound.Instance.PlaySound(GameSound.SoundType.Battle_Loose, -1);
            StartCoroutine("PlayOutroLoose");
        }

        ChartboostController.ShowFullScreenAD();
    }

    public void EnableTutorial(int index)
    {
        // Freezes time like Pause does; Update calls Continue on the next press or touch to
        // resume.
        Time.timeScale = 0;
        State = GameState.Tutorial;
        Interface.EnableTutorial(index);
    }

    private void Restart()
    {
        // Stopping the intro and outro first keeps their delayed resets and screen changes from
        // landing in the new battle.
        StopCoroutine("PlayOutroWin");
        StopCoroutine("PlayOutroLoose");
        StopCoroutine("PlayIntro");
        // Shows the pause button again, because a stopped coroutine may have hidden it and will
        // not reach its own re-enable line.
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(true);
        IsGameStarting = true;
        EnemyManager.Instance.Reset();
        WavesManager.Instance.Reset();
        EnableBattle(CurrentLVL);
        // Listeners are told only after the new battle has been set up.
        if (OnRestartGameEvent != null) OnRestartGameEvent();
    }

    private void PlayNext()
    {
        IsGameStarting = true;
        // Moves to the next zero-based level after the current one.
        CurrentLVL++;
        EnableBattle(CurrentLVL);
    }

    private void Awake()
    {
        Instance = this;
        // Requires a GameObject named GUI that carries a UIInterface; if either is missing, this
        // line throws.
        Interface = GameObject.Find("GUI").GetComponent<UIInterface>();
        _structures = FindObjectsOfType<Structure>();
    }

    private void Start()
    {
        // Unity runs every Awake before any Start, so the other managers' Instance fields are set
        // before MainMenu uses them.
        MainMenu();
    }

    private void ResetGameStats()
    {
        StatisticsManager.Instance.Reset();
    }

    private void Update()
    {
        if (State == GameState.Battle)
        {
            // Time.deltaTime is scaled, so time spent paused or in a tutorial adds nothing.
            StatisticsManager.Instance.StatisticsData.TimeSurvived += Time.deltaTime;
        }
        // A press on a structure toggles its HUD between the full and game views. A press
        // elsewhere collapses other healthy HUDs and raises OnEnvironmentTapedEvent with the hit
        // point. A press on a UI-tagged collider disables abilities.
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                // Tags match case-insensitively by substring. A structure hit while the camera's
                // orthographic size is below 1 fails this test and falls to the next branch. Since
                // its tag lacks "ui", that branch treats it as environment.
                if (hitInfo.collider.tag.ToLower().Contains("structure") && Player.Instance.MainCam.orthographicSize >= 1)
                {
                    var hud = hitInfo.collider.transform.GetComponent<Structure>().HUD;
                    if (hud.IsFullHUDShowing)
                    {
                        hud.EnableGameHUD();
                    }
                    else
                    {
                        hud.EnableFullHUD(true);
                    }
                    // The tapped structure is excluded so that the view just chosen for it is
                    // kept.
                    EnableStructureHUD(hitInfo.collider.transform.GetComponent<Structure>());
                }
                else if (!hitInfo.collider.tag.ToLower().Contains("ui"))
                {
                    if (Player.Instance.MainCam.orthographicSize >= 1)
                    {
                        EnableStructureHUD();
                    }
                    if (OnEnvironmentTapedEvent != null) OnEnvironmentTapedEvent(hitInfo.point);
                }
                else if (hitInfo.collider.tag.ToLower().Contains("ui"))
                {
                    AbilityManager.Instance.DisableAllAbilities();
                }
            }
            // Any press during a tutorial resumes the battle, even one whose ray hits nothing.
            if (State == GameState.Tutorial)
            {
                Continue();
            }
        }

        // While the button is held, the point under the pointer is reported every frame, whatever
        // the state.
        if (Input.GetMouseButton(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (OnEnvironmentMovingEvent != null) OnEnvironmentMovingEvent(hitInfo.point);
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo))
            {
                if (OnEnvironmentReleasedTapEvent != null) OnEnvironmentReleasedTapEvent(hitInfo.point);
            }
        }

        // Touch input runs when the mouse path above has not run this frame, as on devices that
        // also report touches as mouse clicks; only the first touch is read.
        int fingerCount = Input.touchCount;
        if (fingerCount > 0 && !Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
        {
            Touch touch = Input.GetTouch(0);
            Ray ray = Camera.main.ScreenPointToRay(touch.position);
            RaycastHit hitInfo;
            // A touch that has just begun takes the same structure, environment and UI branches as
            // a mouse press.
            if (touch.phase == TouchPhase.Began && Physics.Raycast(ray, out hitInfo))
            {
                if (hitInfo.collider.tag.ToLower().Contains("structure") && Player.Instance.MainCam.orthographicSize >= 1)
                {
                    var hud = hitInfo.collider.transform.GetComponent<Structure>().HUD;
                    if (hud.IsFullHUDShowing)
                    {
                        hud.EnableGameHUD();
                    }
                    else
                    {
                        hud.EnableFullHUD(true);
                    }
                    EnableStructureHUD(hitInfo.collider.transform.GetComponent<Structure>());
                }
                else if (!hitInfo.collider.tag.ToLower().Contains("ui"))
                {
                    if (Player.Instance.MainCam.orthographicSize >= 1)
                    {
                        EnableStructureHUD();
                    }
                    if (OnEnvironmentTapedEvent != null) OnEnvironmentTapedEvent(hitInfo.point);
                }
                else if (hitInfo.collider.tag.ToLower().Contains("ui"))
                {
                    AbilityManager.Instance.DisableAllAbilities();
                }
            }
            if (touch.phase == TouchPhase.Moved && Physics.Raycast(ray, out hitInfo))
            {
                if (OnEnvironmentMovingEvent != null) OnEnvironmentMovingEvent(hitInfo.point);
            }
            if (touch.phase == TouchPhase.Ended && Physics.Raycast(ray, out hitInfo))
            {
                if (OnEnvironmentReleasedTapEvent != null) OnEnvironmentReleasedTapEvent(hitInfo.point);
            }
            // The first touched frame in Tutorial calls Continue, which sets State to Battle, so
            // later frames do not call it again.
            if (State == GameState.Tutorial)
            {
                Continue();
            }
        }

        // Only the main-menu case does any work: it consumes the controller's loaded flag and
        // records it in _isFullScreenADShownAtStartup. LevelComplete has no case, so that state
        // would reach the default log.
        switch (State)
        {
            case GameState.MainMenu:

                if (ChartboostController.IsInterstitialLoaded == true)
                {
                    _isFullScreenADShownAtStartup = true;
                    ChartboostController.IsInterstitialLoaded = false;
                }
                break;

            case GameState.SelectLevel:
                break;

            case GameState.Battle:
                break;

            case GameState.GameOver:
                break;

            case GameState.Pause:
                break;

            case GameState.Tutorial:
                break;

            default:
                Debug.Log("Unknown game state for Structure eventHandler");
                break;
        }
    }

    /// <summary>
    /// Switches each structure above 66% of its full HP back to the game HUD, except the one passed
    /// in; more damaged structures keep their current HUD. For example, with FullHP 300, only
    /// structures above 198 HP are switched. Passing null excludes no structure.
    /// </summary>
    private void EnableStructureHUD(Structure structure = null)
    {
        for (int i = 0; i < _structures.Length; i++)
        {
            if (_structures[i].HP > _structures[i].FullHP * 0.66f && _structures[i] != structure)
                _structures[i].HUD.EnableGameHUD();
        }
    }

    /// <summary>
    /// Shows every structure's full HUD and plays the camera's in-animation for 1.5 s. It then
    /// freezes the out-animation at speed 0 while the trooper intro shows the one-based level
    /// number for 3 s. Restoring speed 1 lets the camera move out.
    /// </summary>
    private System.Collections.IEnumerator PlayIntro()
    {
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(false);
        for (int i = 0; i < _structures.Length; i++)
        {
            _structures[i].HUD.EnableFullHUD(false);
        }
        MainCameraAnimator.Play("MainCameraIn");
        yield return new WaitForSeconds(1.5f);

        MainCameraAnimator.Play("MainCameraOut");
        MainCameraAnimator.speed = 0;
        // Deactivating before activating gives the intro object a fresh activation even if it was
        // still active from an earlier battle.
        TrooperIntro.SetActive(false);
        TrooperIntro.SetActive(true);
        TrooperIntro.GetComponent<Animator>().Play("Anim_Intro");
        TrooperIntro1TextMesh.text = "FIGHT " + (Instance.CurrentLVL + 1);
        TrooperIntro2TextMesh.text = "FIGHT " + (Instance.CurrentLVL + 1);
        yield return new WaitForSeconds(3f);

        MainCameraAnimator.speed = 1;
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(true);
    }

    /// <summary>
    /// After a 5 s outro, this shows the win screen and stores the coin total as the level score.
    /// </summary>
    private System.Collections.IEnumerator PlayOutroWin()
    {
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(false);
        MainCameraAnimator.Play("MainCameraIn");
        TrooperOutro.SetActive(true);
        yield return new WaitForSeconds(5f);
        TrooperOutro.SetActive(false);

        EnemyManager.Instance.Reset();
        WavesManager.Instance.Reset();
        Interface.EnableGameOver(true);

        // An index at or past the end of LevelData is passed on to EditLevelProgres, which appends
        // it. An existing entry is overwritten only when the new total is higher; for example,
        // stored 120 and new 90 leave 120.
        if (CurrentLVL >= LevelManager.Instance.LevelData.Count)
        {
            LevelManager.Instance.EditLevelProgres(CurrentLVL, Player.Instance.Storage.CurrentCoins);
        }
        else
        {
            if (Player.Instance.Storage.CurrentCoins > LevelManager.Instance.LevelData[CurrentLVL].Score)
            {
                LevelManager.Instance.EditLevelProgres(CurrentLVL, Player.Instance.Storage.CurrentCoins);
            }
        }
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(true);
    }

    /// <summary>
    /// Waits 5 s before moving the camera, resetting enemies and waves and showing the loss screen;
    /// no level progress is saved.
    /// </summary>
    private System.Collections.IEnumerator PlayOutroLoose()
    {
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(false);
        yield return new WaitForSeconds(5f);
        MainCameraAnimator.Play("MainCameraIn");
        EnemyManager.Instance.Reset();
        WavesManager.Instance.Reset();
        Interface.EnableGameOver(false);
        if (UIGameHUD.Instance != null) UIGameHUD.Instance.PauseButton.SetActive(true);
    }
}
