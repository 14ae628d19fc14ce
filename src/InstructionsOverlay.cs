/*
 * Shows and hides a full-screen instructions panel using DOTween sequences. Awake hides the
 * dimming image and the content. AnimateShow loads the instructions text from the localization
 * manager, then animates three things together: it dims the screen, slides the panel up from
 * below, and fades in the back button. AnimateHide plays the reverse and deactivates everything
 * when it ends. IsShown turns true as soon as the show starts, and turns false only when the hide
 * animation finishes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InstructionsOverlay : MonoBehaviour
{
    [SerializeField] private Image fadeObj;

    [SerializeField] private RectTransform contentObj;
    [SerializeField] private Text instructionsText;
    [SerializeField] private Image backButtonImage;

    public bool IsShown { get; private set; }

    private void Awake()
    {
        fadeObj.gameObject.SetActive(false);
        contentObj.gameObject.SetActive(false);
    }

    public void AnimateShow()
    {
        IsShown = true;

        fadeObj.color = fadeObj.color.WithAlpha(0);
        fadeObj.gameObject.SetActive(true);

        // The panel starts 1500 units below its resting spot and slides to (0,0) over 0.7 s with
        // an overshoot. Both other tweens also start at time 0, so the whole show lasts 0.7 s.
        contentObj.anchoredPosition = new Vector2(0, -1500);
        contentObj.gameObject.SetActive(true);
        backButtonImage.color = backButtonImage.color.WithAlpha(0);

        instructionsText.text = Managers.LocalizationManager.GetInstructions();

        DOTween.Sequence()
            .Append(fadeObj.DOFade(0.85f, 0.2f))
            .Insert(0, contentObj.DOAnchorPos(Vector2.zero, 0.7f).SetEase(Ease.OutBack))
            .Insert(0, backButtonImage.DOFade(1f, 0.3f));
    }

    public void AnimateHide()
    {
        // Timeline: the button fades out over 0–0.1 s, the panel drops over 0.1–0.8 s, and the
        // dimming clears over 0.6–0.8 s. So the overlay counts as shown for the whole 0.8 s.
        DOTween.Sequence()
            .Append(backButtonImage.DOFade(0, 0.1f))
            .Insert(0.1f, contentObj.DOAnchorPos(new Vector2(0, -1500), 0.7f).SetEase(Ease.InBack))
            .Insert(0.6f, fadeObj.DOFade(0, 0.2f))
            .OnComplete(() =>
            {
                fadeObj.gameObject.SetActive(false);
                contentObj.gameObject.SetActive(false);
                IsShown = false;
            });
    }
}
