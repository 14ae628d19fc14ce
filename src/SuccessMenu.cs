/*
 * Animates the level-complete panel. After resetting texts, stars and the next button, it fades in
 * a backdrop, slides the menu into place, counts score and diamonds up from zero, and pops in the
 * earned stars one by one with particles and a sound. AnimateHide slides it back out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SuccessMenu : MonoBehaviour
{
    [SerializeField]
    private Image fadeObj;
    
    [SerializeField]
    private RectTransform menuObj;
    
    [SerializeField]
    private RectTransform startPosition;
    
    [SerializeField]
    private RectTransform finalPosition;
    
    [SerializeField]
    private Text titleText;

    [SerializeField]
    private List<Image> starImages;

    [SerializeField]
    private ParticleSystem starParticleSystem;
    
    [SerializeField]
    private Text scoreTitleText;
    
    [SerializeField]
    private Text scoreText;
    
    [SerializeField]
    private Text diamondsText;

    [SerializeField]
    private GameObject nextButtonObj;
    
    private void SetScoreText(int score)
    {
        scoreText.text = score.Formatted();
    }

    private void SetDiamondsText(int diamonds)
    {
        diamondsText.text = "+ " + diamonds.Formatted();
    }
    
    public Sequence AnimateShow(int stars, int score, int diamonds, bool showNextButton = true)
    {
        // Both counters run from 0.4 s to 1.9 s; a score of 1000 reads 500 at progress 0.5.
        var animationSequence = DOTween.Sequence()
            .AppendCallback(() =>
            {
                // The reset runs when the sequence plays, so the same menu can be shown again with
                // zeroed counters and hidden stars.
                fadeObj.color = fadeObj.color.WithAlpha(0f);
                menuObj.anchoredPosition = startPosition.anchoredPosition;
                titleText.text = Managers.LocalizationManager.GetSUCCESS();
                scoreTitleText.text = Managers.LocalizationManager.GetSCORE() + ":";
                SetScoreText(0);
                SetDiamondsText(0);
                foreach (var starImage in starImages)
                {
                    starImage.gameObject.transform.localScale = Vector3.zero;
                }
                nextButtonObj.SetActive(showNextButton);
            })
            .Append(fadeObj.DOFade(0.7f, 0.2f))
            .Insert(0f, menuObj.DOAnchorPos(finalPosition.anchoredPosition, 0.7f, false).SetEase(Ease.OutBack))
            .Insert(0.4f, DOTween.To(progress => SetScoreText(Mathf.RoundToInt(score * progress)), 0f, 1f, 1.5f).SetEase(Ease.InOutCubic))
            .Insert(0.4f, DOTween.To(progress => SetDiamondsText(Mathf.RoundToInt(diamonds * progress)), 0f, 1f, 1.5f).SetEase(Ease.InOutCubic));

        // For three stars the stars appear at 0.8 s, 1.2 s and 1.6 s. stars must not exceed the
        // number of starImages, and unearned stars stay at scale zero.
        for (var i = 0; i < stars; ++i)
        {
            var timeOffset = 0.8f + i * 0.4f;
            // The image is read here, outside the callback, so each callback works on its own
            // star.
            var starImage = starImages[i];
            animationSequence.InsertCallback(timeOffset, () =>
                {
                    // The single particle system is moved to each star before emitting 8 particles
                    // there.
                    starParticleSystem.transform.position = starImage.gameObject.transform.position;
                    starParticleSystem.Emit(8);
                    Managers.SoundManager.PlayStarClip();
                })
                .Insert(timeOffset, starImage.gameObject.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack));
        }
        
        return animationSequence;
    }
    
    public Sequence AnimateHide()
    {
        return DOTween.Sequence()
            .Append(menuObj.DOAnchorPos(startPosition.anchoredPosition, 0.7f, false).SetEase(Ease.InBack))
            .Insert(0.5f, fadeObj.DOFade(0f, 0.2f));
    }
}
