/*
 * Builds the two scenes the host can load, "Splash" and "2D", out of game objects and the game's
 * own components, and fills in the values those components read. Build2D creates cameras,
 * managers, battlefield, enemies, abilities and the GUI in an order where each builder gets the
 * objects it needs from an earlier one. GameManager is added last. The small helpers create
 * objects and give in-field buttons box colliders. Prefabs are inactive roots, and pools are
 * filled from them. Wire then sends every GUI button that has no target to GameManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The host's part that Unity's editor files would play: the splash scene and scene "2D", built with
/// the game's own classes and the editor values that their scripts read.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Engine.LoadScene calls these builders by name. Host.Start loads "Splash" first.
        Engine.RegisterScene("Splash", BuildSplash);
        Engine.RegisterScene("2D", Build2D);
    }

    static void BuildSplash()
    {
        // Two background textures of different sizes, both handed to the loader.
        var loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
        loader.Background = new Texture2D(1024, 768) { name = "SplashBackground" };
        loader.Background2X = new Texture2D(2048, 1536) { name = "SplashBackground2X" };
    }

    #region helpers
    /// <summary>
    /// Sets the parent before the local position, so x, y and z are relative to that parent.
    /// SetActive runs last, so a false flag hides the object together with its children.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, z);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static tk2dTextMesh Text(string name, Transform parent, string text = "")
    {
        var mesh = Add<tk2dTextMesh>(Obj(name, parent));
        mesh.text = text;
        return mesh;
    }

    static tk2dUIProgressBar Bar(string name, Transform parent) => Add<tk2dUIProgressBar>(Obj(name, parent));

    /// <summary>
    /// Buttons in the field sit at z -1, in front of structures at z 0 and the ground at z 5, and
    /// get a box collider tagged "UI". Host.Click taps any button that has that collider instead of
    /// clicking it. A null method becomes an empty name. A null target is filled in later by Wire.
    /// </summary>
    static GameObject Button(string name, Transform parent, GameObject target, string method, float x = 0, float y = 0, bool inField = false)
    {
        var go = Obj(name, parent, x, y, inField ? -1 : 0);
        var item = Add<tk2dUIItem>(go);
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method ?? "";
        Add<tk2dUISoundItem>(go);
        if (inField) Collider(go, 0.25f, 0.15f, "UI");
        return go;
    }

    static BoxCollider Collider(GameObject go, float w, float h, string tag)
    {
        var box = Add<BoxCollider>(go);
        // Depth is a fixed 0.1, and only width and height vary by caller.
        box.size = new Vector3(w, h, 0.1f);
        go.tag = tag;
        return box;
    }

    /// <summary>
    /// The filler and the pool share one object, and the pool keeps a reference to the filler that
    /// holds the prefab and the count.
    /// </summary>
    static GameObjectPool Pool(string name, Transform parent, GameObject prefab, int count)
    {
        var go = Obj(name, parent);
        var filler = Add<SimpleGameObjectsPoolFiller>(go);
        filler.prefab = prefab;
        filler.count = count;
        var pool = Add<GameObjectPool>(go);
        pool.filler = filler;
        return pool;
    }

    /// <summary>
    /// Reads from a "Data" folder beside the running program, so the file must be copied there with
    /// the build.
    /// </summary>
    static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))) { name = file };

    /// <summary>Prefabs are not in the scene: inactive roots that nothing finds or updates.</summary>
    static GameObject Prefab(string name) => Obj(name, null, 0, 0, 0, false);
    #endregion

    static void Build2D()
    {
        // Cameras: the main one, animated by the intro, and the player's zoom camera.
        var mainCamera = Obj("Main Camera", null, 0, 0, -10);
        // Gives the MainCamera tag to this camera, the one that Camera.main and Host's screen
        // conversions use.
        mainCamera.tag = "MainCamera";
        Add<Camera>(mainCamera).orthographicSize = 2.5f;
        var cameraAnimator = Add<Animator>(mainCamera);
        var playerCamera = Obj("Player Camera", null, 0, 0, -10);
        playerCamera.tag = "Player";
        Add<Camera>(playerCamera).orthographicSize = 2.5f;

        Add<GameSettings>(Obj("GameSettings"));
        Add<StatisticsManager>(Obj("StatisticsManager"));
        Add<LevelManager>(Obj("LevelManager"));
        Add<FlurryController>(Obj("FlurryController"));
        var gameCenter = Obj("GameCenterController");
        Add<GameCenterController>(gameCenter);
        Add<MobileAppTracker>(Obj("MobileAppTracker"));
        var sound = BuildSound();
        var music = Obj("GameMusic");
        var musicSource = Add<AudioSource>(music);
        musicSource.clip = Resources.Load<AudioClip>("Music/MainTheme");
        Add<GameMusic>(music).GameMusicSource = musicSource;

        // Towers come from the field builder, enemies need those towers, and the GUI needs the
        // sound, music, abilities, enemies and waves built before it.
        BuildField(out var towers);
        var enemyManager = BuildEnemies(towers, out var waves);
        var abilityManager = BuildAbilities();
        var gui = BuildGui(sound, music, gameCenter, abilityManager, enemyManager, waves);

        // Last, so that every screen and structure has started before GameManager.Start opens the menu.
        var gm = Obj("GameManager");
        var manager = Add<GameManager>(gm);
        // Three, matching the three level buttons that BuildGui creates.
        manager.LevelCount = 3;
        manager.ChartboostController = Add<ChartboostController>(gm);
        manager.MainCameraAnimator = cameraAnimator;
        manager.TrooperIntro = Obj("TrooperIntro", gm.transform);
        Add<Animator>(manager.TrooperIntro);
        manager.TrooperIntro1TextMesh = Text("IntroText1", manager.TrooperIntro.transform);
        manager.TrooperIntro2TextMesh = Text("IntroText2", manager.TrooperIntro.transform);
        manager.TrooperOutro = Obj("TrooperOutro", gm.transform);
        Text("OutroText", manager.TrooperOutro.transform, "VICTORY");
        // Runs after BuildGui, so every GUI button created with a null target is pointed at this
        // GameManager.
        Wire(gui, gm);
    }

    static GameObject BuildSound()
    {
        var go = Obj("GameSound");
        var keys = new List<string>();
        // Each sound type gets one child AudioSource named after the key. Enemy_Tap and
        // Enemy_Death get five numbered keys each, for example "Enemy_Tap0" to "Enemy_Tap4", and
        // Enemy_FunAnim gets eight, from 0 to 7.
        foreach (GameSound.SoundType type in Enum.GetValues(typeof(GameSound.SoundType)))
        {
            if (type == GameSound.SoundType.Enemy_Tap || type == GameSound.SoundType.Enemy_Death)
                for (int i = 0; i < 5; i++) keys.Add(type + i.ToString());
            else if (type == GameSound.SoundType.Enemy_FunAnim)
                for (int i = 0; i < 8; i++) keys.Add(type + i.ToString());
            else keys.Add(type.ToString());
        }
        keys.Add("Battle_Ambient");
        keys.Add("GameOver_CountScores_Ambient");
        foreach (var key in keys)
            Add<AudioSource>(Obj(key, go.transform)).clip = Resources.Load<AudioClip>("Sounds/" + key);
        // Added after the children, so the AudioSources already exist when GameSound starts.
        Add<GameSound>(go);
        return go;
    }

    #region battlefield
    /// <summary>
    /// Paired by index with TowerPositions and with the player's tower slots assigned below. The
    /// signs of each position also pick which corner that tower's tracks come from in BuildEnemies.
    /// </summary>
    static readonly string[] TowerNames = { "TopRightTower", "TopLeftTower", "BotRightTower", "BotLeftTower" };
    static readonly float[,] TowerPositions = { { 1.2f, 0.9f }, { -1.2f, 0.9f }, { 1.2f, -0.9f }, { -1.2f, -0.9f } };

    static void BuildField(out List<Tower> towers)
    {
        var field = Obj("Battlefield");
        // A 20×20 collider behind everything at z 5. A tap on open field hits it, and since it
        // carries no tk2dUIItem, Host.Tap clicks nothing there.
        Collider(Obj("Ground", field.transform, 0, 0, 5), 20, 20, "Untagged");

        var go = Obj("Player");
        Add<Storage>(go);
        var player = Add<Player>(go);
        player.BaseCoins = 100;
        player.MineHPMultiplier = 2;

        var mine = Structure<Mine>("Mine", field.transform, 0, 0);
        mine.BaseGoldProduction = 10;
        mine.BaseProductionTime = 1;
        mine.BaseCapacity = 100;
        var mineHud = OldHud<UIMineHUD>("MineHUD", mine);
        mineHud.GrabMoneyButton = Obj("GrabMoney", mineHud.transform).transform;
        player.Mine = mine;

        towers = new List<Tower>();
        for (int i = 0; i < 4; i++)
        {
            // Tower i takes TowerNames[i] and the i-th row of TowerPositions, so tower 0 is
            // TopRightTower at (1.2, 0.9).
            var tower = Structure<Tower>(TowerNames[i], field.transform, TowerPositions[i, 0], TowerPositions[i, 1]);
            tower.ID = i;
            tower.BaseDamage = 10;
            tower.ReloadSpeed = 0.5f;
            // Eight directions are built for heads and cannons, and these indexes pick four of
            // them: 1, 3, 5 and 7.
            tower.RotationIndexes = new[] { 1, 3, 5, 7 };
            tower.Heads = new Transform[8];
            tower.TowerCanon.CanonDirections = new Transform[8];
            tower.TowerCanon.CanonSprites = new tk2dSprite[8];
            tower.TowerCanon.CanonBooms = new Transform[8];
            // Each direction d fills slot d in all four arrays. Every cannon gets a muzzle at
            // (0.1, 0.1) and a boom point of its own.
            for (int d = 0; d < 8; d++)
            {
                tower.Heads[d] = Obj("Head" + d, tower.transform).transform;
                var direction = Obj("Canon" + d, tower.transform);
                Obj("Muzzle", direction.transform, 0.1f, 0.1f);
                tower.TowerCanon.CanonDirections[d] = direction.transform;
                tower.TowerCanon.CanonSprites[d] = Add<tk2dSprite>(direction);
                tower.TowerCanon.CanonBooms[d] = Obj("Boom" + d, direction.transform).transform;
            }
            towers.Add(tower);
        }
        player.TopRightTower = towers[0];
        player.TopLeftTower = towers[1];
        player.BotRightTower = towers[2];
        player.BotLeftTower = towers[3];

        // The only structure that is not built at startup.
        Structure<Academy>("Academy", field.transform, 0, 1.3f).IsBuiltAtStartup = false;
        OldHud<UIArmoryHUD>("ArmoryHUD", Structure<Armory>("Armory", field.transform, 0, -1.3f));
        Structure<ManaStorage>("ManaStorage", field.transform, -0.6f, 0);
        var totemHud = OldHud<UITotemHUD>("TotemHUD", Structure<Totem>("Totem", field.transform, 0.6f, 0));
        totemHud.LocalExplosionButtonON = Obj("LocalExplosionButtonON", totemHud.transform);
        totemHud.LocalExplosionButtonOFF = Obj("LocalExplosionButtonOFF", totemHud.transform);
        totemHud.BarbedWireButtonON = Obj("BarbedWireButtonON", totemHud.transform);
        totemHud.BarbedWireButtonOFF = Obj("BarbedWireButtonOFF", totemHud.transform);
        totemHud.LocalExplosionOnText = Text("LocalExplosionOnText", totemHud.transform);
        totemHud.LocalExplosionOffText = Text("LocalExplosionOffText", totemHud.transform);
        totemHud.BarbedWireOnText = Text("BarbedWireOnText", totemHud.transform);
        totemHud.BarbedWireOffText = Text("BarbedWireOffText", totemHud.transform);
    }

    static T Structure<T>(string name, Transform field, float x, float y) where T : Structure
    {
        var go = Obj(name, field, x, y);
        // Every structure has a 0.5×0.5 collider tagged "Structure" at z 0. It sits behind its
        // in-field HUD buttons at z -1, so a tap on a button reaches the button first.
        Collider(go, 0.5f, 0.5f, "Structure");
        var structure = Add<T>(go);
        structure.BaseHP = 100;
        structure.BuildPriceMultiplier = 1.5f;
        structure.IsBuiltAtStartup = true;
        // The intact model is active. Ruins and both damage models start hidden, which Host.Show
        // reads as "intact".
        structure.MainStructure = Obj("Model", go.transform).transform;
        structure.DestroyedStructure = Obj("Ruins", go.transform, 0, 0, 0, false).transform;
        structure.DamageTransforms.Add(Obj("DamageModel0", go.transform, 0, 0, 0, false).transform);
        structure.DamageTransforms.Add(Obj("DamageModel1", go.transform, 0, 0, 0, false).transform);
        structure.HitPoint = Obj("HitPoint", go.transform, 0, 0.1f).transform;

        var hud = Add<UIStructureHUDD>(Obj("HUD", go.transform));
        hud.HPBar = Obj("HPBar", hud.transform, 0, 0.35f);
        Add<tk2dUIProgressBar>(hud.HPBar);
        hud.HPSpriteBG = Add<tk2dClippedSprite>(hud.HPBar);
        // RepairButtonON and BuildButtonON both send "Repair" to the structure's own object, one
        // 0.35 below its centre and one at it.
        hud.RepairButtonON = Button("RepairButtonON", hud.transform, go, "Repair", 0, -0.35f, true);
        // Takes the same spot as RepairButtonON and has a UI collider but no tk2dUIItem, so a tap
        // on it hits the collider and clicks nothing.
        hud.RepairButtonOFF = Obj("RepairButtonOFF", hud.transform, 0, -0.35f, -1);
        Collider(hud.RepairButtonOFF, 0.25f, 0.15f, "UI");
        hud.BuildButtonON = Button("BuildButtonON", hud.transform, go, "Repair", 0, 0, true);
        return structure;
    }

    /// <summary>The older HUD kind, which the Mine, the Armory and the Totem carry beside their UIStructureHUDD.</summary>
    static T OldHud<T>(string name, Structure structure) where T : UIStructureHUD
    {
        // Every field gets a child object or text mesh of its own, and the mine, armory and totem
        // each add their own extra objects after this returns.
        var hud = Add<T>(Obj(name, structure.transform));
        hud.HP = Text("HPText", hud.transform);
        hud.FullHP = Text("FullHPText", hud.transform);
        hud.FullRepairCostON = Text("RepairCostON", hud.transform);
        hud.FullRepairCostOFF = Text("RepairCostOFF", hud.transform);
        hud.HPBar = Obj("OldHPBar", hud.transform);
        hud.HPProgress = Add<tk2dUIProgressBar>(hud.HPBar);
        hud.HPSpriteBG = Add<tk2dClippedSprite>(hud.HPBar);
        hud.RepairButtonON = Obj("OldRepairON", hud.transform);
        hud.RepairButtonOFF = Obj("OldRepairOFF", hud.transform);
        hud.BuildButtonON = Obj("OldBuildON", hud.transform);
        return hud;
    }
    #endregion

    #region enemies
    static EnemyManager BuildEnemies(List<Tower> towers, out WavesManager waves)
    {
        var go = Obj("EnemyManager");
        // Only indexes 1, 3 and 4 have stats and enemy pools. The entries at other indexes are
        // empty units or null pools, so the list keeps the enum's positions.
        var manager = Add<EnemyManager>(go);
        // Units and the pools are indexed by EnemyUnit.EnemyType.
        manager.Units = new List<EnemyUnit.Unit>
        {
            new EnemyUnit.Unit(),
            new EnemyUnit.Unit { HP = 30, XP = 10, Damage = 5, ReloadSpeed = 1.5f, TravelSpeed = 0.25f, NearRadius = 0.5f, FarRadius = 1 },
            new EnemyUnit.Unit(),
            new EnemyUnit.Unit { HP = 40, XP = 15, Damage = 3, ReloadSpeed = 0.5f, TravelSpeed = 0.2f, NearRadius = 0.5f, FarRadius = 1 },
            new EnemyUnit.Unit { HP = 60, XP = 25, Damage = 15, ReloadSpeed = 3, TravelSpeed = 0.15f, NearRadius = 0.5f, FarRadius = 1.5f },
            new EnemyUnit.Unit(),
            new EnemyUnit.Unit(),
        };
        var pools = go.transform;
        manager.EnemiesPools = new List<GameObjectPool> { null, Pool("MarinePool", pools, EnemyPrefab("EnemyMarine"), 8), null,
            Pool("MachineGunnerPool", pools, EnemyPrefab("EnemyMachineGunner"), 8), Pool("BazookaManPool", pools, EnemyPrefab("EnemyBazookaMan"), 8), null, null };
        // Index 6 holds the tower shells instead of an enemy's bullets, and indexes 0, 2 and 5 are
        // null.
        manager.BulletPools = new List<GameObjectPool> { null, Pool("MarineBullets", pools, BulletPrefab("MarineBullet"), 10), null,
            Pool("MachineGunnerBullets", pools, BulletPrefab("MachineGunnerBullet"), 20), Pool("BazookaBullets", pools, BulletPrefab("BazookaRocket"), 10),
            null, Pool("TowerBullets", pools, BulletPrefab("TowerShell"), 20) };
        var explosion = Prefab("Explosion");
        var animator = Add<tk2dSpriteAnimator>(Obj("ExplosionSprite", explosion.transform));
        Add<Explosion>(explosion).SpriteAnimator = animator;
        manager.ExplosionPool = Pool("ExplosionPool", pools, explosion, 5);
        manager.Towers = towers;
        // The empty name sits at index 0, in front of the three named dances.
        manager.FunAnimationsTitle = new List<string> { "", "Enemy_T_Fun_Dance", "Enemy_T_Fun_Salute", "Enemy_T_Fun_FistUp" };
        manager.TapPointScale = new[] { Vector3.one, new Vector3(1.3f, 1.3f, 1) };

        waves = Add<WavesManager>(Obj("WavesManager"));
        waves.WavesCSV = Data("Waves.csv");
        waves.FunCSV = Data("Fun.csv");
        waves.UnitTracksHolder = Obj("UnitTracksHolder").transform;
        // Each tower faces one group of two tracks that come in from its corner of the field.
        for (int g = 0; g < 4; g++)
        {
            // The signs of the tower's position pick the quadrant. For tower 2, at (1.2, -0.9), sx
            // is 1 and sy is -1.
            float sx = TowerPositions[g, 0] > 0 ? 1 : -1, sy = TowerPositions[g, 1] > 0 ? 1 : -1;
            var group = Add<UnitGroup>(Obj("Group" + g, waves.UnitTracksHolder));
            group.ID = g;
            group.Tower = towers[g];
            towers[g].UnitGroups.Add(group);
            for (int t = 0; t < 2; t++)
            {
                // Track IDs run from 1 to 8 as g*2+t+1. Group 2 gets tracks 5 and 6.
                var track = Add<UnitTrack>(Obj("Track" + (g * 2 + t + 1), group.transform));
                track.TapID = g * 2 + t + 1;
                // The outer track lies at |y| 1.9 and the inner at 1.3. For group 2 with t 0:
                // start (4.2, -1.9), middle (3.2, -1.9), end (2.4, -1.71), since the end pulls y
                // in by 0.9.
                float y = sy * (1.9f - 0.6f * t);
                track.StartPoint = Obj("Start", track.transform, sx * 4.2f, y).transform;
                track.MiddlePoint = Obj("Middle", track.transform, sx * 3.2f, y).transform;
                track.EndPoint = Obj("End", track.transform, sx * 2.4f, y * 0.9f).transform;
                group.UnitsTracks.Add(track);
            }
            // An in-field button, so Host.Click taps it. It sends "OnGroupClicked" to the group
            // and sits at (±3, ±1.6) in the group's quadrant.
            var tap = Button("TapButton", group.transform, group.gameObject, "OnGroupClicked", sx * 3, sy * 1.6f, true);
            Add<tk2dSprite>(Obj("Target", tap.transform));
            group.TapButton = tap.transform;
            group.Arrow = Obj("Arrow", group.transform, sx * 3.6f, sy * 1.6f);
            Add<Animator>(group.Arrow);
        }
        return manager;
    }

    static GameObject EnemyPrefab(string name)
    {
        var go = Prefab(name);
        var unit = Add<EnemyUnit>(go);
        Add<EnemyObstacleCollisions>(go);
        Add<CircleCollider2D>(go).radius = 0.1f;
        unit.Objects = new GameObject[2];
        unit.Animators = new Animator[2];
        unit.ShootingPoints = new Transform[2];
        // Side 0 is "Left" with its muzzle at x 0.1, and side 1 is "Right" with its muzzle
        // mirrored at -0.1.
        for (int side = 0; side < 2; side++)
        {
            unit.Objects[side] = Obj(side == 0 ? "Left" : "Right", go.transform);
            unit.Animators[side] = Add<Animator>(unit.Objects[side]);
            unit.ShootingPoints[side] = Obj("Muzzle", unit.Objects[side].transform, side == 0 ? 0.1f : -0.1f, 0.05f).transform;
        }
        unit.HitPoint = Obj("HitPoint", go.transform, 0, 0.05f).transform;
        var ui = Add<UIEnemy>(Obj("UI", go.transform, 0, 0.2f));
        ui.UnitHPBar = Bar("HealthBar", ui.transform);
        ui.UnitHPBarColor = Add<tk2dSlicedSprite>(ui.UnitHPBar.gameObject);
        unit.HealthBar = ui.UnitHPBar;
        // A plain object with no tk2dUIItem or collider, so Host's Click and Tap cannot reach it.
        unit.TapButton = Obj("TapButton", go.transform);
        Obj("TapNumber", unit.TapButton.transform);
        return go;
    }

    static GameObject BulletPrefab(string name)
    {
        var go = Prefab(name);
        Add<Bullet>(go);
        return go;
    }
    #endregion

    static AbilityManager BuildAbilities()
    {
        var go = Obj("AbilityManager");
        var manager = Add<AbilityManager>(go);
        manager.AirBombCost = 10;
        manager.BarbedWireCost = 5;
        manager.MineCost = 20;
        manager.SlowSpeedCost = 5;
        manager.BarbedWireSpeedDecrease = 0.5f;
        manager.SpeedSlowAbilityEffect = 0.5f;

        var mine = Prefab("LocalExplosionMine");
        Add<CircleCollider2D>(mine).radius = 0.15f;
        // The explosion sprite starts hidden under the mine.
        Add<LocalExplosionMineController>(mine).AnimatedSprite = Obj("MineExplosion", mine.transform, 0, 0, 0, false);
        manager.LocalExplosionMinePool = Pool("MinePool", go.transform, mine, 5);

        var wire = Prefab("BarbedWire");
        Add<CircleCollider2D>(wire).radius = 0.3f;
        Add<BarbedWireController>(wire);
        manager.BarbedWirePool = Pool("BarbedWirePool", go.transform, wire, 5);

        var bomb = Prefab("AirBomb");
        Add<Animation>(bomb);
        // The radii differ per ability: mine 0.15, wire 0.3, air bomb 0.4, slower 0.5. Mass death
        // gets no collider and a pool of only two.
        Add<CircleCollider2D>(bomb).radius = 0.4f;
        Add<AirBombController>(bomb);
        manager.AirBombsPool = Pool("AirBombPool", go.transform, bomb, 5);

        var slower = Prefab("SpeedSlower");
        Add<CircleCollider2D>(slower).radius = 0.5f;
        Add<SpeedSlowerController>(slower);
        manager.SpeedSlowerPool = Pool("SpeedSlowerPool", go.transform, slower, 5);

        var massDeath = Prefab("MassDeath");
        Add<KillAllController>(massDeath);
        manager.MassDeathPool = Pool("MassDeathPool", go.transform, massDeath, 2);
        return manager;
    }

    #region GUI
    static GameObject BuildGui(GameObject sound, GameObject music, GameObject gameCenter, AbilityManager abilities, EnemyManager enemies, WavesManager wavesManager)
    {
        var gui = Obj("GUI");
        var ui = Add<UIInterface>(gui);
        // Host.Show finds this object by the name "Screens" and reports its active children as the
        // current screen.
        ui.InterfaceParent = Obj("Screens", gui.transform).transform;
        var screens = ui.InterfaceParent;

        // Main menu, with the settings panel and the marching figures.
        ui.MainMenu = Obj("MainMenu", screens);
        var menu = Add<UIMainMenu>(ui.MainMenu);
        menu.EnemyCounterTextMesh = Text("EnemyCounter", ui.MainMenu.transform);
        menu.SettingsPanel = Obj("SettingsPanel", ui.MainMenu.transform).transform;
        // Goes to the main menu object itself, not to GameManager. The two toggles below send
        // "Mute" to the sound and music objects.
        Button("Settings", ui.MainMenu.transform, ui.MainMenu, "ToggleMenuPanel");
        var soundMenu = Toggle("SoundToggle", menu.SettingsPanel, sound, "Mute");
        var musicMenu = Toggle("MusicToggle", menu.SettingsPanel, music, "Mute");
        Button("LocalRatings", menu.SettingsPanel, gui, "EnableLocalRatings");
        Button("Leaderboards", menu.SettingsPanel, gameCenter, "ShowLeaderboards");
        Button("Achievements", menu.SettingsPanel, gameCenter, "ShowAchievements");
        var guy = Prefab("MarchingGuy");
        var guyController = Add<MarchingGuyController>(guy);
        Add<Animation>(guy);
        foreach (var weapon in new[] { "Rifle", "MachineGun", "Bazooka" })
            guyController.MarchingGuyWeapon.Add(Obj(weapon, guy.transform, 0, 0, 0, false));
        guyController._explosionPool = enemies.ExplosionPool;
        // The figure clicks itself, sending "Explode" to its own object. Host.Show leaves out
        // items whose parent is named "MarchingGuys", which is this pool's object name.
        var guyItem = Add<tk2dUIItem>(guy);
        guyItem.sendMessageTarget = guy;
        guyItem.SendMessageOnClickMethodName = "Explode";
        ui.MarchingGuysPool = Pool("MarchingGuys", ui.MainMenu.transform, guy, 5);

        // Level selection: one button per level, named with its one-based number.
        ui.SelectLevel = Obj("SelectLevel", screens);
        for (int level = 1; level <= 3; level++)
        {
            // Named "1" to "3" with a null target, so Wire sends their "Battle" to GameManager.
            // The x positions are -1, 0 and 1.
            var button = Button(level.ToString(), ui.SelectLevel.transform, null, "Battle", level - 2);
            // The three stars must be created first so that they are children 0 to 2, the indexes
            // Host.Show reads. Each has a hidden "Lit" child as child 0.
            for (int star = 1; star <= 3; star++) Obj("Lit", Obj("Star" + star, button.transform).transform, 0, 0, 0, false);
            Obj("Done", button.transform);
            Text("Text", button.transform, level.ToString());
            Add<tk2dSprite>(Obj("Sprite", button.transform));
            Add<UILevelStars>(button);
        }

        // Battle HUD.
        ui.Battle = Obj("Battle", screens);
        var hud = Add<UIGameHUD>(ui.Battle);
        hud.CoinsText = Text("CoinsText", ui.Battle.transform);
        hud.Wave = Text("WaveLabel", ui.Battle.transform, "WAVE");
        hud.WaveCount = Text("WaveCount", ui.Battle.transform);
        hud.WaveProgress = Bar("WaveProgress", ui.Battle.transform);
        hud.ScoreProgress = Bar("ScoreProgress", ui.Battle.transform);
        // The same objects are assigned to both the interface and the HUD, so either one can show
        // or hide them.
        ui.Tutorial1 = hud.Tutorial1 = Obj("Tutorial1", ui.Battle.transform);
        Text("Tutorial1Text", ui.Tutorial1.transform, "Tap a group's target to aim its tower");
        ui.Tutorial2 = hud.Tutorial2 = Obj("Tutorial2", ui.Battle.transform);
        Text("Tutorial2Text", ui.Tutorial2.transform, "Tap a damaged building to repair it");
        hud.PauseButton = Button("Pause", ui.Battle.transform, null, "Pause");
        var cooldowns = Add<UIAbilities>(ui.Battle);
        var abilitiesHud = Add<UIAbilitiesHUD>(ui.Battle);
        ui.AbilitiesHUD = abilitiesHud;
        // "SwitchAbilitiesShowState" goes to the Battle object, which carries UIAbilitiesHUD. The
        // five ability buttons below message the AbilityManager directly.
        Button("Abilities", ui.Battle.transform, ui.Battle, "SwitchAbilitiesShowState");
        abilitiesHud.AbilitiesList = Obj("AbilitiesList", ui.Battle.transform);
        var list = abilitiesHud.AbilitiesList.transform;
        Button("MineAbility", list, abilities.gameObject, "EnableMining");
        Button("WireAbility", list, abilities.gameObject, "EnableBarbedWire");
        Button("AirBombAbility", list, abilities.gameObject, "EnableBombing");
        Button("SlowDownAbility", list, abilities.gameObject, "EnableSlowSpeed");
        Button("MassDeathAbility", list, abilities.gameObject, "ActivateMassDeath");
        cooldowns.MiningCD = Bar("MiningCD", list);
        cooldowns.BarbedWireCD = Bar("BarbedWireCD", list);
        cooldowns.LocalExplosionCD = Bar("AirBombCD", list);
        cooldowns.SpeedSlowCD = Bar("SlowDownCD", list);
        cooldowns.KillAllCD = Bar("MassDeathCD", list);
        var waves = Add<UIWaves>(ui.Battle);
        // Five wave markers labelled "1" to "5", each with a hidden "Done" child.
        for (int i = 0; i < 5; i++)
        {
            var marker = Text("WaveMarker" + (i + 1), ui.Battle.transform, (i + 1).ToString());
            Obj("Done", marker.transform, 0, 0, 0, false);
            waves.WaveNumbers.Add(marker.transform);
        }
        var sign = Obj("NewWaveSign", ui.Battle.transform);
        // Scales from 0 to 1 over half a second. The WavesManager receives this tween as its
        // new-wave sign.
        var tween = Add<UITweenScale>(sign);
        tween.MinScale = 0;
        tween.MaxScale = 1;
        tween.AnimationDuration = 0.5f;
        Add<UIWaveSign>(sign).WaveText = Text("WaveText", sign.transform);
        wavesManager.NewWaveSign = tween;

        // Pause.
        ui.Pause = Obj("Pause", screens);
        // Restart and Menu also appear on GameOver, so a name alone is ambiguous. "click
        // Pause/Restart" chooses through the path match in Host.
        Button("Continue", ui.Pause.transform, null, "Continue");
        Button("Restart", ui.Pause.transform, null, "Restart");
        Button("Menu", ui.Pause.transform, null, "MainMenu");
        var soundPause = Toggle("PauseSoundToggle", ui.Pause.transform, sound, "Mute");
        var musicPause = Toggle("PauseMusicToggle", ui.Pause.transform, music, "Mute");

        // Results.
        ui.GameOver = Obj("GameOver", screens);
        var results = Add<UIGameOver>(ui.GameOver);
        results.Win = Obj("Win", ui.GameOver.transform);
        Text("WinTitle", results.Win.transform, "YOU WIN");
        results.Loose = Obj("Loose", ui.GameOver.transform);
        Text("LooseTitle", results.Loose.transform, "YOU LOSE");
        results.WinScore = Text("WinScore", results.Win.transform);
        results.LooseScore = Text("LooseScore", results.Loose.transform);
        results.NewRecord = Obj("NewRecord", results.Win.transform);
        Text("NewRecordText", results.NewRecord.transform, "NEW RECORD");
        results.NewRecordParticleSystem = Add<ParticleSystem>(results.NewRecord);
        for (int i = 1; i <= 3; i++)
        {
            var star = Obj("WinStar" + i, results.Win.transform);
            results.Stars.Add(star);
            results.WinStarsParticleSystems.Add(Add<ParticleSystem>(star));
        }
        results.NextButton = Button("Next", ui.GameOver.transform, null, "PlayNext");
        Button("Restart", ui.GameOver.transform, null, "Restart");
        Button("Menu", ui.GameOver.transform, null, "MainMenu");

        // Local ratings.
        ui.LocalRatings = Obj("LocalRatings", screens);
        var ratings = Add<UILocalRatings>(ui.LocalRatings);
        // Ten rating text meshes, added in order from "Rating1" to "Rating10".
        for (int i = 1; i <= 10; i++) ratings.TimerTextMeshes.Add(Text("Rating" + i, ui.LocalRatings.transform));
        Button("Back", ui.LocalRatings.transform, null, "MainMenu");
        // Two buttons share the name "Back", so "SelectLevel/Back" and "LocalRatings/Back" tell
        // them apart.
        Button("Back", ui.SelectLevel.transform, null, "MainMenu");
        Button("Play", ui.MainMenu.transform, null, "SelectLevel");

        // Gets both the menu toggles and the pause toggles for sound and music.
        var toggler = Add<UISoundAutoToggler>(gui);
        toggler.SoundButtonMenu = soundMenu;
        toggler.SoundButtonPause = soundPause;
        toggler.MusicButtonMenu = musicMenu;
        toggler.MusicButtonPause = musicPause;
        return gui;
    }

    static tk2dUIToggleControl Toggle(string name, Transform parent, GameObject target, string method) =>
        Add<tk2dUIToggleControl>(Button(name, parent, target, method));

    /// <summary>The buttons whose messages go to GameManager.</summary>
    static void Wire(GameObject gui, GameObject gameManager)
    {
        // Only items under the GUI root with no target are changed. Structure HUDs, group targets
        // and marching figures are outside it or already have targets.
        foreach (var item in gui.GetComponentsInChildren<tk2dUIItem>())
            if (item.sendMessageTarget == null) item.sendMessageTarget = gameManager;
    }
    #endregion
}
