/*
 * Slides the menu's decorative pieces on and off screen with DOTween and fades the whole panel
 * through its CanvasGroup. Every Show method returns a sequence whose first step is ResetAll,
 * which parks every piece just outside the view and activates it. After that step, the pieces that
 * screen uses slide to their shown positions in parallel. Hide methods slide the same pieces back
 * to those parked offsets without a reset. The parked offsets and the hide targets match, so
 * hiding leaves things where the next reset would put them. canvasGroup is fetched in Awake, so
 * FadeIn and FadeOut need Awake to have run first.
 */
using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Pairs the left and right bottom pieces that one menu screen slides in from the sides.
/// </summary>
[Serializable]
public class BottomElements
{
  public RectTransform left;
  public RectTransform right;
}

public class MenuBackground : MonoBehaviour
{
  [SerializeField] private RectTransform grassObj;
  [SerializeField] private RectTransform topLianasObj;
  [SerializeField] private RectTransform topLeavesObj;
  
  [SerializeField] private BottomElements mainMenuBottomElements;
  [SerializeField] private BottomElements levelSelectBottomElements;
  [SerializeField] private BottomElements shopBottomElements;

  [SerializeField] private RectTransform levelSelectLogObj;

  private CanvasGroup canvasGroup;

  /// <summary>
  /// Shared slide length for every Show and Hide method; Show methods use 0 instead when not
  /// animated, so pieces jump but still go through the sequence.
  /// </summary>
  private static float animationDuration = 0.3f;
  
  private void Awake()
  {
    canvasGroup = GetComponent<CanvasGroup>();
  }

  public Sequence FadeIn()
  {
    // The alpha is set to 0 inside the sequence rather than at call time, so it only snaps when
    // the sequence actually starts.
    return DOTween.Sequence()
      .AppendCallback(() => { canvasGroup.alpha = 0; })
      .Append(canvasGroup.DOFade(1, 0.3f));
  }

  public Sequence FadeOut()
  {
    return DOTween.Sequence()
      .Append(canvasGroup.DOFade(0, 0.3f));
  }
  
