/*
 * Shop cell for one skin id that mirrors the player's purchased and active-skin state. Until the
 * skin is bought, the cell is locked and shows a purchase button. Once bought, it shows an
 * activate button labelled selected or select, and the active skin also gets a glow. ResetUI runs
 * on enable and whenever either observed value changes; buying also selects the skin and pulses
 * its sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkinItem : MonoBehaviour
{
    [SerializeField] private int id;
    [SerializeField] private Transform skinSprite;
    [SerializeField] private GameObject purchaseButton;
    [SerializeField] private Image activateButton;
    [SerializeField] private Text activateButtonText;
    [SerializeField] private GameObject glow;
    [SerializeField] private GameObject lockObj;
    [SerializeField] private Sprite buttonEnabledSprite;
    [SerializeField] private Sprite buttonDisabledSprite;

    private Tween purchaseTween;
    
    private void OnEnable()
    {
        // These subscriptions are paired with the removals in OnDisable, and the ResetUI call that
        // follows picks up any changes made while the cell was disabled.
        Managers.PlayerManager.activeSkinId.OnChanged += ResetUI;
        Managers.PlayerManager.purchasedSkins[id].OnChanged += ResetUI;
        
        ResetUI();
    }

    private void OnDisable()
    {
        if (Managers.IsActive)
        {
            Managers.PlayerManager.activeSkinId.OnChanged -= ResetUI;
            Managers.PlayerManager.purchasedSkins[id].OnChanged -= ResetUI;
        }
    }

    private void ResetUI()
    {
        if (!Managers.PlayerManager.purchasedSkins[id].Value)
        {
            purchaseButton.SetActive(true);
            activateButton.gameObject.SetActive(false);
            glow.SetActive(false);
            lockObj.SetActive(true);
        }
        else
        {
            purchaseButton.SetActive(false);
            activateButton.gameObject.SetActive(true);
            lockObj.SetActive(false);

            if (Managers.PlayerManager.activeSkinId.Value == id)
            {
                activateButtonText.text = Managers.LocalizationManager.GetSELECTED();
                glow.SetActive(true);
            }
            else
            {
                activateButtonText.text = Managers.LocalizationManager.GetSELECT();
                glow.SetActive(false);
            }
        }
    }

    public void HandlePurchase()
    {
        // The labels are not refreshed here directly; they depend on the OnChanged subscriptions
        // made in OnEnable.
        Managers.PlayerManager.purchasedSkins[id].Value = true;
        Managers.PlayerManager.activeSkinId.Value = id;
        
        if (purchaseTween != null)
        {
            // Kill(true) completes the running pulse first, snapping the sprite back to scale 1
            // before the new pulse starts from there.
            purchaseTween.Kill(true);
        }
        
        purchaseTween = DOTween.Sequence()
            .Append(skinSprite.DOScale(1.3f, 0.2f))
            .Append(skinSprite.DOScale(1f, 0.2f))
            .OnKill(() => purchaseTween = null);
    }
    
    public void HandleButtonClick()
    {
        Managers.PlayerManager.activeSkinId.Value = id;
    }
}
