/*
 * Drives the game through the simulated engine and checks its behaviour in xUnit facts. Each test
 * gets a fresh instance whose constructor captures console output and loads the main menu scene,
 * so every test starts from the menu. Tests then click, press keys and advance time with
 * Engine.Wait, and assert on state read through the static shortcuts. The helpers StartGame and
 * Fight chain together: Fight starts the game, forces the enemies' actions, walks to a location
 * and hands back the spawned enemy.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Enemy.EnemyAction;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Collects everything written to the console, so tests can count logged messages such as "Not
    /// accessible".
    /// </summary>
    readonly StringWriter _log = new StringWriter();

    /// <summary>
    /// xUnit builds a new instance for every fact, so this runs before each test and reloads the
    /// scene, replacing whatever the previous test left in the static engine state.
    /// </summary>
    public GameTests()
    {
        Console.SetOut(_log);
        SceneManager.Register(MainMenuScene.Name, MainMenuScene.Build);
        Engine.Load(MainMenuScene.Name);
    }

    /// <summary>
    /// The shortcuts below read through the singletons on every access, so after a scene reload
    /// they return the new objects rather than the old ones.
    /// </summary>
    static GameManager Game => GameManager.Instance;
    static AudioSource Music => AudioManager.Instance.MusicSource;
    static BattleManager Battle => Game.Battle;
    static Player Hero => Battle.HumanPlayer;
    static string BattleText => Battle.MessageBoxText.GetComponent<TextMeshProUGUI>().text;
    static MapLocation Place(string name) => Game.Map.Locations.Single(l => l.gameObject.name == name);

    /// <summary>
    /// Clicks Start and then waits 1.5 seconds. The start test shows the fade ends at about 2
    /// seconds, but the map already accepts clicks by then.
    /// </summary>
    static void StartGame()
    {
        Engine.Click("Start");
        Engine.Wait(1.5f);
    }

    // Moves to the location, whose enemies take only the given actions, and waits for the menu.
    static Enemy Fight(string location, params Enemy.EnemyAction[] actions)
    {
        // Forcing every pool entry to the same action list makes the enemy's turn predictable. For
        // example, with only Nothing, the enemy always gets distracted.
        StartGame();
        var pool = Place(location).EnemyPool;
        pool.ForEach(e => e.PossibleActions = actions.ToList());
        Engine.Click(location);
        Engine.Wait(4f);
        Assert.True(Battle.ActionMenu.activeSelf);
        // Unity names instantiated copies with a "(Clone)" suffix. The lookup is by the pool's
        // first entry's name.
        return Engine.Find(pool[0].gameObject.name + "(Clone)").GetComponent<Enemy>();
    }

    [Fact]
    public void StartGameFadesToTheMapWithMenuMusic()
    {
        // At 0.6 s the darkener is fully opaque with the menu still up. At 1 s the menu is gone
        // and the fade back has started, and at 2 s it is clear with music at full volume.
        Engine.Wait(0.1f);
        Assert.Equal("MenuMusic", Music.clip.name);
        Assert.InRange(Music.volume, 0.01f, 0.99f);
        Engine.Click("Start");
        Engine.Wait(0.6f);
        Assert.Equal(1f, Game.Darkener.alpha);
        Assert.True(Game.MainMenu.activeSelf);
        Engine.Wait(0.4f);
        Assert.InRange(Game.Darkener.alpha, 0.01f, 0.99f);
        Assert.False(Game.MainMenu.activeSelf);
        Assert.True(Game.Map.gameObject.activeSelf);
        Assert.False(Battle.gameObject.activeSelf);
        Assert.Equal(GameManager.SceneState.Map, Game.State);
        Engine.Wait(1f);
        Assert.Equal(0f, Game.Darkener.alpha);
        Assert.Equal(1f, Music.volume);
    }

    [Fact]
    public void QuitFadesToBlackThenEndsTheLoop()
    {
        Engine.Click("Quit");
        Engine.Wait(0.6f);
        Assert.Equal(1f, Game.Darkener.alpha);
        // The loop has not ended while the screen is merely black. It ends only after the full
        // second.
        Assert.False(Engine.Ended);
        Engine.Wait(0.4f);
        Assert.True(Engine.Ended);
    }

    [Fact]
    public void EscapeTogglesOptionsThatBlockMapClicks()
    {
        StartGame();
        Engine.Key(KeyCode.Escape);
        Assert.True(Game.Options.gameObject.activeSelf);
        // The options screen is open, so the move is ignored: the hero stays at Village and no
        // overlay appears.
        Engine.Click("Meadow");
        Engine.Wait(1.5f);
        Assert.Same(Place("Village"), Game.Map.CurrentNode);
        Assert.False(Game.Map.MapDirty1.activeSelf);
        Engine.Key(KeyCode.Escape);
        Assert.False(Game.Options.gameObject.activeSelf);
    }

    [Fact]
    public void FullscreenSwitchesTheModeAndLabelsTheNewOne()
    {
        Engine.Key(KeyCode.Escape);
        Engine.Click("Fullscreen");
        Assert.True(Screen.fullScreen);
        Assert.Equal("fullscreen: on", Game.Options.FullscreenText.text);
        Engine.Click("Fullscreen");
        Assert.False(Screen.fullScreen);
        Assert.Equal("fullscreen: off", Game.Options.FullscreenText.text);
    }

    [Fact]
    public void MapMoveGlidesToANeighbourThenFightsItsEnemyAndRefusesOthers()
    {
        StartGame();
        var icon = Game.Map.PlayerIcon.transform;
        // Desert is refused and logged, and the icon stays at the origin.
        Engine.Click("Desert");
        Assert.Contains("Not accessible", _log.ToString());
        Assert.Equal(new Vector3(0, 0, 0), icon.position);
        Engine.Click("Meadow");
        Engine.Wait(0.5f);
        Assert.InRange(icon.position.x, 1f, 9f);
        Engine.Click("Tundra");
        // Splitting on the message yields one more piece than there are matches. A count of two
        // shows that clicking Tundra while gliding to Meadow is also refused.
        Assert.Equal(2, _log.ToString().Split("Not accessible").Length - 1);
        Engine.Wait(0.6f);
        Assert.Same(Place("Meadow"), Game.Map.CurrentNode);
        Assert.Equal(Place("Meadow").transform.position, icon.position);
        Assert.True(Battle.gameObject.activeSelf);
        Assert.NotNull(Engine.Find("Slime(Clone)"));
    }

    [Fact]
    public void MapChangeShowsOneOverlayAndPlaysItsFadeOnlyForAnAcceptedMove()
    {
        StartGame();
        // Desert and Tundra are refused, so only the accepted Meadow move shows an overlay, and
        // only MapDirty2 ends up active and playing Fade.
        Game.Map.TransformMap(3);
        Engine.Click("Desert");
        Engine.Click("Tundra");
        Engine.Click("Meadow");
        Assert.False(Game.Map.MapDirty3.activeSelf);
        Assert.True(Game.Map.MapDirty2.activeSelf);
        Assert.Equal("Fade", Game.Map.MapDirty2.GetComponent<Animator>().State);
        Assert.False(Game.Map.MapDirty1.activeSelf || Game.Map.MapDirty4.activeSelf);
    }

    [Fact]
    public void BattleStartShowsTerrainEnemyMetersAndFightMusic()
    {
        // Nothing keeps the yeti idle, so the checks see the battle's opening state.
        var yeti = Fight("Tundra", Nothing);
        Assert.Equal(GameManager.SceneState.Battle, Game.State);
        Assert.False(Game.Map.gameObject.activeSelf || Game.Map.MapBackground.activeSelf);
        Assert.True(Battle.SnowBackground.activeSelf);
        Assert.False(Battle.GrassBackground.activeSelf || Battle.SandBackground.activeSelf);
        Assert.Equal(Battle.EnemySpot.position, yeti.transform.position);
        Assert.Equal("FightMusic", Music.clip.name);
        Assert.Equal("Yeti", Battle.EnemyInfo.NameText.text);
        Assert.Equal("2", Battle.EnemyInfo.LevelText.text);
        Assert.Equal("Hero", Hero.Info.NameText.text);
    }

    [Fact]
    public void PlayerActionsShowTheirMessageAndEffectThenTheEnemyTurn()
    {
        var yeti = Fight("Tundra", Nothing);
        Engine.Click("Attack");
        // Damage applies at once, while the message appears about 1.5 s later and the enemy's turn
        // after about 6 s.
        Assert.Equal(14, yeti.HP);
        Assert.False(Battle.ActionMenu.activeSelf);
        Engine.Wait(1.5f);
        Assert.Equal("Hero attacks Yeti for 6 damage!", BattleText);
        Engine.Wait(4.5f);
        Assert.Equal("Yeti gets distracted by some floating bubbles!", BattleText);
        Assert.True(Battle.ActionMenu.activeSelf);

        Engine.Click("Defend");
        Engine.Wait(1.5f);
        Assert.Equal("Hero defends!", BattleText);
        Engine.Wait(4.5f);

        Engine.Click("Item");
        var effect = Engine.Find("Fire(Clone)") ?? Engine.Find("Ice(Clone)");
        Assert.Equal(yeti.transform.position, effect.transform.position);
        Engine.Wait(1.5f);
        // The item is picked at random between Fire and Ice, so the test finds it by the message
        // that was shown. It then expects the yeti's HP to drop by that item's damage.
        var item = Hero.Items.Single(i => i.Message == BattleText);
        Assert.Equal(14 - item.Damage, yeti.HP);
        // Unity's overloaded equality reports a destroyed object as null, so this checks that the
        // effect was removed.
        Assert.True(effect == null);
    }

    [Fact]
    public void EnemyAttackBubblesTheHeroAndWaitsForItsMessage()
    {
        Fight("Tundra", Attack);
        Engine.Click("Defend");
        // At 2.5 s the hit and the bubble have happened, but the menu stays hidden until the
        // message at 5 s.
        Engine.Wait(2.5f);
        var bubble = Engine.Find("BubbleAttack(Clone)");
        Assert.Equal(Hero.transform.position, bubble.transform.position);
        Assert.Equal(26, Hero.HP);
        Assert.False(Battle.ActionMenu.activeSelf);
        Engine.Wait(2.5f);
        Assert.Equal("Yeti attacks Hero for 4 damage!", BattleText);
        Assert.True(bubble == null);
        Assert.True(Battle.ActionMenu.activeSelf);
    }

    [Fact]
    public void EnemyHealIsItsDefAtLeastOneAndCappedAtItsMaximum()
    {
        var yeti = Fight("Tundra", Heal);
        Engine.Click("Defend");
        Engine.Wait(6f);
        Assert.Equal("Yeti is visibly regenerating for 3 health!", BattleText);
        // The first heal happens at full HP, so the capped result is 20 even though the message
        // says 3. Next, 20 − 6 + 3 gives 17. With DEF 0, 17 − 6 + the minimum of 1 gives 12.
        Assert.Equal(20, yeti.HP);
        Engine.Click("Attack");
        Engine.Wait(6f);
        Assert.Equal(17, yeti.HP);
        yeti.Stat.DEF = 0;
        Engine.Click("Attack");
        Engine.Wait(6f);
        Assert.Equal(12, yeti.HP);
    }

    [Fact]
    public void VictoryHidesTheDeadEnemyThenReturnsToTheMapWithMenuMusic()
    {
        var slime = Fight("Meadow", Nothing);
        Engine.Click("Attack");
        Engine.Wait(6f);
        Engine.Click("Attack");
        // Two attacks of 6 kill the slime, which the meter test shows has 12 maximum HP. It is
        // marked dead and hidden at once.
        Assert.True(slime.IsDead());
        Assert.False(slime.GetComponent<SpriteRenderer>().enabled);
        Engine.Wait(3f);
        Assert.Equal("VictoryMusic", Music.clip.name);
        Assert.True(Battle.gameObject.activeSelf);
        Engine.Wait(2f);
        // After 5 s the battle closes and the slime object is destroyed.
        Assert.True(slime == null);
        Assert.True(Game.Map.gameObject.activeSelf);
        Assert.False(Battle.gameObject.activeSelf);
        Engine.Wait(1f);
        Assert.Equal("MenuMusic", Music.clip.name);
    }

    [Fact]
    public void DefeatPlaysDefeatMusicThenLoadsTheSceneAfresh()
    {
        Fight("Tundra", Attack);
        var oldGame = Game;
        // The yeti's single 4-damage attack must then finish the hero: 27 taken plus 4 exceeds the
        // 30 HP the attack test implies.
        Hero.DecrementHP(27);
        Engine.Click("Defend");
        Engine.Wait(2.5f);
        Assert.True(Hero.IsDead());
        Assert.False(Hero.GetComponent<SpriteRenderer>().enabled);
        Engine.Wait(3f);
        Assert.Equal("DefeatMusic", Music.clip.name);
        Engine.Wait(3f);
        // The old GameManager is destroyed by the reload, and a new one appears in the Main state.
        Assert.True(oldGame == null);
        Assert.NotSame(oldGame, Game);
        Assert.True(Game.MainMenu.activeSelf);
        Assert.Equal(GameManager.SceneState.Main, Game.State);
    }

    [Fact]
    public void TypingTextTypesACharacterAtATimeAndTReplaysIt()
    {
        var text = Game.IntroText.GetComponent<TextMeshProUGUI>();
        // T restarts the typing, so exactly one character shows at first. The whole message is
        // there 1.5 s later.
        Engine.Key(KeyCode.T);
        Assert.Equal("B", text.text);
        Engine.Wait(0.5f);
        Assert.InRange(text.text.Length, 2, Game.IntroText.Message.Length - 1);
        Assert.StartsWith(text.text, Game.IntroText.Message);
        Engine.Wait(1f);
        Assert.Equal(Game.IntroText.Message, text.text);
    }

    [Fact]
    public void MetersShowNameLevelAndBarsOfCurrentOverMaximum()
    {
        Fight("Meadow", Nothing);
        Engine.Click("Attack");
        Assert.Equal("Slime", Battle.EnemyInfo.NameText.text);
        Assert.Equal("1", Battle.EnemyInfo.LevelText.text);
        // One 6-damage attack leaves the slime at 6 of 12, so its bar scale is 0.5.
        Assert.Equal(new Vector3(0.5f, 1, 1), Battle.EnemyInfo.HpFill.transform.localScale);
        // The slime's MP maximum is 0: a full bar.
        Assert.Equal(new Vector3(1, 1, 1), Battle.EnemyInfo.MpFill.transform.localScale);
        Hero.DecrementMP(5);
        Assert.Equal(new Vector3(0.5f, 1, 1), Hero.Info.MpFill.transform.localScale);
    }

    [Fact]
    public void MapIconBobsAndTheOrbitCircles()
    {
        Engine.Wait(0.5f);
        var orbit = Engine.Find("Orbit").transform.position;
        // The checks compare to three decimal places against positions computed from the same
        // Time.time.
        Assert.Equal(10 * MathF.Sin(Time.time), orbit.x, 3);
        Assert.Equal(20 + 10 * MathF.Cos(Time.time), orbit.y, 3);
        StartGame();
        Assert.Equal(3 * MathF.Sin(Time.time * 5), Game.Map.PlayerIcon.Sprite.transform.localPosition.y, 3);
        Assert.Equal(new Vector3(0, 0, 0), Game.Map.PlayerIcon.transform.position);
    }

    [Fact]
    public void MusicFadesOutSwapsFadesInAndDropsRequestsDuringAFade()
    {
        Engine.Wait(1f);
        // The victory request arrives while the fight fade is running and is dropped. The clip
        // swaps between 0.26 s and 0.56 s, reaches full volume by about 1 s, and stays FightMusic.
        AudioManager.Instance.PlayFightMusic();
        AudioManager.Instance.PlayVictoryMusic();
        Engine.Wait(0.26f);
        Assert.Equal("MenuMusic", Music.clip.name);
        Assert.InRange(Music.volume, 0.3f, 0.7f);
        Engine.Wait(0.3f);
        Assert.Equal("FightMusic", Music.clip.name);
        Assert.InRange(Music.volume, 0.01f, 0.3f);
        Engine.Wait(0.5f);
        Assert.Equal(1f, Music.volume);
        Engine.Wait(1f);
        Assert.Equal("FightMusic", Music.clip.name);
    }
}
