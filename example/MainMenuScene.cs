// The start: builds the scene "Scenes/MainMenu" in code, with every field set as Unity would load
// it from the scene asset, registers it with the stand-in's SceneManager, loads it and runs the
// stand-in's player loop on typed commands from standard input.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Enemy.EnemyAction;
using static MapLocation.TerrainType;

public static class MainMenuScene
{
    /// <summary>
    /// Main registers the builder under this key and then loads it, and Engine.Build looks the
    /// scene up by this exact string.
    /// </summary>
    public const string Name = "Scenes/MainMenu";

    public static void Main()
    {
        // This has to come first: Engine.Load indexes SceneManager.scenes by name, and a name that
        // was never registered throws KeyNotFoundException.
        SceneManager.Register(Name, Build);
        Engine.Load(Name);
        // Blocks, reading one command a line, until Application.Quit sets Engine.Ended or standard
        // input ends.
        Engine.Run(Console.In);
    }

    /// <summary>
    /// A null parent makes a root object. x and y are set after parenting, so they are relative to
    /// the parent. While Build runs the engine is loading, so SetActive(false) only clears
    /// activeSelf and calls no OnDisable.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float x = 0, float y = 0, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    /// <summary>
    /// A typed click finds the button by this name. Both Quit buttons call game.Quit, so whichever
    /// one Engine.Find returns does the same thing.
    /// </summary>
    static void Button(string name, GameObject parent, UnityAction onClick) =>
        Make(name, parent).AddComponent<Button>().onClick.AddListener(onClick);

    /// <summary>
    /// AddComponent calls no Awake or OnEnable while the engine is loading, so any that TypingText
    /// has run after Message is set.
    /// </summary>
    static TypingText Typing(string name, GameObject parent, string message)
    {
        var g = Make(name, parent);
        g.AddComponent<TextMeshProUGUI>();
        var typing = g.AddComponent<TypingText>();
        typing.Message = message;
        return typing;
    }

    /// <summary>
    /// The overlay starts inactive, so Engine.Look draws neither it nor its children until
    /// something activates it.
    /// </summary>
    static GameObject Overlay(string name, GameObject parent)
    {
        var g = Make(name, parent, active: false);
        g.AddComponent<Animator>();
        return g;
    }

    /// <summary>
    /// The meter sits 4 units above a fighter at the same x. HpFill and MpFill are plain child
    /// objects.
    /// </summary>
    static InfoMeter Meter(string name, GameObject parent, float x)
    {
        var meter = Make(name, parent, x, 4).AddComponent<InfoMeter>();
        meter.NameText = Make("NameText", meter.gameObject).AddComponent<TextMeshPro>();
        meter.LevelText = Make("LevelText", meter.gameObject).AddComponent<TextMeshPro>();
        meter.HpFill = Make("HpFill", meter.gameObject);
        meter.MpFill = Make("MpFill", meter.gameObject);
        return meter;
    }

    static T Fighter<T>(string name, GameObject parent, float x, Entity.Stats stats) where T : Entity, new()
    {
        var g = Make(name, parent, x);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<Animator>().Events["Dead"] = "DeathAnimationDone";
        var fighter = g.AddComponent<T>();
        fighter.Name = name;
        fighter.Stat = stats;
        return fighter;
    }

    /// <summary>
    /// Under the inactive Prefabs object an enemy never gets Start or Update. A battle fights an
    /// Instantiate copy, which is a new active root.
    /// </summary>
    static Enemy EnemyPrefab(string name, GameObject prefabs, Entity.Stats stats, params Enemy.EnemyAction[] actions)
    {
        var enemy = Fighter<Enemy>(name, prefabs, 0, stats);
        enemy.PossibleActions = new List<Enemy.EnemyAction>(actions);
        return enemy;
    }

    /// <summary>
    /// Adds to map.Locations, so Build must assign that list first or this throws
    /// NullReferenceException.
    /// </summary>
    static MapLocation Location(string name, MapManager map, float x, float y, MapLocation.TerrainType type, int toUnlock, params Enemy[] pool)
    {
        var location = Make(name, map.gameObject, x, y).AddComponent<MapLocation>();
        location.Type = type;
        location.ToUnlock = toUnlock;
        location.EnemyPool = new List<Enemy>(pool);
        location.Neighbors = new List<MapLocation>();
        map.Locations.Add(location);
        return location;
    }

    /// <summary>
    /// Roads run both ways. A pair joined twice is listed twice in each Neighbors list.
    /// </summary>
    static void Road(MapLocation a, MapLocation b)
    {
        a.Neighbors.Add(b);
        b.Neighbors.Add(a);
    }

