/*
 * On wake it sets the frame rate and initializes DOTween. On start it fits the background and game
 * content to the screen's aspect ratio and fills the ball pool. Level loads are forwarded to the
 * level controller with data from the level manager.
 */
using DG.Tweening;
using UnityEngine;

public class GameController : MonoBehaviour
{
    [SerializeField]
    private Transform gameBackground;
    
    public Transform gameScaler;
    
    [SerializeField]
    private LevelController levelController;

    private float avgTime = 0;
    private float frames = 0;
    
    public static GameController Instance { get; private set; }
    
    private void Awake()
    {
        Instance = this;

        // vSync is turned off so the 60 fps target takes effect.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 60;

        DOTween.Init();
    }

    private void Start()
    {
        // Compares the screen aspect to 9:16. A 1920x1080 screen gives about 3.16 and widens the
        // background, while 9:16 gives 1 and leaves it unchanged.
        var ratio = (float)Screen.width / Screen.height / (9f / 16f);
        if (ratio > 1)
        {
            gameBackground.localScale = new Vector3(ratio, 1f, 1f);
        }

        // Content scales to 0.95 at 9:16 or wider, and narrower screens shrink further: a ratio of
        // 0.82 gives 0.78.
        var scale = Mathf.Min((((float)Screen.width / Screen.height) / (9.0f / 16.0f)) * 0.95f, 0.95f);
        gameScaler.localScale = new Vector3(scale, scale, 1f);
        
        BallPool.Instance.Initialize(100);
    }

    public void LoadLevel(int levelId)
    {
        levelController.LoadLevel(Managers.LevelDataManager.GetLevel(levelId));
    }
    
    private void Debug_LogFPS()
    {
        // Running mean of frame times, printed as frames per second.
        avgTime = (avgTime * frames + Time.deltaTime) / (++frames);
        Debug.Log(1 / avgTime);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            Managers.PlayerManager.diamondCount.Value += 10;
        }
    }
}
