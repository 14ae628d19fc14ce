/*
 * Button whose Image sprite reflects the player's sounds setting. Clicking flips the setting, and
 * the sprite updates through OnChanged while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleSoundsButton : MonoBehaviour
{
    [SerializeField] private Sprite soundsOnSprite;
    [SerializeField] private Sprite soundsOffSprite;

    private Image image;
    
    private void Awake()
    {
        image = GetComponent<Image>();
    }

    private void OnEnable()
    {
        // ResetUI is called right after subscribing, so the sprite matches the stored value each
        // time the button is shown.
        Managers.PlayerManager.soundsOn.OnChanged += ResetUI;
        ResetUI();
    }

    private void OnDisable()
    {
        if (Managers.IsActive)
        {
            Managers.PlayerManager.soundsOn.OnChanged -= ResetUI;
        }
    }

    private void ResetUI()
    {
        image.sprite = Managers.PlayerManager.soundsOn.Value ? soundsOnSprite : soundsOffSprite;
    }

    public void HandleClick()
    {
        Managers.PlayerManager.soundsOn.Value = !Managers.PlayerManager.soundsOn.Value;
    }
}
