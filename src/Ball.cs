using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// A pooled ball object; its Position is in board units because the pool sits at the board's
/// origin.
/// </summary>
public class Ball : MonoBehaviour
{
    /// <summary>
    /// Diameter of a ball, which is also the spacing of the chain.
    /// </summary>
    public static readonly float Width = 0.8f;

    public BallColor ballColor;

    private SpriteRenderer spriteRenderer;
    private Vector3 baseScale;
    private int baseSortingOrder;
    private bool isUnderground;
    private Tween explosionTween;

    public CustomCollider Collider { get; private set; }
    public bool IsExploded { get; private set; }

    private void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        Collider = GetComponent<CustomCollider>();
        baseScale = transform.localScale;
        baseSortingOrder = spriteRenderer.sortingOrder;
    }

    public Vector2 Position
    {
        get => transform.localPosition;
        set => transform.localPosition = value.WithZ(ZPos);
    }

    public Vector2 WorldPosition
    {
        get => transform.position;
        set => transform.position = value.WithZ(transform.position.z);
    }

    public float ZPos
    {
        get => transform.localPosition.z;
        set => transform.localPosition = Position.WithZ(value);
    }

    public bool IsVisible
    {
        get => spriteRenderer.enabled;
        set => spriteRenderer.enabled = value;
    }

    /// <summary>
    /// Underground balls are drawn behind the rest, under the underpass.
    /// </summary>
    public bool IsUnderground
    {
        get => isUnderground;
        set
        {
            isUnderground = value;
            spriteRenderer.sortingOrder = value ? baseSortingOrder - 10 : baseSortingOrder;
        }
    }

    public void Init()
    {
        Init(LevelController.Instance.EnabledBallColors);
    }

    /// <summary>
    /// An empty set falls back to the enabled colours, since the chain can run out of colours while
    /// the frog reloads.
    /// </summary>
    public void Init(HashSet<BallColor> colors)
    {
        if (colors.Count == 0)
            colors = LevelController.Instance.EnabledBallColors;
        Setup(colors.ElementAt(Random.Range(0, colors.Count)));
        ZPos = 0;
    }

    /// <summary>
    /// Takes the place and depth of the ball it replaces.
    /// </summary>
    public void Init(HashSet<BallColor> colors, Ball ball)
    {
        Init(colors);
        transform.position = ball.transform.position;
    }

    public void Init(BallColor color, Ball ball)
    {
        Setup(color);
        transform.position = ball.transform.position;
    }

    private void Setup(BallColor color)
    {
        // A tween left over from the ball's previous use must not finish on the new one.
        explosionTween?.Kill();
        explosionTween = null;
        ballColor = color;
        spriteRenderer.color = color.color;
        transform.localScale = baseScale;
        IsVisible = true;
        IsUnderground = false;
        IsExploded = false;
    }

    /// <summary>
    /// Size from 0 to 1; ignored while exploding so the explosion's scale is kept.
    /// </summary>
    public void SetSpawningProgress(float progress)
    {
        if (explosionTween == null)
            transform.localScale = baseScale * progress;
    }

    /// <summary>
    /// With reclaimWhenDone no chain owns the ball, so it returns itself to the pool afterwards.
    /// </summary>
    public void Explode(bool reclaimWhenDone, BallColor explosionColor)
    {
        explosionTween?.Kill();
        explosionTween = DOTween.Sequence()
            .Append(spriteRenderer.DOColor((explosionColor ?? ballColor).color, 0.1f))
            .Append(spriteRenderer.DOFade(0, 0.15f))
            .Insert(0, transform.DOScale(baseScale.x * 1.5f, 0.25f))
            .OnComplete(() =>
            {
                IsExploded = true;
                if (reclaimWhenDone)
                    Reclaim();
            });
    }

    /// <summary>
    /// Also called from finalizers on the GC thread, so it only deactivates the object; an inactive
    /// ball is free in the pool.
    /// </summary>
    public void Reclaim()
    {
        gameObject.SetActive(false);
    }
}
