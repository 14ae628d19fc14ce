/*
 * Shows the pause panel either instantly or animated: a backdrop fades in while the menu slides
 * from a start anchor to a final anchor. Hiding slides it back.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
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

    public void Show()
    {
        // Snaps straight to the end state that AnimateShow reaches.
        fadeObj.color = fadeObj.color.WithAlpha(0.7f);
        menuObj.anchoredPosition = finalPosition.anchoredPosition;
        titleText.text = Managers.LocalizationManager.GetPAUSE();
    }
    
    public Sequence AnimateShow()
    {
        return DOTween.Sequence()
            .AppendCallback(() =>
            {
                // The reset runs when the sequence plays. The 0.2 s fade and the 0.7 s OutBack
                // slide both start at time 0.
                fadeObj.color = fadeObj.color.WithAlpha(0f);
                menuObj.anchoredPosition = startPosition.anchoredPosition;
                titleText.text = Managers.LocalizationManager.GetPAUSE();
            })
            .Append(fadeObj.DOFade(0.7f, 0.2f))
            .Insert(0f, menuObj.DOAnchorPos(finalPosition.anchoredPosition, 0.7f, false).SetEase(Ease.OutBack));
    }
    
    /// <summary>
    /// The fade starts at 0.5 s and lasts 0.2 s, so backdrop and slide both finish at 0.7 s.
    /// </summary>
    public Sequence AnimateHide()
    {
        return DOTween.Sequence()
            .Append(menuObj.DOAnchorPos(startPosition.anchoredPosition, 0.7f, false).SetEase(Ease.InBack))
            .Insert(0.5f, fadeObj.DOFade(0f, 0.2f));
    }
}
