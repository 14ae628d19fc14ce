/*
 * Checks single game rules by calling the level, path, ball and segment drivers directly rather
 * than through clicks. Load builds a one-path level in code and returns its path driver; Balls and
 * Chain then put a hand-made chain of linked balls on that path, and Clear and the fail event
 * stand for finishing a level. The tests step time with wait commands and read the result from
 * ball flags, segment types, the shown score or the player settings, reaching private fields by
 * reflection. Further groups cover path precomputation, saved settings, number formatting,
 * collider sweeps, language choice and ability balls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RuleTests : GameTest
{
    /// <summary>
    /// Unlike the helper in JobTests it also finds public fields; it returns object, so callers
    /// cast, and an unknown name gives a NullReferenceException.
    /// </summary>
    static object Field(object obj, string name) =>
        obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);

    /// <summary>
    /// First throws InvalidOperationException when no colour in LevelController.AllBallColors has
    /// the name.
    /// </summary>
    static BallColor Colour(string name) => LevelController.AllBallColors.First(c => c.name == name);

    static LevelPathData PathOf(params (float x, float y)[] points) =>
        new LevelPathData { linePoints = points.Select(p => new LevelLinePointData { position = new Vector2(p.x, p.y) }).ToList() };

    static PathObstacleData Obstacle(PathObstacleType type, int pointAfterIndex, float localT) =>
        new PathObstacleData { type = type, pointAfterIndex = pointAfterIndex, localT = localT };

    /// <summary>
    /// Loads a one-ball level on a path that runs right along y = 3 from x = -5 to 5 (path position p is at x = p - 5),
    /// then far down, so that nothing reaches its end during a test. The player stands at (0, -3).
    /// </summary>
    LevelPathDriver Load(int index = 0, int[] scores = null, params PathObstacleData[] obstacles)
    {
        Run("wait 0.1");
        var level = ScriptableObject.CreateInstance<LevelData>();
        level.player = new PlayerData { position = new Vector2(0, -3) };
        // The path runs 10 units along y = 3 and then 63 units down to y = -60, 73 in all, so a
        // chain near position 2 stays on the first run during a test.
        var path = PathOf((-5, 3), (5, 3), (5, -60));
        path.pathObstacles = obstacles.ToList();
        level.levelPaths = new List<LevelPathData> { path };
        level.numberOfBalls = 1;
        // Without scores the level keeps the required scores LevelData starts with.
        if (scores != null) level.requiredScores = scores.ToList();
        // The index goes to PrecomputeData; NoNextButtonAfterTheLastLevel varies only this value.
        level.PrecomputeData(index);
        LevelController.Instance.LoadLevel(level);
        // The path drivers are private, so they are read through levelDriver.levelPaths; the
        // one-path level has its driver at index 0.
        return ((List<LevelPathDriver>)Field(Field(LevelController.Instance, "levelDriver"), "levelPaths"))[0];
    }

    /// <summary>
    /// Touching balls of the given colours, linked in order, the first at path position start.
    /// </summary>
    static BallDriver[] Balls(float start, params string[] colours)
    {
        // Balls are spaced by Ball.Width, 0.8 as the laser test's positions show, so they touch:
        // from start 2, three balls sit at 2, 2.8 and 3.6.
        var balls = colours.Select((c, i) =>
        {
            var ball = BallPool.Instance.Get();
            ball.Init(Colour(c), ball);
            return new BallDriver(start + i * Ball.Width, ball);
        }).ToArray();
        // Only neighbours are linked; the first ball's previous and the last ball's next are left
        // as they are.
        for (int i = 1; i < balls.Length; i++)
        {
            balls[i - 1].next = balls[i];
            balls[i].previous = balls[i - 1];
        }
        return balls;
    }

    /// <summary>
    /// Replaces the path's chain by the given segment; returns the head of the segment list.
    /// </summary>
    static SegmentDriver Chain(LevelPathDriver path, SegmentDriver segment)
    {
        // nullSegment heads the segment list; every ball already on the path is removed and the
        // head cut loose before the new segment goes after it, so head.nextSegment is that
        // segment.
        var head = (SegmentDriver)Field(path, "nullSegment");
        foreach (var ball in path.GetAllBalls().ToList()) ball.RemoveBall();
        head.nextSegment = null;
        segment.PutAfterSegment(head);
        return head;
    }

    /// <summary>
    /// Single throws unless exactly one Banner exists among the roots and it holds exactly one
    /// Text.
    /// </summary>
    static string ShownScore() =>
        StandIn.RootObjects.SelectMany(r => r.GetComponentsInChildren<Banner>()).Single().GetComponentsInChildren<Text>().Single().text;

    /// <summary>
    /// Each point counts 20 in the tests below: Clear(5) shows 100 and Clear(13) shows 260.
    /// </summary>
    static void Clear(int points) =>
        LevelController.Instance.LevelClearedEvent(new List<List<Vector2>> { Enumerable.Repeat(Vector2.zero, points).ToList() });

    Ball PrimaryBall => (Ball)Field(Session.Scene.Player, "primaryBall");

    /// <summary>
    /// The offset is in screen pixels from the frog's screen point; HandlePointerDown is called
    /// directly, not through a tap command.
    /// </summary>
    void Tap(Vector2 offsetFromFrog) => Session.Scene.Player.HandlePointerDown(new PointerEventData
    {
        position = (Vector2)Camera.main.WorldToScreenPoint(Session.Scene.Player.transform.position) + offsetFromFrog
    });

    // Segments

    [Theory]
    [InlineData(0.3f, 1)]
    [InlineData(-0.3f, -1)]
    public void FiredBallJoinsOnTheNearerSideOfTheHitBall(float dx, int side)
    {
        var path = Load();
        var balls = Balls(4, "Blue", "Green", "Yellow");
        Chain(path, new PushingSegmentDriver(balls[0], balls[^1], 0));
        var hit = balls[1];
        hit.SetPosition(new Vector2(-0.2f, 3));
        var fired = BallPool.Instance.Get();
        fired.Init(Colour("Red"), fired);
        // The fired ball comes from just above the hit ball, 0.3 to its right or left.
        fired.Position = new Vector2(-0.2f + dx, 3.5f);

        path.InsertFiredBall(new FiredBallData { ball = fired, direction = Vector2.up }, hit);

        var inserted = (BallDriver)(side > 0 ? hit.next : hit.previous);
        Assert.Same(fired, inserted.Debug_GetBallObj());
        // Worked: the hit ball is at 4.8, so the fired one takes 4.8 + 0.4 on the right or 4.8 -
        // 0.4 on the left, half a ball width either way.
        Assert.Equal(4.8f + side * Ball.Width / 2, inserted.pathPosition, 3);
        Assert.Equal(4, path.GetAllBalls().Count());
    }

    [Theory]
    [InlineData(2, false)]
    [InlineData(3, true)]
    public void SameColourRunExplodesFromThreeBalls(int reds, bool explodes)
    {
        var path = Load();
        var balls = Balls(2, new[] { "Blue" }.Concat(Enumerable.Repeat("Red", reds)).Append("Green").ToArray());
        Chain(path, new PushingSegmentDriver(balls[0], balls[^1], 0));

        // Only a run of at least three of one colour explodes: two reds leave every flag false and
        // print no match sound, three reds set the flag on exactly the reds.
        balls[1].StartExplosionIfColorMatches();

        Assert.Equal(balls.Select(b => explodes && b.GetColor().name == "Red"), balls.Select(b => b.IsExploding));
        Assert.Equal(explodes, Output.ToString().Contains("sound: match3"));
    }

    [Fact]
    public void ExplosionInTheMiddleLeavesTheFrontPartStationary()
    {
        var path = Load();
        var balls = Balls(2, "Blue", "Red", "Green", "Green", "Green", "Yellow", "Purple");
        var head = Chain(path, new PushingSegmentDriver(balls[0], balls[^1], 1));
        // The greens at indices 2 to 4 explode; Yellow and Purple in front are expected to become
        // a stationary segment at 2 + 5 × 0.8 = 6, while Blue and Red behind keep moving.
        balls[3].StartExplosionIfColorMatches();
        Run("wait 1.5");

        Assert.IsType<StationarySegmentDriver>(head.nextSegment.nextSegment);
        Assert.Equal(new[] { "Yellow", "Purple" }, head.nextSegment.nextSegment.GetBalls().Select(b => b.GetColor().name));
        Assert.Equal(2 + 5 * Ball.Width, balls[5].pathPosition, 3);
        Assert.True(balls[0].pathPosition > 2.1f, "the rear part is pushed on");
    }

    [Fact]
    public void MatchingColoursAcrossTheGapPullBackAndExplodeAt15PerBall()
    {
        var path = Load();
        var balls = Balls(2, "Blue", "Red", "Red", "Green", "Green", "Green", "Red", "Yellow");
        Chain(path, new PushingSegmentDriver(balls[0], balls[^1], 0));
        balls[3].StartExplosionIfColorMatches();
        Run("wait 2");

        // 3 x 10 for the greens, then 3 x 15 for the reds closed up by the gap.
        Assert.Equal("75", ShownScore());
        // Only the balls outside both exploded runs remain.
        Assert.Equal(new[] { "Blue", "Yellow" }, path.GetAllBalls().Select(b => b.GetColor().name));
    }

    [Fact]
    public void StationarySegmentAtThePathStartBecomesAPusher()
    {
        var path = Load();
        var balls = Balls(2, "Red", "Green");
        // With a stationary segment as the path's first and only segment, it is expected to turn
        // into a pushing one and move off.
        var head = Chain(path, new StationarySegmentDriver(balls[0], balls[^1], 1));
        Run("wait 1.5");

        Assert.IsType<PushingSegmentDriver>(head.nextSegment);
        Assert.True(balls[0].pathPosition > 2.1f, "the chain moves on");
    }

    // Fail and clear

    [Fact]
    public void OnlyTheFirstFailCounts()
    {
        Load();
        // Output is cleared after loading so only the sounds from the two events below are
        // counted.
        Output.GetStringBuilder().Clear();
        LevelController.Instance.LevelFailedEvent();
        LevelController.Instance.LevelFailedEvent();

        Assert.Single(Regex.Matches(Output.ToString(), "sound: fail"));
    }

    [Fact]
    public void OnlyTheFirstClearCounts()
    {
        Load();
        // Had the second clear counted too, the score would show 200 and the diamonds 2.
        Clear(5);
        Clear(5);
        Run("wait 2");

        Assert.Equal("100", ShownScore());
        Assert.Equal(1, Managers.PlayerManager.diamondCount.Value);
    }

    [Theory]
    [InlineData(1, 1)]
    [InlineData(2, 2)]
    [InlineData(4, 3)]
    public void StarsComeFromTheRequiredScores(int points, int stars)
    {
        // With required scores 10, 40 and 80 at 20 per point: 1 point gives 20, one star; 2 give
        // exactly 40, two stars, so meeting a threshold counts; 4 give 80, three stars.
        Load(scores: new[] { 10, 40, 80 });
        Clear(points);
        Run("wait 1.5");

        Assert.Equal(stars, Managers.PlayerManager.levelStatuses[0].Value);
    }

    [Fact]
    public void AReplayNeverLowersStars()
    {
        Load(scores: new[] { 10, 40, 80 });
        Managers.PlayerManager.levelStatuses[0].Value = 3;
        Clear(1);
        Run("wait 1.5");

        Assert.Equal(3, Managers.PlayerManager.levelStatuses[0].Value);
    }

    [Theory]
    [InlineData(-1, 0)]
    [InlineData(2, 2)]
    public void NextLevelIsUnlockedOnlyIfLocked(int before, int after)
    {
        Load();
        // -1 marks a locked level and becomes 0, unlocked with no stars; a level already holding 2
        // stars keeps them.
        Managers.PlayerManager.levelStatuses[1].Value = before;
        Clear(1);
        Run("wait 1.5");

        Assert.Equal(after, Managers.PlayerManager.levelStatuses[1].Value);
    }

    [Fact]
    public void OneDiamondPerFullHundredPoints()
    {
        Load();
        // 13 points × 20 = 260, and 260 / 100 rounded down is 2 diamonds.
        Clear(13);
        Run("wait 2.5");

        Assert.Equal("260", ShownScore());
        Assert.Equal(2, Managers.PlayerManager.diamondCount.Value);
    }

    [Theory]
    [InlineData(58, true)]
    [InlineData(59, false)]
    public void NoNextButtonAfterTheLastLevel(int index, bool shown)
    {
        // A Next button is expected after index 58 and none after 59.
        Load(index);
        Clear(1);
        Run("wait 2");

        Assert.Equal(shown, Session.Scene.Buttons.First(b => b.name == "Next").obj.activeInHierarchy);
    }

    // Level path data

    static LevelPathData ObstaclePath()
    {
        // Segment lengths are 5, 6, 2, 2 and 2, so the cumulative path positions are 0, 5, 11, 13,
        // 15 and 17.
        var path = PathOf((0, 0), (3, 4), (3, 10), (3, 12), (3, 14), (3, 16));
        path.pathObstacles = new List<PathObstacleData>
        {
            Obstacle(PathObstacleType.Log, 1, 0.2f), Obstacle(PathObstacleType.Teeth, 2, 0.5f),
            Obstacle(PathObstacleType.Teeth, 3, 0.5f), Obstacle(PathObstacleType.Teeth, 4, 0.5f),
        };
        path.PrecomputeData();
        return path;
    }

    [Fact]
    public void PrecomputeDataMeasuresThePathAndPlacesObstacles()
    {
        var path = ObstaclePath();

        Assert.Equal(new[] { 0f, 5, 11, 13, 15, 17 }, path.linePoints.Select(p => p.pathPosition));
        Assert.Equal(17, path.Length);
        // An obstacle lies on the segment ending at pointAfterIndex, localT of the way along: the
        // log at 0 + 0.2 × 5 = 1, the teeth at 5 + 0.5 × 6 = 8, then 12 and 14.
        Assert.Equal(new[] { 1f, 8, 12, 14 }, path.pathObstacles.Select(o => o.pathPosition));
    }

    [Fact]
    public void PrecomputeDataSortsLogsFromTeethPairsAndDropsALoneEdge()
    {
        var path = ObstaclePath();
        var o = path.pathObstacles;

        // Teeth are paired in order, so the first two form an edge pair and the third, left
        // without a partner, is dropped; the log goes to its own list.
        Assert.Equal(new[] { o[0] }, path.logObstacles);
        Assert.Equal(new[] { (o[1], o[2]) }, path.teethObstacleEdgePairs);
    }

    // Player settings

    [Fact]
    public void NewPlayerStartsWithTheDefaults()
    {
        var player = Managers.PlayerManager;

        // 0 is the first level unlocked, -1 a locked one; only skin 0 is owned and two laser
        // abilities are given.
        Assert.Equal(0, player.levelStatuses[0].Value);
        Assert.Equal(-1, player.levelStatuses[3].Value);
        Assert.Equal(2, player.abilityCounts[BallType.LaserAbility].Value);
        Assert.Equal(new[] { true, false, false, false }, player.purchasedSkins.Select(s => s.Value));
    }

    [Fact]
    public void SavedSettingIsReadBackByNameAndNotifies()
    {
        // A second setting with the same name reads the saved 7, not its default 5, and one
        // assignment raises OnChanged once.
        var setting = new PlayerSetting<int>("rule", 5);
        var changes = 0;
        setting.OnChanged += () => changes++;
        setting.Value = 7;

        Assert.Equal(7, new PlayerSetting<int>("rule", 5).Value);
        Assert.Equal(1, changes);
    }

    /// <summary>
    /// Digit groups of three are split by spaces from the right, the form the Score helper in
    /// JobTests strips.
    /// </summary>
    [Theory]
    [InlineData(1234567, "1 234 567")]
    [InlineData(123456, "123 456")]
    [InlineData(12, "12")]
    public void NumbersAreGroupedByThousands(int number, string text) => Assert.Equal(text, number.Formatted());

    // Colliders (board units; the sweeping ball is 0.8 wide)

    CustomCollider PooledBallAtOrigin()
    {
        Run("wait 0.1");
        var ball = BallPool.Instance.Get();
        ball.Init(Colour("Red"), ball);
        ball.Position = Vector2.zero;
        return ball.Collider;
    }

    [Fact]
    public void BallMovingTowardACircleHitsWhereTheyTouch()
    {
        // A 0.8-wide ball from x = -3 moving right touches the ball at the origin when their
        // centres are 0.4 + 0.4 apart, after 3 - 0.8 = 2.2 units.
        Assert.True(PooledBallAtOrigin().CollidesWithStadium(new Vector2(-3, 0), Vector2.right, 5, Ball.Width, out var hit));
        Assert.Equal(3 - Ball.Width, hit.scalarPos, 3);
    }

    /// <summary>
    /// 0.9 off the line is more than the 0.8 centre distance at touching, so the sweep passes by.
    /// </summary>
    [Fact]
    public void BallPassingBesideACircleMissesIt() =>
        Assert.False(PooledBallAtOrigin().CollidesWithStadium(new Vector2(-3, 0.9f), Vector2.right, 5, Ball.Width, out _));

    [Theory]
    [InlineData(5f, true)]
    [InlineData(2f, false)]
    public void BallHitsALogAcrossThePathOnlyIfTheSweepReachesIt(float length, bool hits)
    {
        // The log lies half-way along the first run, at x = 0; from x = -3 the sweeping ball's
        // edge reaches it after 3 - 0.4 = 2.6 units, so a sweep of 5 hits and one of 2 falls
        // short.
        Load(0, null, Obstacle(PathObstacleType.Log, 1, 0.5f));
        var log = GameController.Instance.gameScaler.GetComponentsInChildren<CustomPolygonCollider>().Single();

        Assert.Equal(hits, log.CollidesWithStadium(new Vector2(-3, 3), Vector2.right, length, Ball.Width, out var hit));
        if (hits) Assert.Equal(3 - Ball.Width / 2, hit.scalarPos, 3);
    }

    // Language

    [Theory]
    [InlineData("es_ES.UTF-8", "Éxito")]
    [InlineData("de_DE.UTF-8", "Erfolg")]
    [InlineData("it_IT.UTF-8", "Successo")]
    [InlineData("fr_FR.UTF-8", "Réussi")]
    [InlineData("ru_RU.UTF-8", "Успех")]
    [InlineData("pt_BR.UTF-8", "Sucesso")]
    [InlineData("ja_JP.UTF-8", "Success")]
    public void TextsFollowTheDeviceLanguageElseEnglish(string lang, string success)
    {
        var old = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", lang);
            // Japanese is expected to fall back to the English text.
            Assert.Equal(success, Managers.LocalizationManager.GetSUCCESS());
        }
        finally
        {
            Environment.SetEnvironmentVariable("LANG", old);
        }
    }

    // Ability balls

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void NoSecondAbilityWhileOneIsPendingOrLoaded(bool loaded)
    {
        Load();
        Run("wait 1");
        // The second use is refused, whether the bomb is still pending or loaded a frame later,
        // and costs nothing: the bomb count goes from 2 to 1 and the colour count stays 2.
        Assert.True(LevelController.Instance.UseAbility(BallType.BombAbility));
        if (loaded) Run("wait 0.1");

        Assert.False(LevelController.Instance.UseAbility(BallType.ColorAbility));
        Run("wait 0.1");
        Assert.Equal(BallType.BombAbility, PrimaryBall.ballColor.type);
        Assert.Equal(1, Managers.PlayerManager.abilityCounts[BallType.BombAbility].Value);
        Assert.Equal(2, Managers.PlayerManager.abilityCounts[BallType.ColorAbility].Value);
    }

    [Fact]
    public void LoadedAbilityBallIsNotSwappedByTappingTheFrog()
    {
        Load();
        Run("wait 1");
        LevelController.Instance.UseAbility(BallType.BombAbility);
        Run("wait 0.1");
        // The tap lands on the frog's own screen point, the spot that swaps balls when nothing
        // special is loaded.
        Tap(Vector2.zero);
        Run("wait 0.5");

        Assert.Equal(BallType.BombAbility, PrimaryBall.ballColor.type);
    }

    [Fact]
    public void LaserBallExplodesTheChainBallsNearItsRayInsteadOfFiring()
    {
        var path = Load();
        // x = -3 ... 3.4 along y = 3; the frog at x = 0 shoots straight up.
        var balls = Balls(2, "Red", "Green", "Blue", "Yellow", "Purple", "Red", "Green", "Blue", "Yellow");
        Chain(path, new PushingSegmentDriver(balls[0], balls[^1], 0));
        Run("wait 1");
        LevelController.Instance.UseAbility(BallType.LaserAbility);
        Run("wait 0.1");
        // Output is cleared so the match sound checked comes from the laser tap alone.
        Output.GetStringBuilder().Clear();
        // 600 pixels above the frog aims straight up along x = 0; the balls at x = -0.6 and 0.2
        // lie near that ray and are expected to explode, those at -1.4 and 1.0 not.
        Tap(new Vector2(0, 600));

        Assert.Contains("sound: match3", Output.ToString());
        Assert.Equal(new[] { false, false, false, true, true, false, false, false, false }, balls.Select(b => b.IsExploding));
    }
}
