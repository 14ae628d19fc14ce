/*
 * One level button on the level-select grid, redrawn from the saved status in
 * PlayerManager.levelStatuses. A status of -1 shows a lock, 0 shows the level number with a
 * looping ring pulse, and a higher value shows the completed sprite with that many stars lit. Init
 * assigns the level either at once or halfway through a fade out/in. OnEnable redraws it, and
 * OnDisable stops the pulse. A click on an unlocked level plays a bounce, and at its peak loads
 * the level, hides the menu and starts gameplay music.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelButton : MonoBehaviour
{
    [Header("Objects")]
    [SerializeField] Image iconImage;
    [SerializeField] private Image lockImage;
    [SerializeField] private Image ringImage;
    [SerializeField] private Text levelNumberText;
    [SerializeField] private List<Image> starImages;

    [Header("Sprites")]
    [SerializeField] private Sprite levelUncompletedSprite;
    [SerializeField] private Sprite levelCompletedSprite;

    [HideInInspector] public RectTransform rectTransform;

    /// <summary>
    /// -1 means no level has been assigned yet, so OnEnable skips redrawing until Init sets one.
    /// </summary>
    private int levelId = -1;
    private Tween ringTween;

    private void Awake()
    {
        rectTransform = transform as RectTransform;
    }

    public void Init(int levelId, bool animated = false)
    {
        if (animated)
        {
            // The new id and the redraw happen at 0.23 s, while the button is fully transparent.
            // Until then, clicks still act on the previous levelId.
            DOTween.Sequence()
                .Append(GetComponent<CanvasGroup>().DOFade(0, 0.23f).SetEase(Ease.OutCubic))
                .AppendCallback(() =>
                {
                    this.levelId = levelId;
                    ResetUI();
                })
                .Append(GetComponent<CanvasGroup>().DOFade(1, 0.23f).SetEase(Ease.InCubic));
        }
        else
        {
            this.levelId = levelId;
            ResetUI();
        }
    }

    private void OnEnable()
    {
        if (levelId != -1)
            ResetUI();
    }

    private void OnDisable()
    {
        if (ringTween != null)
            ringTween.Kill(true);
    }

    public void HandeClick()
    {
        // Locked levels (-1) ignore clicks, with no sound and no animation.
        if (Managers.PlayerManager.levelStatuses[levelId].Value == -1)
            return;

        Managers.SoundManager.PlayButtonClip();

        // The level loads after the 0.15 s grow to 1.25 scale. The shrink back to 1 over 0.2 s
        // plays after that.
        DOTween.Sequence()
            .Append(iconImage.transform.DOScale(1.25f, 0.15f))
            .AppendCallback(() =>
            {
                GameController.Instance.LoadLevel(levelId);
                Managers.NavigationManager.HideMenu();

                Managers.MusicManager.PlayGameplayMusic();
            })
            .Append(iconImage.transform.DOScale(1f, 0.2f));
    }

    private void ResetUI()
    {
        var progress = Managers.PlayerManager.levelStatuses[levelId].Value;

        if (progress == -1)
        {
            iconImage.sprite = levelUncompletedSprite;

            lockImage.gameObject.SetActive(true);

            if (ringTween != null)
                ringTween.Kill();
            ringImage.gameObject.SetActive(false);

            levelNumberText.gameObject.SetActive(false);

            foreach (var image in starImages)
                image.gameObject.SetActive(false);
        }
        else if (progress == 0)
        {
            iconImage.sprite = levelUncompletedSprite;

            lockImage.gameObject.SetActive(false);

            ringImage.gameObject.SetActive(true);
            if (ringTween != null)
                ringTween.Kill(true);
            // The old pulse may have left the ring mid-scale, so the new loop starts from 1.
            ringImage.gameObject.transform.localScale = Vector3.one;
            // A kill made inside a tween callback ends the old pulse later, so its OnKill clears
            // ringTween only while it still holds that pulse.
            Tween pulse = null;
            // One loop lasts 1.1 s up to 1.12 scale, 1.1 s back down, then a 0.2 s rest, for 2.4 s
            // in total. It repeats until killed.
            pulse = ringTween = DOTween.Sequence()
                .Append(ringImage.gameObject.transform.DOScale(1.12f, 1.1f)
                    .SetEase(Ease.InOutCubic))
                .Append(ringImage.gameObject.transform.DOScale(1f, 1.1f)
                    .SetEase(Ease.InOutCubic))
                .AppendInterval(0.2f)
                .SetLoops(-1, LoopType.Restart)
                .OnKill(() =>
                {
                    if (ringTween == pulse)
                        ringTween = null;
                });

            levelNumberText.gameObject.SetActive(true);
            levelNumberText.text = (levelId + 1).ToString();

            foreach (var image in starImages)
                image.gameObject.SetActive(false);
        }
        else
        {
            iconImage.sprite = levelCompletedSprite;

            lockImage.gameObject.SetActive(false);

            if (ringTween != null)
                ringTween.Kill();
            ringImage.gameObject.SetActive(false);

            levelNumberText.gameObject.SetActive(true);
            levelNumberText.text = (levelId + 1).ToString();

            // Always reads three entries, so starImages needs at least three. With progress 2,
            // stars 0 and 1 show and star 2 hides.
            for (int i = 0; i < 3; i++)
            {
                starImages[i].gameObject.SetActive(i < progress);
            }
        }
    }
}
