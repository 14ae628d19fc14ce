/*
 * Runs the shooter: it holds a primary ball that is ready to fire and a secondary ball waiting
 * behind it, both taken from BallPool. Init resets everything, stores the fire and laser
 * callbacks, and after LevelDriver.initialDelay creates the secondary and reloads it into the
 * primary slot. A tap on the player swaps the balls, a tap elsewhere aims and fires, and dragging
 * aims. Firing hands a normal ball to OnBallFired or, for a laser ball, casts a ray and draws the
 * laser; either way Reload then promotes the secondary and makes a new one. Update applies a
 * queued ability ball once no reload or swap is moving.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class Player : MonoBehaviour
{
  [SerializeField] private Transform primaryBallPosition;
  [SerializeField] private Transform secondaryBallPosition;
  [SerializeField] private LineRenderer laserLine;
  
  /// <summary>
  /// Null while a slot is empty, e.g. between firing and the end of the next reload.
  /// </summary>
  private Ball primaryBall;
  private Ball secondaryBall;
  private Action<FiredBallData> OnBallFired;
  private Action<Ray> OnLaserAbility;
  private Camera cam;
  /// <summary>
  /// Each tween field except initTween is cleared in its OnKill, so a non-null value means that
  /// tween still exists.
  /// </summary>
  private Tween reloadTween;
  private Tween switchBallsTween;
  private Tween laserTween;
  private Tween initTween;

  private static float transitionTime = 0.3f;

  // отправляется в момент испольования способности
  public static event Action<BallType> OnAbilityBallUsed;
  
  /// <summary>
  /// Ability type requested through SwitchToAbilityBall, waiting for Update to turn the primary
  /// ball into it.
  /// </summary>
  private BallType? nextBallType;
  
  #region UnityEvents
  private void Awake()
  {
    cam = Camera.main;
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Сбрасывает все действия.
  /// </summary>
  private void ResetAll()
  {
    // Kill(true) completes each tween first, so its completion callbacks run before the balls
    // below are reclaimed.
    if (reloadTween != null) 
      reloadTween.Kill(true);
    if (switchBallsTween != null)
      switchBallsTween.Kill(true);
    if (laserTween != null)
      laserTween.Kill(true);
    // The delayed start of an earlier Init must not create balls as well.
    if (initTween != null)
      initTween.Kill();
    
    if (primaryBall != null)
    {
      var ballType = primaryBall.ballColor.type;
      // An ability ball thrown away by a reset is still reported as used.
      if (ballType != BallType.Normal)
        OnAbilityBallUsed?.Invoke(ballType);
      
      primaryBall.Reclaim();
      primaryBall = null;
    }

    if (secondaryBall != null)
    {
      secondaryBall.Reclaim();
      secondaryBall = null;
    }

    OnBallFired = null;
    OnLaserAbility = null;
    nextBallType = null;
    laserLine.gameObject.SetActive(false);
    
    // Matches the subscription in Init, so calling Init again does not stack handlers.
    LevelController.Instance.OnAvailableBallColorsChanged -= CheckAvailableColors;
  }
  
  /// <summary>
  /// Иниициализирует игрока
  /// </summary>
  public void Init(Vector2 position, Action<FiredBallData> OnBallFired, Action<Ray> OnLaserAbility)
  {
    ResetAll();
    
    transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
    this.OnBallFired = OnBallFired;
    this.OnLaserAbility = OnLaserAbility;

    // The balls appear only after the delay; the first secondary ignores the available colours,
    // while later ones are limited to them.
    initTween = DOTween.Sequence()
      .AppendInterval(LevelDriver.initialDelay)
      .AppendCallback(() =>
      {
        CreateSecondaryBall(false);
        Reload();
      });
    
    LevelController.Instance.OnAvailableBallColorsChanged += CheckAvailableColors;
  }
  
  public void HandlePointerDown(BaseEventData eventData)
  {
    if (eventData is PointerEventData pointerData)
    {
      RaycastHit2D hit = Physics2D.GetRayIntersection(cam.ScreenPointToRay(pointerData.position));
      // A tap on the player's own collider swaps the balls instead of firing.
      if (hit.collider != null && hit.collider.GetComponent<Player>())
      {
        SwitchBalls();
        return;
      }
      
      // Aiming comes first so the shot leaves in the tapped direction.
      TurnToPoint(pointerData.position);
      Fire();
    }
  }

  public void HandleDrag(BaseEventData eventData)
  {
    if (eventData is PointerEventData pointerData)
    {
      TurnToPoint(pointerData.position);
    }
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// Поворачивает шарик и игрока в направлении точки.
  /// </summary>
  /// <param name="screenPoint">Точка в координатах экрана</param>
  private void TurnToPoint(Vector2 screenPoint)
  {
    var position = (Vector2) cam.WorldToScreenPoint(transform.position);
    // Negated signed angle from the offset to screen up, e.g. player at (100,100) and tap at
    // (200,200) gives -45, rotating local up toward the upper right; a tap straight above gives 0.
    var angle = -Vector2.SignedAngle(screenPoint - position, Vector2.up);
    TurnToAngle(angle);
  }
  
  /// <summary>
  /// Поворачивает игрока на угол [angle]
  /// </summary>
  private void TurnToAngle(float angle)
  {
    // Local positions are taken before the rotation and restored after, so both balls turn with
    // the player while keeping their place relative to it.
    Vector3? primaryBallLocalPos = primaryBall == null ? null : transform.InverseTransformPoint(primaryBall.WorldPosition);
    Vector3? secondaryBallLocalPos = secondaryBall == null ? null : transform.InverseTransformPoint(secondaryBall.WorldPosition);
      
    transform.localRotation = Quaternion.Euler(0, 0, angle);

    if (primaryBallLocalPos.HasValue) 
      primaryBall.WorldPosition = transform.TransformPoint(primaryBallLocalPos.Value);
    if (secondaryBallLocalPos.HasValue) 
      secondaryBall.WorldPosition = transform.TransformPoint(secondaryBallLocalPos.Value);
  }

  /// <summary>
  /// Создает второй шарик.
  /// </summary>
  /// <param name="useOnlyAvailableColors">Использует только цвета, доступные для удаления</param>
  private void CreateSecondaryBall(bool useOnlyAvailableColors = true)
  {
    secondaryBall = BallPool.Instance.Get();
    if (useOnlyAvailableColors)
      secondaryBall.Init(LevelController.Instance.AvailableBallColors);
    else
      secondaryBall.Init();
    secondaryBall.ZPos = -5;
    secondaryBall.WorldPosition = secondaryBallPosition.position;
  }

  /// <summary>
  /// Перезарядка шарика и создание нового.
  /// </summary>
  private void Reload()
  {
    // Nothing to promote without a secondary ball.
    if (secondaryBall == null) return;
    if (reloadTween != null) reloadTween.Kill(true);
    
    // Over 0.3 s the secondary moves from its slot to the primary slot; only on completion does it
    // become primaryBall, and a new secondary is made from the available colours.
    reloadTween = DOTween.To(progress =>
    {
      secondaryBall.WorldPosition = Vector2.Lerp(secondaryBallPosition.position, primaryBallPosition.position, progress);
    }, 0, 1, transitionTime)
      .OnComplete(() =>
      {
        primaryBall = secondaryBall;
        CreateSecondaryBall(true);
      })
      .OnKill(() =>
      {
        reloadTween = null;
      });
  }
  
  /// <summary>
  /// Меняет местами основной и второй шарики.
  /// </summary>
  private void SwitchBalls()
  {
    // Swapping needs both balls, and an ability ball in the primary slot cannot be swapped away.
    if (secondaryBall == null || primaryBall == null) return;
    if (primaryBall.ballColor.type != BallType.Normal) return;
    if (switchBallsTween != null) switchBallsTween.Kill(true);
    
    switchBallsTween = DOTween.To(progress =>
      {
        primaryBall.WorldPosition = Vector2.Lerp(primaryBallPosition.position, secondaryBallPosition.position, progress);
        secondaryBall.WorldPosition = Vector2.Lerp(secondaryBallPosition.position, primaryBallPosition.position, progress);
      }, 0, 1, transitionTime)
      .OnComplete(() =>
      {
        // The references swap only at the end, so during the move each field still names its old
        // ball.
        var tmp = primaryBall;
        primaryBall = secondaryBall;
        secondaryBall = tmp;
      })
      .OnKill(() =>
      {
        switchBallsTween = null;
      });
  }

  /// <summary>
  /// Выстрел шариком
  /// </summary>
  private void Fire()
  {
    // Firing is ignored during a swap or laser animation; a running reload blocks it too, because
    // primaryBall stays null until the reload completes.
    if ((switchBallsTween != null && switchBallsTween.IsPlaying()) || 
        (laserTween != null && laserTween.IsPlaying() ||
        primaryBall == null))
      return;
    
    Managers.SoundManager.PlayFireClip();
    
    if (primaryBall.ballColor.type == BallType.LaserAbility)
    {
      // The laser ball is reclaimed rather than handed to OnBallFired; only the ray goes to the
      // callback.
      primaryBall.Reclaim();
      OnAbilityBallUsed?.Invoke(BallType.LaserAbility);
      primaryBall = null;

      var ray = new Ray(transform.localPosition, transform.TransformDirection(Vector3.up));
      OnLaserAbility?.Invoke(ray);
      
      if (laserTween != null)
        laserTween.Kill(true);
      // The line grows from length 0 to 20 along its y axis in 0.2 s and is held for 0.1 s. It is
      // then hidden, and Reload runs only after that, about 0.3 s after the shot.
      laserTween = DOTween.Sequence()
        .AppendCallback(() =>
        {
          laserLine.gameObject.SetActive(true);
        })
        .Append(DOTween.To(x =>
        {
          laserLine.SetPosition(1, Vector3.up * x);
        }, 0, 20, 0.2f))
        .AppendInterval(0.1f)
        .AppendCallback(() =>
        {
          laserLine.gameObject.SetActive(false);
        })
        .AppendCallback(() =>
        {
          Reload();
        })
        .OnKill(() => { laserTween = null; });
      
      return;
    }
    
    // The ball itself goes to the callback's receiver, and the player drops its own reference
    // below.
    var data = new FiredBallData()
    {
      ball = primaryBall,
      direction = transform.TransformDirection(Vector3.up)
    };
    OnBallFired?.Invoke(data);
    // The type is read before primaryBall is cleared on the next line.
    if (primaryBall.ballColor.type != BallType.Normal)
      OnAbilityBallUsed?.Invoke(primaryBall.ballColor.type);
    primaryBall = null;
    
    Reload();
  }

  /// <summary>
  /// Обновляет цвета шаров.
  /// </summary>
  private void CheckAvailableColors()
  {
    var availableColors = LevelController.Instance.AvailableBallColors;
    // Only normal balls whose colour is no longer available get replaced; the new ball is built
    // from the available colours and the old ball before the old one is reclaimed.
    if (primaryBall != null && primaryBall.ballColor.type == BallType.Normal && !availableColors.Contains(primaryBall.ballColor))
    {
      var newPrimaryBall = BallPool.Instance.Get();
      newPrimaryBall.Init(availableColors, primaryBall);
      primaryBall.Reclaim();
      primaryBall = newPrimaryBall;
    }
    if (secondaryBall != null && secondaryBall.ballColor.type == BallType.Normal && !availableColors.Contains(secondaryBall.ballColor))
    {
      var newSecondaryBall = BallPool.Instance.Get();
      newSecondaryBall.Init(availableColors, secondaryBall);
      secondaryBall.Reclaim();
      secondaryBall = newSecondaryBall;
    }
  }
  #endregion

  public void SwitchToAbilityBall(BallType ballType)
  {
    nextBallType = ballType;
  }

  /// <summary>
  /// True only when no request is pending and the primary slot is empty or holds a normal ball.
  /// </summary>
  public bool CanSwitchToAbilityBall => nextBallType == null && (primaryBall == null || primaryBall.ballColor.type == BallType.Normal); 

  void Update()
  {
    var isAnyTweenPlaying = (reloadTween != null && reloadTween.IsPlaying()) || (switchBallsTween != null && switchBallsTween.IsPlaying());
    // The replacement waits for a primary ball and for any reload or swap to finish, so it never
    // replaces a ball that is still moving.
    if (nextBallType is { } ballType && primaryBall != null && !isAnyTweenPlaying)
    {
      var newPrimaryBall = BallPool.Instance.Get();
      newPrimaryBall.Init(LevelController.AbilityBallColors[ballType], primaryBall);
      primaryBall.Reclaim();
      primaryBall = newPrimaryBall;
      nextBallType = null;
    }
  }
}
