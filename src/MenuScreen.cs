/*
 * Fades a menu screen's CanvasGroup in or out over 0.3 s through returned DOTween sequences;
 * FadeIn snaps alpha to 0 when that step runs.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class MenuScreen : MonoBehaviour
{
  private CanvasGroup _canvasGroup;
  /// <summary>
  /// Fetched on first use, so fades work even if called before Awake; RequireComponent keeps the
  /// component present.
  /// </summary>
  private CanvasGroup canvasGroup => _canvasGroup == null ? _canvasGroup = GetComponent<CanvasGroup>() : _canvasGroup;
  
  #region FadeMethods
  public Sequence FadeIn()
  {
    return DOTween.Sequence()
      .AppendCallback(() =>
      {
        canvasGroup.alpha = 0f;
      })
      .Append(canvasGroup.DOFade(1f, 0.3f));
  }
  
  public Sequence FadeOut()
  {
    return DOTween.Sequence()
      .Append(canvasGroup.DOFade(0f, 0.3f));
  }
  #endregion
}