    /// <summary>
    /// Runs inside Engine.Build while loading is set, so no Awake or OnEnable fires here.
    /// Afterwards only the active roots GameManager, Darkener and MainMenu are enabled, and the
    /// inactive ones wake when they are first activated.
    /// </summary>
    public static void Build()
    {
        var managers = Make("GameManager", null);
        var game = managers.AddComponent<GameManager>();
        var audio = managers.AddComponent<AudioManager>();
        audio.MusicSource = managers.AddComponent<AudioSource>();
        audio.MenuMusic = new AudioClip { name = "MenuMusic" };
        audio.FightMusic = new AudioClip { name = "FightMusic" };
        audio.VictoryMusic = new AudioClip { name = "VictoryMusic" };
        audio.DefeatMusic = new AudioClip { name = "DefeatMusic" };

        // Starts at 0, whereas a new CanvasGroup has alpha 1.
        game.Darkener = Make("Darkener", null).AddComponent<CanvasGroup>();
        game.Darkener.alpha = 0f;

        game.MainMenu = Make("MainMenu", null);
        Button("Start", game.MainMenu, game.StartGame);
        Button("Quit", game.MainMenu, game.Quit);
        game.IntroText = Typing("IntroText", game.MainMenu, "Bubbles have flooded the land.");
        Make("Orbit", game.MainMenu, 0, 20).AddComponent<TestOrbit>();

        game.Options = Make("Options", null, active: false).AddComponent<OptionsManager>();
        var options = game.Options.gameObject;
        game.Options.FullscreenText = Make("FullscreenText", options).AddComponent<TextMeshProUGUI>();
        game.Options.FullscreenText.text = "fullscreen: off";
        Button("Fullscreen", options, game.Options.ToggleFullscreen);
        Button("Restart", options, game.RestartGame);
        Button("Quit", options, game.Quit);

        // Holds the enemy prefabs, the item effects and BubbleAttack. Because it is inactive,
        // nothing under it is updated or drawn.
        var prefabs = Make("Prefabs", null, active: false);
        var slime = EnemyPrefab("Slime", prefabs, new Entity.Stats(1, 12, 2, 0, 0), Attack, Nothing);
        var yeti = EnemyPrefab("Yeti", prefabs, new Entity.Stats(2, 20, 4, 3, 5), Attack, Heal, Nothing);
        var scorpion = EnemyPrefab("Scorpion", prefabs, new Entity.Stats(5, 60, 10, 5, 10), Attack, Heal);

        var mapBackground = Make("MapBackground", null, active: false);
        var map = game.Map = Make("Map", null, active: false).AddComponent<MapManager>();
        map.MapBackground = mapBackground;
        map.MessageBox = Make("MessageBox", map.gameObject, 0, -8);
        map.MessageBoxText = Typing("MessageBoxText", map.MessageBox, "Click a place next to you to travel there.");
        map.MapClean = Make("MapClean", map.gameObject);
        map.MapDirty1 = Overlay("MapDirty1", map.gameObject);
        map.MapDirty2 = Overlay("MapDirty2", map.gameObject);
        map.MapDirty3 = Overlay("MapDirty3", map.gameObject);
        map.MapDirty4 = Overlay("MapDirty4", map.gameObject);
        map.Locations = new List<MapLocation>();
        var village = Location("Village", map, 0, 0, Grass, -1, slime);
        var meadow = Location("Meadow", map, 10, 0, Grass, 1, slime);
        var tundra = Location("Tundra", map, 0, 10, Snow, 2, yeti);
        var peak = Location("Peak", map, 10, 10, Snow, 3, yeti);
        var desert = Location("Desert", map, 20, 0, Sand, 4, scorpion);
        var oasis = Location("Oasis", map, 20, 10, Sand, -1, slime, scorpion);
        // These roads make Meadow and Tundra the Village's only neighbours, and Oasis can be
        // reached only through Peak or Desert.
        Road(village, meadow);
        Road(village, tundra);
        Road(meadow, peak);
        Road(meadow, desert);
        Road(tundra, peak);
        Road(peak, oasis);
        Road(desert, oasis);
        map.StartNode = village;
        map.PlayerIcon = Make("PlayerIcon", map.gameObject).AddComponent<PlayerMapIcon>();
        map.PlayerIcon.Sprite = Make("Sprite", map.PlayerIcon.gameObject);

        // Battle starts inactive, so BattleManager.Awake, which sets Instance, runs only when
        // Battle is first activated. Until then Instance is null, or holds a manager destroyed by
        // an earlier scene load, which compares equal to null.
        var battle = game.Battle = Make("Battle", null, active: false).AddComponent<BattleManager>();
        battle.GrassBackground = Make("GrassBackground", battle.gameObject);
        battle.SnowBackground = Make("SnowBackground", battle.gameObject);
        battle.SandBackground = Make("SandBackground", battle.gameObject);
        // The player at x -6 stands under PlayerInfo, and the enemy's spot and meter share x 6.
        battle.HumanPlayer = Fighter<Player>("HumanPlayer", battle.gameObject, -6, new Entity.Stats(1, 30, 6, 2, 10));
        // Replaces the name that Fighter gave, so battle messages say Hero.
        battle.HumanPlayer.Name = "Hero";
        // Each effect object sits under Prefabs. Using the item puts a copy at the enemy and
        // destroys it after one second.
        battle.HumanPlayer.Items = new List<Item>
        {
            new Item { Name = "Fire Bomb", Message = "The fire bomb bursts for 8 damage!", Damage = 8, EffectPrefab = Make("Fire", prefabs), Active = true },
            new Item { Name = "Ice Shard", Message = "The ice shard strikes for 5 damage!", Damage = 5, EffectPrefab = Make("Ice", prefabs), Active = true },
        };
        battle.HumanPlayer.Info = Meter("PlayerInfo", battle.gameObject, -6);
        battle.EnemyInfo = Meter("EnemyInfo", battle.gameObject, 6);
        battle.EnemySpot = Make("EnemySpot", battle.gameObject, 6).transform;
        battle.BubbleAttack = Make("BubbleAttack", prefabs);
        battle.MessageBoxText = Typing("BattleText", Make("BattleMessageBox", battle.gameObject, 0, -4), "");
        battle.ActionMenu = Make("ActionMenu", battle.gameObject, 0, -6);
        // Each lambda forwards one Entity.Actions value to PlayerAction, which hides the menu
        // again.
        Button("Attack", battle.ActionMenu, () => battle.PlayerAction(Entity.Actions.Attack));
        Button("Defend", battle.ActionMenu, () => battle.PlayerAction(Entity.Actions.Defend));
        Button("Item", battle.ActionMenu, () => battle.PlayerAction(Entity.Actions.Item));
    }
}
