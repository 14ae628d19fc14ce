/*
 * Drives the in-game HUD layers: the score banner, a failure fade, the pause and success menus,
 * score popups and a raycast blocker. The show and hide methods return DOTween sequences. Each one
 * activates a panel before animating it in, and deactivates it only after animating it out, so
 * callers can chain or wait on them. Score popups requested during a frame are merged into one in
 * Update.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GameOverlay : MonoBehaviour
{
    [SerializeField]
    private Banner banner;

    [SerializeField]
    private Image failureFade;
    
    [SerializeField]
    private PauseMenu pauseMenu;

    [SerializeField]
    private SuccessMenu successMenu;

    [SerializeField]
    private ScoreEffects scoreEffects;

    [SerializeField]
    private GameObject raycastBlockObj;

    private List<(int score, Vector2 position)> frameScoreEffects = new();
    
    private void Awake()
    {
        // All panels start hidden; only the show methods and the failure fade switch them on.
        failureFade.gameObject.SetActive(false);
        pauseMenu.gameObject.SetActive(false);
        successMenu.gameObject.SetActive(false);
    }

    public void Init(LevelData levelData)
    {
        banner.Init(levelData.requiredScores);
        raycastBlockObj.SetActive(false);
    }

    public void UpdateScore(int score)
    {
        banner.UpdateScore(score, true);
    }

    public void FadeOnFailure(System.Action ResetLevel)
    {
        // Timeline: a 0.5 s pause, a 2 s fade to nearly opaque, the reset callback while the
        // screen is covered, then a 0.5 s fade back and deactivation, about 3 s in all.
        DOTween.Sequence()
            .AppendCallback(() => failureFade.gameObject.SetActive(true))
            .AppendInterval(0.5f)
            .Append(failureFade.DOFade(0.98f, 2f).SetEase(Ease.OutCubic))
            .AppendCallback(() => ResetLevel.Invoke())
            .Append(failureFade.DOFade(0, 0.5f).SetEase(Ease.InQuad))
            .AppendCallback(() => failureFade.gameObject.SetActive(false));
    }

    public Sequence ShowPauseMenu(bool animated = true)
    {
        if (!animated)
        {
            pauseMenu.gameObject.SetActive(true);
            pauseMenu.Show();
            
            // An empty sequence keeps the return type uniform, so callers can chain either path
            // the same way.
            return DOTween.Sequence();
        }
        
        return DOTween.Sequence()
            .AppendCallback(() => pauseMenu.gameObject.SetActive(true))
            .Append(pauseMenu.AnimateShow());
    }

    public Sequence HidePauseMenu()
    {
        return pauseMenu.AnimateHide()
            .AppendCallback(() =>
            {
                pauseMenu.gameObject.SetActive(false);
            });
    }

    public void ActivateRaycastBlock()
    {
        raycastBlockObj.SetActive(true);
    }
    
    public Sequence ShowSuccessMenu(int stars, int score, int diamonds, bool showNextButton = true)
    {
        return DOTween.Sequence()
            .AppendCallback(() => successMenu.gameObject.SetActive(true))
            .Append(successMenu.AnimateShow(stars, score, diamonds, showNextButton));
    }
    
    public Sequence HideSuccessMenu()
    {
        return successMenu.AnimateHide()
            .AppendCallback(() =>
            {
                successMenu.gameObject.SetActive(false);
            });
    }
    
    public void ShowScoreEffect(int value, Vector2 position, bool immediate = false)
    {
        if (immediate)
        {
            scoreEffects.ShowScoreEffect(value, position);
            return;
        }
        
        // Deferred popups are queued here and merged by Update.
        frameScoreEffects.Add((value, position));
    }

    private void Update()
    {
        // Merging example: popups of 10 at (0,0) and 20 at (2,4) in one frame show a single 30 at
        // (1,2). Popups queued after this Update has run in a frame are shown the next frame.
        if (frameScoreEffects.Count > 0)
        {
            var value = 0;
            var position = Vector2.zero;
            foreach (var scoreEffect in frameScoreEffects)
            {
                value += scoreEffect.score;
                position += scoreEffect.position;
            }

            position /= frameScoreEffects.Count;
            
            scoreEffects.ShowScoreEffect(value, position);
            frameScoreEffects.Clear();
        }
    }
}
