/*
 * Drives whole play-throughs the way the start does: each test feeds text commands such as wait,
 * click, tap, drag, key, background and look to the Session, then checks what they printed and the
 * saved player settings. Helpers turn world positions into screen taps, reach the frog and its
 * held balls through private fields by reflection, read the score out of the look text and switch
 * LANG around a test body. Each test begins on the fresh scene and temporary PlayerPrefs file that
 * GameTest sets up.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;
using Xunit;

// One test for each job of shared/JOBS.md, driven as the start drives it.
public class JobTests : GameTest
{
    Player Player => Session.Scene.Player;
    static PlayerManager Prefs => Managers.PlayerManager;
    /// <summary>
    /// The frog's sprite is the SpriteRenderer beside the first PlayerSprite under the player; the
    /// skin and tween tests read it.
    /// </summary>
    SpriteRenderer Frog => Player.GetComponentsInChildren<PlayerSprite>()[0].GetComponent<SpriteRenderer>();

    /// <summary>
    /// Reads a non-public instance field by name from the object's runtime type; private fields
    /// declared on a base class are not found, and an unknown name gives a null FieldInfo and so a
    /// NullReferenceException.
    /// </summary>
    static T Field<T>(object obj, string name) => (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obj);

    /// <summary>
    /// Opens level n from the main menu and waits until the chain and the frog's balls are there.
    /// </summary>
    string Play(int n, float wait = 2)
    {
        // Statuses are indexed from 0 while levels are numbered from 1, so level n is index n - 1;
        // 0 means unlocked with no stars (RuleTests shows -1 as locked), so any level can be
        // opened without clearing those before it.
        if (n > 1) Prefs.levelStatuses[n - 1].Value = 0;
        return Run("wait 1", "click Play", "wait 1", "click Level" + n, "wait " + wait);
    }

    /// <summary>
    /// A tap or drag at the screen point of a world position.
    /// </summary>
    static string At(string command, Vector3 world)
    {
        // WorldToScreenPoint gives pixel coordinates; Invariant formatting writes them with a dot
        // as decimal separator whatever culture is current.
        var p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"{command} {p.x} {p.y}");
    }

    /// <summary>
    /// The shown balls that the frog does not hold.
    /// </summary>
    Ball[] Chain() => BallPool.Instance.GetComponentsInChildren<Ball>()
        .Where(b => b != Field<Ball>(Player, "primaryBall") && b != Field<Ball>(Player, "secondaryBall")).ToArray();

    /// <summary>
    /// The score is shown grouped by thousands with spaces, which are stripped before parsing:
    /// Score: "1 250" gives 1250. Without a match the group is empty and int.Parse throws a
    /// FormatException.
    /// </summary>
    static int Score(string look) => int.Parse(Regex.Match(look, "Score: \"([0-9 ]+)\"").Groups[1].Value.Replace(" ", ""));

    /// <summary>
    /// LANG is put back in finally even when an assertion fails; an unset LANG comes back unset,
    /// since setting null removes the variable.
    /// </summary>
    static void WithLanguage(string lang, Action test)
    {
        var old = Environment.GetEnvironmentVariable("LANG");
        Environment.SetEnvironmentVariable("LANG", lang);
        try { test(); }
        finally { Environment.SetEnvironmentVariable("LANG", old); }
    }

    /// <summary>
    /// Colours are compared by the sum of absolute differences over r, g, b and a, with 0.05
    /// allowed in all: 0.02 off in two channels still passes.
    /// </summary>
    static void AssertColor(Color expected, Color actual)
    {
        var d = expected - actual;
        Assert.InRange(Math.Abs(d.r) + Math.Abs(d.g) + Math.Abs(d.b) + Math.Abs(d.a), 0, 0.05f);
    }

    /// <summary>
    /// The expected values follow from the ratios: 0.76 = 0.95 × (900/2000) ÷ (1080/1920) for the
    /// narrower screen, and 4/3 = (1440/1920) ÷ (1080/1920) for the background on the wider one.
    /// </summary>
    [Theory]
    [InlineData(1080, 1920, 0.95f, 1f)]
    [InlineData(1440, 1920, 0.95f, 4 / 3f)]
    [InlineData(900, 2000, 0.76f, 1f)]
    public void Job01_StartOpensOnMainMenuWithMusic(int width, int height, float board, float background)
    {
        // GameTest's constructor already built a session at 1080×1920, so a new one is made after
        // the change for the scene to be built at the size under test.
        Screen.SetResolution(width, height, true);
        Session = new Session(Output);
        var shown = Run("wait 1", "look");
        Assert.Contains("sound: menu_music", shown);
        Assert.Contains("[click Play]", shown);
        // The last argument is xUnit's number of decimal places, so the scales are compared
        // rounded to three.
        Assert.Equal(board, GameController.Instance.gameScaler.localScale.x, 3);
        Assert.Equal(board, GameController.Instance.gameScaler.localScale.y, 3);
        Assert.Equal(background, Field<Transform>(GameController.Instance, "gameBackground").localScale.x, 3);
    }

    [Fact]
    public void Job02_MenuNavigationAndEscape()
    {
        Assert.Contains("[click Level1]", Run("wait 1", "click Play", "wait 1", "look"));
        var shown = Run("key Escape", "wait 1", "look");
        Assert.Contains("[click Play]", shown);
        Assert.DoesNotContain("[click Level1]", shown);
        Assert.Contains("[click BuySkin1]", Run("click Shop", "wait 1", "look"));
        shown = Run("click Back", "wait 1", "look");
        Assert.Contains("[click Play]", shown);
        Assert.DoesNotContain("[click BuySkin1]", shown);
        // After Escape on the main menu the test expects Execute to return false for the next
        // command, unlike Escape on the instructions, which leaves QuitRequested unset.
        Session.Execute("key Escape");
        Assert.False(Session.Execute("wait 0.1"));
    }

    [Fact]
    public void Job03_InstructionsInSystemLanguageEscapeHides() => WithLanguage("de_DE.UTF-8", () =>
    {
        Assert.Contains("TIPPE, UM ZU SCHIESSEN", Run("wait 1", "click Instructions", "wait 1", "look"));
        Assert.DoesNotContain("TIPPE", Run("key Escape", "wait 1", "look"));
        Assert.False(StandIn.QuitRequested);
    });

    [Fact]
    public void Job04_LevelSelectOpensOnPageOfNextLevel()
    {
        // Levels 1 to 25 get three stars and level 26 is unlocked, so the level select is expected
        // to open on the page from Level21 to Level40, not on the first page.
        for (int i = 0; i < 25; i++) Prefs.levelStatuses[i].Value = 3;
        Prefs.levelStatuses[25].Value = 0;
        var shown = Run("wait 1", "click Play", "wait 1", "look");
        Assert.Contains("[click Level21]", shown);
        Assert.Contains("[click Level40]", shown);
        Assert.DoesNotContain("[click Level1]", shown);
        Assert.Contains("Star3: image star at", shown);
        Assert.Contains("Number: \"26\"", shown);
        // Level 27 is still locked, so clicking it prints nothing.
        Assert.Equal("", Run("click Level27", "wait 1"));
        Assert.Contains("[click Level1]", Run("click ScrollUp", "wait 1", "look"));
    }

    [Fact]
    public void Job05_PlayLevelBuildsBoardAndRunsChain()
    {
        var shown = Play(1) + Run("look");
        Assert.Contains("sound: gameplay_music", shown);
        Assert.Contains("PathLine(Clone): line of 11 points", shown);
        Assert.Contains("StartPortal(Clone)", shown);
        Assert.Contains("EndPortal(Clone)", shown);
        // Five red balls are listed in the look while Chain, which leaves out the two the frog
        // holds, finds three.
        Assert.Equal(5, Regex.Matches(shown, "ball Red").Count);
        var chain = Chain();
        Assert.Equal(3, chain.Length);
        var before = chain[0].transform.position;
        Run("wait 1");
        // The front chain ball must move more than half a unit in one second of frames.
        Assert.True((chain[0].transform.position - before).magnitude > 0.5f);
        // Two clicks on the level before it has loaded: the frog is loaded once, no ball is left over.
        Session = new Session(Output);
        Run("wait 1", "click Play", "wait 1", "click Level1", "click Level1", "wait 2");
        Assert.Equal(3, Chain().Length);
    }

    [Fact]
    public void Job06_AimAndShootExplodesThreeOfAColour()
    {
        Play(1);
        // Dragging to one unit right of the frog turns it so its local up axis points along world
        // x, which the next line checks to two places.
        Run(At("drag", Player.transform.position + Vector3.right));
        Assert.Equal(1, Player.transform.TransformDirection(Vector3.up).x, 2);
        // Tapping at the middle chain ball fires at it; with the chain emptied, at least 40 is
        // four balls at the 10 points each that RuleTests shows for a plain match.
        var shown = Run(At("tap", Chain()[1].transform.position), "wait 1", "look");
        Assert.Contains("sound: match3", shown);
        Assert.Empty(Chain());
        Assert.True(Score(shown) >= 40);
    }

    [Fact]
    public void Job07_TapOnFrogSwapsBalls()
    {
        Play(5);
        var primary = Field<Ball>(Player, "primaryBall");
        var secondary = Field<Ball>(Player, "secondaryBall");
        // Assert.Same then checks that the very same Ball objects changed places.
        Assert.DoesNotContain("sound: fire", Run(At("tap", Player.transform.position), "wait 0.5"));
        Assert.Same(secondary, Field<Ball>(Player, "primaryBall"));
        Assert.Same(primary, Field<Ball>(Player, "secondaryBall"));
    }

    [Fact]
    public void Job08_TreeStopsShotAtChain()
    {
        // The longer wait lets the chain advance first; an unchanged chain length after the hit
        // sound means the shot never joined it.
        Play(6, 10);
        var chain = Chain().Length;
        // Level 6's tree stands between the frog and the chain's top run.
        var tree = GameController.Instance.gameScaler.TransformPoint(new Vector3(0, 2.8f));
        Assert.Contains("sound: obstacle_hit", Run(At("tap", tree), "wait 1"));
        Assert.Equal(chain, Chain().Length);
    }

    [Fact]
    public void Job09_BombAbilityLoadsBombBall()
    {
        Play(1);
        Run("click Bomb", "wait 0.1");
        // Using the bomb takes one from a count that starts at 2 (the shop test reaches 3 after
        // one purchase).
        Assert.Equal(1, Prefs.abilityCounts[BallType.BombAbility].Value);
        Assert.Equal("BombBall", Field<Ball>(Player, "primaryBall").ballColor.name);
    }

    [Fact]
    public void Job10_LevelClearedUnlocksNextLevel()
    {
        Play(1);
        var shown = Run(At("tap", Chain()[1].transform.position), "wait 6", "look");
        var score = Score(shown);
        Assert.Contains("[click Next]", shown);
        // Clearing level 1 unlocks level 2, index 1, with no stars yet.
        Assert.Equal(0, Prefs.levelStatuses[1].Value);
        // Worked: a score of 460 gives 3 stars and 4 diamonds, 400 gives 2 stars and 4, 300 gives
        // 1 star and 3; diamonds come from integer division by 100.
        Assert.Equal(score >= 450 ? 3 : score >= 320 ? 2 : 1, Prefs.levelStatuses[0].Value);
        Assert.Equal(score / 100, Prefs.diamondCount.Value);
        Assert.Contains("UnderpassLine(Clone)", Run("click Next", "wait 3", "look"));
    }

    [Fact]
    public void Job11_ChainAtEndFailsAndRestarts()
    {
        Play(1);
        // Left alone for 35 seconds the chain is expected to reach the path end; three seconds
        // later the level restarts with its three-ball chain.
        Assert.Contains("sound: fail", Run("wait 35"));
        Assert.True(LevelController.Instance.LevelFailed);
        Run("wait 3");
        Assert.False(LevelController.Instance.LevelFailed);
        Assert.Equal(3, Chain().Length);
    }

    [Fact]
    public void Job12_PauseResumeAndBackground()
    {
        Play(1);
        Assert.Contains("[click Resume]", Run("click Pause", "wait 1", "look"));
        Assert.True(LevelController.Instance.IsPaused);
        var ball = Chain()[0].transform.position;
        Run("wait 1");
        // While paused, a second of frames must leave the ball where it was to three decimal
        // places.
        Assert.Equal(0, (Chain()[0].transform.position - ball).magnitude, 3);
        Run("click Resume", "wait 1");
        Assert.False(LevelController.Instance.IsPaused);
        // Going to the background pauses the level and shows the pause menu; coming back keeps it
        // paused until Escape resumes it.
        Assert.Contains("[click Resume]", Run("background", "look"));
        Assert.True(LevelController.Instance.IsPaused);
        Run("foreground", "key Escape", "wait 1");
        Assert.False(LevelController.Instance.IsPaused);
        // Menu leaves the level: its chain goes back to the pool.
        Assert.Contains("[click Play]", Run("click Pause", "wait 1", "click Menu", "wait 1", "look"));
        Assert.Empty(Chain());
    }

    [Fact]
    public void Job13_ShopBuysAbilityAndSkin()
    {
        // BuyBomb raises the bomb count from 2 to 3; buying skin 2 also selects it and swaps the
        // frog's sprite, and its buy button gives way to a select button.
        var shown = Run("wait 1", "click Shop", "wait 1", "click BuyBomb", "click BuySkin2", "wait 0.5", "look");
        Assert.Equal(3, Prefs.abilityCounts[BallType.BombAbility].Value);
        Assert.Contains("Count: \"3\"", shown);
        Assert.True(Prefs.purchasedSkins[2].Value);
        Assert.Equal(2, Prefs.activeSkinId.Value);
        Assert.Equal("frog_skin_2", Frog.sprite.name);
        Assert.DoesNotContain("[click BuySkin2]", shown);
        Assert.Contains("[click SelectSkin2]", shown);
        Run("click SelectSkin0");
        Assert.Equal("frog_skin_0", Frog.sprite.name);
    }

    [Fact]
    public void Job14_MusicAndSoundToggles()
    {
        // The music manager's private AudioSource is read to check playback itself, not just the
        // printed sound lines.
        var music = Field<AudioSource>(Managers.MusicManager, "audioSource");
        Assert.Contains("image music_off", Run("wait 1", "click Music", "look"));
        Assert.False(music.isPlaying);
        Assert.Contains("sound: menu_music", Run("click Music"));
        Assert.True(music.isPlaying);
        Assert.Contains("image sounds_off", Run("click Sounds", "wait 1", "look"));
        // With sounds off, a purchase and two menu changes print no sound line at all.
        Assert.DoesNotContain("sound:", Run("click Shop", "wait 1", "click BuyBomb", "click Back", "wait 1"));
    }

    [Fact]
    public void Job15_ProgressKeptAtNextStart()
    {
        Run("wait 1", "key D", "click Music", "click Shop", "wait 1", "click BuySkin1", "click BuyLaser", "wait 0.1");
        // The next start reads the saved file afresh.
        var copy = Path.GetTempFileName();
        File.Copy(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE"), copy, true);
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", copy);
        // The copy is deleted in finally even when an assertion fails; the original is left for
        // Dispose, which also clears the variable now pointing at the copy.
        try
        {
            Session = new Session(Output);
            var shown = Run("wait 1", "look");
            Assert.Contains("image music_off", shown);
            // Music was saved as off, so the new start must not print the menu music.
            Assert.DoesNotContain("sound: menu_music", shown);
            Assert.Equal(10, Prefs.diamondCount.Value);
            Assert.Equal(3, Prefs.abilityCounts[BallType.LaserAbility].Value);
            Assert.True(Prefs.purchasedSkins[1].Value);
            Assert.Equal("frog_skin_1", Frog.sprite.name);
        }
        finally { File.Delete(copy); }
    }

    [Theory]
    [InlineData("fr_FR.UTF-8", "En pause")]
    [InlineData("ja_JP.UTF-8", "Paused")]
    public void Job16_TextsInSystemLanguage(string lang, string title) => WithLanguage(lang, () =>
    {
        // Going to the background during level 1 brings up the pause menu, whose title is read in
        // the test's language; for Japanese the English title is expected.
        Play(1);
        Assert.Contains($"Title: \"{title}\"", Run("background", "look"));
    });

    [Fact]
    public void Job17_KeyDAddsTenDiamonds()
    {
        Run("wait 1", "key D", "wait 0.1");
        Assert.Equal(10, Prefs.diamondCount.Value);
    }

    [Fact]
    public void Job18_SpriteColourTweens()
    {
        // Each wait of 0.6 s outlasts the 0.5 s tween before it, so the end values are checked.
        var frog = Frog;
        frog.DOColor(Color.red, 0.5f);
        Run("wait 0.6");
        AssertColor(Color.red, frog.color);
        // DOFade changes only alpha, so the colour stays red with alpha 0.5.
        frog.DOFade(0.5f, 0.5f);
        Run("wait 0.6");
        AssertColor(new Color(1, 0, 0, 0.5f), frog.color);
        // The gradient runs blue to green over 1 s: the first key is expected at once, before any
        // frame, and half-way the even mix (0, 0.5, 0.5).
        frog.DOGradientColor(new Gradient { colorKeys = new[] { new GradientColorKey(Color.blue, 0), new GradientColorKey(Color.green, 1) } }, 1);
        AssertColor(Color.blue, frog.color);
        Run("wait 0.5");
        AssertColor(new Color(0, 0.5f, 0.5f, 1), frog.color);
        Run("wait 0.6");
        AssertColor(Color.green, frog.color);
        frog.color = Color.black;
        // DOTween's blendable tweens on one target add their changes instead of replacing each
        // other: from black, plus red and plus blue give (1, 0, 1).
        frog.DOBlendableColor(Color.red, 0.5f);
        frog.DOBlendableColor(Color.blue, 0.5f);
        Run("wait 0.6");
        AssertColor(new Color(1, 0, 1, 1), frog.color);
    }
}
