/*
 * Shows the skin sprite picked by the player's active skin id and swaps it whenever that setting
 * changes while the object is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSprite : MonoBehaviour
{
  [SerializeField] private List<Sprite> skins;

  private SpriteRenderer spriteRenderer;
  
  private void Awake()
  {
    spriteRenderer = GetComponent<SpriteRenderer>();
  }
  
  private void OnEnable()
  {
    Managers.PlayerManager.activeSkinId.OnChanged += ResetSkin;
    ResetSkin();
  }
  
  private void OnDisable()
  {
    if (Managers.IsActive)
      Managers.PlayerManager.activeSkinId.OnChanged -= ResetSkin;
  }

  private void ResetSkin()
  {
    // The active skin id indexes the skins list directly, so it must stay below the number of
    // sprites assigned.
    spriteRenderer.sprite = skins[Managers.PlayerManager.activeSkinId.Value];
  }
}
