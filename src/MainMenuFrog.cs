/*
 * Shrinks the menu frog on wider screens and loops a head sway tween while enabled, killing the
 * tween on disable.
 */
using DG.Tweening;
using UnityEngine;

public class MainMenuFrog : MonoBehaviour
{
    [SerializeField] RectTransform headObj;

    Tween headTween;

    private void OnEnable()
    {
        // An aspect of 0.5625 (9:16) gives scale 1, 0.75 (3:4) gives 0.7 and 0.65625 gives 0.85;
        // InverseLerp clamps outside that range.
        float t = Mathf.InverseLerp(0.5625f, 0.75f, (float)Screen.width / Screen.height);
        float scale = Mathf.Lerp(1f, 0.7f, t);
        transform.localScale = new Vector3(scale, scale, 1);

        // An older loop is completed and killed first, and the head's rotation is reset so the new
        // sway starts level.
        if (headTween != null)
        {
            headTween.Kill(true);
        }
        headObj.transform.eulerAngles = Vector3.zero;
        headTween = DOTween.Sequence()
            .Append(headObj.DOLocalRotate(Vector3.forward * 7, 1.5f)
                .SetEase(Ease.OutQuad))
            .Append(headObj.DOLocalRotate(Vector3.forward * -7, 3f)
                .SetEase(Ease.InOutQuad))
            .Append(headObj.DOLocalRotate(Vector3.zero, 1.5f)
                .SetEase(Ease.InQuad))
            .SetLoops(-1, LoopType.Restart)
            .OnKill(() =>
            {
                // Clearing the field keeps a finished tween from being killed again.
                headTween = null;
            });
    }

    private void OnDisable()
    {
        if(headTween != null)
        {
            headTween.Kill(true);
        }
    }
}
