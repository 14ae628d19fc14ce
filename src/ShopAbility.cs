/*
 * Shop entry that adds one to the player's count for a single ball-type ability on purchase,
 * displays that count, and pulses the icon.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShopAbility : MonoBehaviour
{
    [SerializeField] private Text countText;
    [SerializeField] private Image iconImage;
    [SerializeField] private BallType ballType;

    private Tween iconTween;

    private void OnEnable()
    {
        countText.text = Managers.PlayerManager.abilityCounts[ballType].Value.ToString();
    }

    public void PurchaseAbility()
    {
        Managers.PlayerManager.abilityCounts[ballType].Value++;
        countText.text = Managers.PlayerManager.abilityCounts[ballType].Value.ToString();
        // A running pulse is killed first, so rapid clicks restart from the current scale; OnKill
        // clears the field, including when the sequence finishes on its own.
        if (iconTween != null)
        {
            iconTween.Kill();
        }
        
        iconTween = DOTween.Sequence()
            .Append(iconImage.transform.DOScale(1.3f, 0.2f))
            .Append(iconImage.transform.DOScale(1f, 0.2f))
            .OnKill(() => iconTween = null);
    }
}
