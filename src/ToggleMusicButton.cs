/*
 * Button whose Image sprite reflects the player's music setting. Clicking flips the setting, and
 * the sprite follows through the OnChanged subscription held while the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleMusicButton : MonoBehaviour
{
    [SerializeField] private Sprite musicOnSprite;
    [SerializeField] private Sprite musicOffSprite;

    private Image image;
    
    private void Awake()
    {
        // The Image must be on the same GameObject, because ResetUI writes its sprite.
        image = GetComponent<Image>();
    }

    private void OnEnable()
    {
        Managers.PlayerManager.musicOn.OnChanged += ResetUI;
        ResetUI();
    }

    private void OnDisable()
    {
        if (Managers.IsActive)
        {
            Managers.PlayerManager.musicOn.OnChanged -= ResetUI;
        }
    }

    private void ResetUI()
    {
        image.sprite = Managers.PlayerManager.musicOn.Value ? musicOnSprite : musicOffSprite;
    }

    public void HandleClick()
    {
        Managers.PlayerManager.musicOn.Value = !Managers.PlayerManager.musicOn.Value;
    }
}