  public void ResetAll()
  {
    // Each piece is offset by its own size so it sits fully outside its anchor, e.g. grass with
    // sizeDelta.y 200 parks at (0, -200) below its shown y of 0.
    grassObj.anchoredPosition = new Vector2(0, -grassObj.sizeDelta.y);
    grassObj.gameObject.SetActive(true);

    topLianasObj.anchoredPosition = new Vector2(0, topLianasObj.sizeDelta.y);
    topLianasObj.gameObject.SetActive(true);

    topLeavesObj.anchoredPosition = new Vector2(-topLeavesObj.sizeDelta.x, 0);
    topLeavesObj.gameObject.SetActive(true);
    
    levelSelectLogObj.anchoredPosition = new Vector2(0, -levelSelectLogObj.sizeDelta.y);
    levelSelectLogObj.gameObject.SetActive(true);
    
    // The left piece parks one width to the left and the right piece one width to the right, so
    // ShowBottomElements brings both to x = 0 from opposite sides.
    foreach (var bottomElements in new BottomElements[] { mainMenuBottomElements, levelSelectBottomElements, shopBottomElements })
    {
      bottomElements.left.anchoredPosition = new Vector2(-bottomElements.left.sizeDelta.x, 0);
      bottomElements.left.gameObject.SetActive(true);

      bottomElements.right.anchoredPosition = new Vector2(bottomElements.right.sizeDelta.x, 0);
      bottomElements.right.gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Both pieces are inserted at time 0, so they move together and the sequence lasts just dur.
  /// </summary>
  private Sequence ShowTopElements(float dur) => DOTween.Sequence()
    .Insert(0, topLianasObj.DOAnchorPosY(0, dur))
    .Insert(0, topLeavesObj.DOAnchorPosX(0, dur));

  private Sequence HideTopElements(float dur) => DOTween.Sequence()
    .Insert(0, topLianasObj.DOAnchorPosY(topLianasObj.sizeDelta.y, dur))
    .Insert(0, topLeavesObj.DOAnchorPosX(-topLeavesObj.sizeDelta.x, dur));
  
  private Sequence ShowBottomElements(BottomElements bottomElements, float dur) => DOTween.Sequence()
    .Insert(0, bottomElements.left.DOAnchorPosX(0, dur))
    .Insert(0, bottomElements.right.DOAnchorPosX(0, dur));

  private Sequence HideBottomElements(BottomElements bottomElements, float dur) => DOTween.Sequence()
    .Insert(0, bottomElements.left.DOAnchorPosX(-bottomElements.left.sizeDelta.x, dur))
    .Insert(0, bottomElements.right.DOAnchorPosX(bottomElements.right.sizeDelta.x, dur));

  /// <summary>
  /// Unlike the level select and shop variants, this defaults to not animated, so a bare call
  /// places the main menu pieces in a single zero-length step.
  /// </summary>
  public Sequence ShowMainMenuElements(bool animated = false)
  {
    var dur = animated ? animationDuration : 0f;
    var t = DOTween.Sequence();
    t.Insert(0, grassObj.DOAnchorPosY(0, dur));
    t.Insert(0, ShowTopElements(dur));
    t.Insert(0, ShowBottomElements(mainMenuBottomElements, dur));
    // ResetAll runs as the sequence's first step, so the slides begin from the parked positions
    // even if an earlier screen left pieces elsewhere.
    return DOTween.Sequence()
      .AppendCallback(() =>
      {
        ResetAll();
      })
      .Append(t);
  }
    
  /// <summary>
  /// No reset here: the pieces slide from wherever they currently are to their parked offsets.
  /// </summary>
  public Sequence HideMainMenuElements()
  {
    var dur = animationDuration;
    var t = DOTween.Sequence();
    t.Insert(0, grassObj.DOAnchorPosY(-grassObj.sizeDelta.y, dur));
    t.Insert(0, HideTopElements(dur));
    t.Insert(0, HideBottomElements(mainMenuBottomElements, dur));
    return t;
  }
  
  public Sequence ShowLevelSelectElements(bool animated = true)
  {
    var dur = animated ? animationDuration : 0f;
    var t = DOTween.Sequence();
    // Grass stops at a fixed y of -550 on this screen instead of 0 as on the main menu and shop.
    t.Insert(0, grassObj.DOAnchorPosY(-550, dur));
    t.Insert(0, ShowTopElements(dur));
    t.Insert(0, ShowBottomElements(levelSelectBottomElements, dur));
    // The log piece is used only by the level select screen, so only these two methods move it.
    t.Insert(0, levelSelectLogObj.DOAnchorPosY(0, dur));
    return DOTween.Sequence()
      .AppendCallback(() =>
      {
        ResetAll();
      })
      .Append(t);
  }
    
  public Sequence HideLevelSelectElements()
  {
    var dur = animationDuration;
    var t = DOTween.Sequence();
    t.Insert(0, grassObj.DOAnchorPosY(-grassObj.sizeDelta.y, dur));
    t.Insert(0, HideTopElements(dur));
    t.Insert(0, HideBottomElements(levelSelectBottomElements, dur));
    t.Insert(0, levelSelectLogObj.DOAnchorPosY(-levelSelectLogObj.sizeDelta.y, dur));
    return t;
  }
  
  public Sequence ShowShopElements(bool animated = true)
  {
    var dur = animated ? animationDuration : 0f;
    var t = DOTween.Sequence();
    t.Insert(0, grassObj.DOAnchorPosY(0, dur));
    t.Insert(0, ShowTopElements(dur));
    t.Insert(0, ShowBottomElements(shopBottomElements, dur));

    return DOTween.Sequence()
      .AppendCallback(() =>
      {
        ResetAll();
      })
      .Append(t);
  }

  public Sequence HideShopElements()
  {
    var dur = animationDuration;
    var t = DOTween.Sequence();
    t.Insert(0, grassObj.DOAnchorPosY(-grassObj.sizeDelta.y, dur));
    t.Insert(0, HideTopElements(dur));
    t.Insert(0, HideBottomElements(shopBottomElements, dur));
    return t;
  }
}
