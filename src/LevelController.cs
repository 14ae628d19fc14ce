/*
 * Runs the level being played and is reachable through the static Instance. LoadLevel resets
 * progress, recomputes the ball-colour sets, builds the board, and replaces the LevelDriver; the
 * player's firing and laser callbacks are wired to that driver. The driver is ticked from Update
 * only while the level is not paused. The driver reports events back here: ball creation, fired
 * balls, explosions, failure and clearing. These events update per-colour ball counts, the score
 * and the overlay. Menu actions chain DOTween sequences, so that fades, reloads and navigation run
 * after the overlay animations. Clearing a level awards stars, unlocks the next level and grants
 * diamonds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class LevelController : MonoBehaviour
{
    [SerializeField] private GameBoard gameBoard;
    [SerializeField] private GameOverlay gameOverlay;
    [SerializeField] private GameFader gameFader;
    [SerializeField] private ParticleSystem remainingPointsParticleSystem;
    [SerializeField] private Player player;
    [SerializeField] private BallColors ballColorsObject;

    public static LevelController Instance { get; private set; }

    private CameraShaker cameraShaker;

    private LevelData levelData;

    /// <summary>
    /// Normal colours this level allows. They are rebuilt on each LoadLevel from the level's
    /// disabled colour names.
    /// </summary>
    public HashSet<BallColor> EnabledBallColors;
    /// <summary>
    /// Normal colours that currently have at least one ball counted in usedColors.
    /// </summary>
    public HashSet<BallColor> AvailableBallColors;
    public static List<BallColor> AllBallColors;
    public static Dictionary<BallType, BallColor> AbilityBallColors;

    private LevelProgressData levelProgressData;

    private LevelDriver levelDriver;

    /// <summary>
    /// AllBallColors must be set here before any LevelProgressData is created, because its
    /// usedColors initializer reads it.
    /// </summary>
    private void Awake()
    {
        Instance = this;

        AllBallColors = ballColorsObject.ballColors;
        AbilityBallColors = new Dictionary<BallType, BallColor>();
        // Ability colours are keyed by ball type, so a later colour with the same type overwrites
        // an earlier one.
        foreach (var ballColor in AllBallColors)
        {
            if (ballColor.type == BallType.Normal)
                continue;

            AbilityBallColors[ballColor.type] = ballColor;
        }

        cameraShaker = Camera.main.GetComponent<CameraShaker>();
    }

    public void LoadLevel(LevelData levelData)
    {
        this.levelData = levelData;

        // A fresh progress object zeroes the score, the counts and the fail/clear flags. It must
        // exist before RecalculateAvailableColors reads usedColors.
        levelProgressData = new LevelProgressData();

        RecalculateEnabledBallColors();
        RecalculateAvailableColors();

        var loadResult = gameBoard.LoadLevel(levelData);

        // The previous driver frees its resources before the new one replaces it, so reloading a
        // level does not leave two drivers.
        if (levelDriver != null)
        {
            levelDriver.ReleaseResources();
        }
        levelDriver = new LevelDriver(this.levelData, loadResult);

        player.Init(
            this.levelData.player.position,
            levelDriver.HandleBallFired,
            levelDriver.HandleLaserAbility
        );

        gameOverlay.Init(this.levelData);

        // Unpausing comes last, so Update does not tick the new driver before everything is wired.
        IsPaused = false;
    }

    public void ResetLevel()
    {
        LoadLevel(levelData);
    }

    public bool IsPaused { get; private set; }

    public void Pause()
    {
        Pause(true);
    }

    public void Pause(bool animated)
    {
        IsPaused = true;

        gameOverlay.ShowPauseMenu(animated);
    }

    /// <summary>
    /// The game stays paused until the pause menu finishes hiding, and only the appended callback
    /// unpauses it.
    /// </summary>
    private Sequence Resume()
    {
        return gameOverlay.HidePauseMenu()
            .AppendCallback(() =>
            {
                IsPaused = false;
            });
    }

    /// <summary>
    /// Does nothing once the level is cleared or failed. Otherwise it toggles between pausing with
    /// the animation and resuming.
    /// </summary>
    public void HandleBackButton()
    {
        if (levelProgressData.levelCleared)
            return;

        if (levelProgressData.levelFailed)
            return;

        if (IsPaused)
        {
            Resume();
            return;
        }

        Pause();
    }

    private Sequence ReloadLevelWithFade()
    {
        return DOTween.Sequence()
            .Append(gameFader.FadeOut())
            .AppendCallback(() => ResetLevel())
            .Append(gameFader.FadeIn());
    }

    private Sequence LoadNextLevelWithFade()
    {
        return DOTween.Sequence()
            .Append(gameFader.FadeOut())
            .AppendCallback(() => GameController.Instance.LoadLevel(levelData.index + 1))
            .Append(gameFader.FadeIn());
    }

    public void ResumeFromPause()
    {
        Resume();
    }

    public void ReloadLevelFromPause()
    {
        // The fade-out and reload start 0.4 s into the menu hide. IsPaused stays true until
        // LoadLevel clears it.
        gameOverlay.HidePauseMenu()
            .Insert(0.4f, ReloadLevelWithFade());
    }

    public void GoToMenuFromPause()
    {
        // Navigation fires 0.3 s into the hide. The driver is released only after the whole hide
        // sequence ends.
        gameOverlay.HidePauseMenu()
            .InsertCallback(0.3f, () =>
            {
                Managers.MusicManager.PlayMenuMusic();
                Managers.NavigationManager.NavigateToMainMenu();
            })
            .AppendCallback(ReleaseLevelDriver);
    }

    public void GoToMenuFromSuccess()
    {
        gameOverlay.HideSuccessMenu()
            .InsertCallback(0.3f, () =>
            {
                Managers.MusicManager.PlayMenuMusic();
                Managers.NavigationManager.NavigateToMainMenu();
            })
            .AppendCallback(ReleaseLevelDriver);
    }

    /// <summary>
    /// The level is left for the menu: its balls go back to the pool once the menu covers the board,
    /// so no driver is left for the finalizers.
    /// </summary>
    private void ReleaseLevelDriver()
    {
        levelDriver?.ReleaseResources();
        levelDriver = null;
    }

    public void ReloadLevelFromSuccess()
    {
        gameOverlay.HideSuccessMenu()
            .Insert(0.4f, ReloadLevelWithFade());
    }

    public void LoadNextLevelFromSuccess()
    {
        // The fade to the next level is appended, so it starts only after the success menu has
        // fully hidden.
        gameOverlay.HideSuccessMenu()
            .AppendCallback(() => LoadNextLevelWithFade());
    }

    private void Update()
    {
        if (IsPaused)
            return;

        // The driver is null after ReleaseLevelDriver, so Update does nothing while in the menu.
        levelDriver?.Update();
    }

    public int createdBallCount => levelProgressData.createdBallCount;

    /// <summary>
    /// Only Normal balls count per colour. The created count includes every ball and is what limits
    /// ShouldCreateNewBalls.
    /// </summary>
    public void BallCreatedEvent(BallDriver ball)
    {
        levelProgressData.createdBallCount += 1;
        if (ball.GetColor().type == BallType.Normal)
            levelProgressData.usedColors[ball.GetColor()] += 1;

        RecalculateAvailableColors();
    }

    /// <summary>
    /// Fired balls join a colour's count but not createdBallCount, so they do not use up the
    /// level's ball budget.
    /// </summary>
    public void FiredBallAddedEvent(BallDriver ball)
    {
        if (ball.GetColor().type == BallType.Normal)
            levelProgressData.usedColors[ball.GetColor()] += 1;

        RecalculateAvailableColors();
    }

    /// <summary>
    /// The indexer throws if the colour is missing from AllBallColors.
    /// </summary>
    public void BallWillExplodeEvent(BallDriver ball, float multiplier = 1)
    {
        if (ball.GetColor().type == BallType.Normal)
            levelProgressData.usedColors[ball.GetColor()] -= 1;

        RecalculateAvailableColors();

        // A multiplier of 1.5 gives FloorToInt(15) = 15 points.
        var score = Mathf.FloorToInt(10 * multiplier);
        levelProgressData.score += score;
        gameOverlay.UpdateScore(levelProgressData.score);

        gameOverlay.ShowScoreEffect(score, ball.GetWorldPosition(), false);

        if (multiplier > 1)
        {
            // The shake strength is the number of increments above 1. For example, a multiplier of
            // 1 + 2·increment shakes with strength 2.
            cameraShaker.Shake((multiplier - 1f) / BallDriver.explosionMultiplierIncrement);
        }
    }

    public void LevelFailedEvent()
    {
        // Guards against repeated failure reports, so the sound and the fade run once per attempt.
        if (levelProgressData.levelFailed)
            return;

        levelProgressData.levelFailed = true;
        Managers.SoundManager.PlayFailClip();
        // The overlay is given ResetLevel as its callback, so a failed level restarts through the
        // overlay's fade.
        gameOverlay.FadeOnFailure(ResetLevel);
    }

    public void LevelClearedEvent(List<List<Vector2>> remainingPoints)
    {
        if (levelProgressData.levelCleared)
            return;

        levelProgressData.levelCleared = true;

        // The raycast block stops input while the bonus count-up plays.
        gameOverlay.ActivateRaycastBlock();

        var sequence = DOTween.Sequence();

        Managers.SoundManager.PlaySuccessClip();

        // Each list of points starts its own timeline at 0.15 s, with every further point 0.08 s
        // later, so the lists play side by side. Two lists of three points both fire at 0.15, 0.23
        // and 0.31 s. Each callback captures its own point, because the foreach variable is fresh
        // on each pass.
        foreach (var points in remainingPoints)
        {
            var delay = 0.15f;
            foreach (var point in points)
            {
                sequence.InsertCallback(delay, () =>
                {
                    var deltaScore = 20;
                    var position = GameController.Instance.gameScaler.TransformPoint(point);
                    var emitParams = new ParticleSystem.EmitParams
                    {
                        position = position,
                        applyShapeToPosition = true
                    };
                    remainingPointsParticleSystem.Emit(emitParams, 1);
                    gameOverlay.ShowScoreEffect(deltaScore, position, true);
                    levelProgressData.score += deltaScore;
                    gameOverlay.UpdateScore(levelProgressData.score);
                });

                delay += 0.08f;
            }
        }

        // Runs 0.4 s after the last bonus, so the score includes every 20-point bonus.
        sequence.AppendInterval(.4f).AppendCallback(() =>
        {
            // One star by default, two once the score reaches requiredScores[1], and three once it
            // reaches requiredScores[2]. requiredScores[0] is not read here.
            var status = 1;
            if (levelProgressData.score >= levelData.requiredScores[1])
                status = 2;
            if (levelProgressData.score >= levelData.requiredScores[2])
                status = 3;

            var levelStatus = Managers.PlayerManager.levelStatuses[levelData.index];
            // The saved status only ever goes up, so replaying a level cannot lower its stars.
            if (levelStatus.Value < status)
                levelStatus.Value = status;

            var nextLevelStatus = Managers.PlayerManager.levelStatuses[levelData.index + 1];
            // A locked next level (-1) is unlocked as unplayed (0). A level that was already
            // reached keeps its status.
            if (nextLevelStatus.Value == -1)
                nextLevelStatus.Value = 0;

            // Integer division: a score of 345 earns 3 diamonds.
            var diamondCount = levelProgressData.score / 100;
            Managers.PlayerManager.diamondCount.Value += diamondCount;

            // The last argument is true only for level indexes below 59.
            gameOverlay.ShowSuccessMenu(status, levelProgressData.score, diamondCount, levelData.index < 59);
        });
    }

    public bool ShouldCreateNewBalls => levelProgressData.createdBallCount < levelData.numberOfBalls;

    /// <summary>
    /// Spends one ability charge, but only when the player can switch. When it returns false, the
    /// count is left unchanged.
    /// </summary>
    public bool UseAbility(BallType ballType)
    {
        if (!player.CanSwitchToAbilityBall)
            return false;

        Managers.PlayerManager.abilityCounts[ballType].Value -= 1;
        player.SwitchToAbilityBall(ballType);
        return true;
    }

    /// <summary>
    /// Only Normal colours are included. Ability colours never become enabled.
    /// </summary>
    private void RecalculateEnabledBallColors()
    {
        EnabledBallColors = new HashSet<BallColor>();
        foreach (var ballColor in ballColorsObject.ballColors)
        {
            if (ballColor.type != BallType.Normal)
                continue;

            if (levelData.disabledBallColorNames.Contains(ballColor.name))
                continue;

            EnabledBallColors.Add(ballColor);
        }
    }

    public event System.Action OnAvailableBallColorsChanged;

    /// <summary>
    /// Rebuilt and announced on every count change, even if the set itself did not change.
    /// </summary>
    private void RecalculateAvailableColors()
    {
        AvailableBallColors = new HashSet<BallColor>();
        foreach (var kvp in levelProgressData.usedColors)
        {
            if (kvp.Value > 0)
                AvailableBallColors.Add(kvp.Key);
        }

        OnAvailableBallColorsChanged?.Invoke();
    }

    public bool LevelFailed => levelProgressData.levelFailed;

    public bool LevelCleared => levelProgressData.levelCleared;

    private class LevelProgressData
    {
        public int createdBallCount;
        public Dictionary<BallColor,int> usedColors = AllBallColors.ToDictionary(color => color, color => 0);
        public int score;
        public bool levelFailed;
        public bool levelCleared;
    }
}
