using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The gameplay camera rig, on the root of Prefabs/Low_GameCamera and Prefabs/High_GameCamera that
/// Game instantiates. It follows the growing tree, moves and zooms for the menus, the tutorial, the
/// fail and result screens, plays the screen effects and the shake, and takes the result picture.
/// Zoom 1 is the orthographic size the camera has in the prefab; zoom 0.5 shows half the height.
/// </summary>
public class GameCamera : MonoBehaviour
{
    /// <summary>
    /// Set when the rig is instantiated, so it is there as soon as Game.Awake has made it.
    /// </summary>
    public static GameCamera Instance { get; private set; }

    public Camera BaseCamera;

    [HideInInspector]
    public Camera UICamera;

    [Header("Screen effects")]
    public ParticleSystem PerfectFX;
    public ParticleSystem GreatFX;
    public ParticleSystem BadFX;

    /// <summary>
    /// Seconds of the moves to the menu, gameplay and result views.
    /// </summary>
    [Header("Moving")]
    public float MoveDuration = 0.5f;
    /// <summary>
    /// How fast the camera closes on the tree it follows; about this share of the gap per second.
    /// </summary>
    public float FollowSpeed = 3f;

    [Header("Shake")]
    public float ShakeDuration = 0.3f;
    public float ShakeAmount = 0.1f;

    /// <summary>
    /// The picture of the result view that the end screen shows; null until it is taken.
    /// </summary>
    public Texture2D ScreenShot { get; private set; }

    private const string ScreenShotFileName = "ScreenShot.png";

    private float baseSize;
    /// <summary>
    /// Camera position without shake, and where it rests once no move runs.
    /// </summary>
    private Vector2 currentPos;
    private Vector2 targetPos;

    private bool isMoving;
    private float moveTime;
    private float moveDuration;
    private Vector2 moveFrom;
    private Vector2 moveTo;
    private float sizeFrom;
    private float sizeTo;

    private float shakeTime;

    void Awake()
    {
        Instance = this;
        baseSize = BaseCamera.orthographicSize;
        currentPos = transform.position;
        targetPos = currentPos;
    }

    void LateUpdate()
    {
        // Unscaled time, so the camera also moves while a tutorial holds the game at time scale 0.
        float deltaT = Time.unscaledDeltaTime;

        if (isMoving)
        {
            moveTime += deltaT;
            float t = Mathf.SmoothStep(0f, 1f, Mathf.Min(moveTime / moveDuration, 1f));
            currentPos = moveFrom + (moveTo - moveFrom) * t;
            BaseCamera.orthographicSize = sizeFrom + (sizeTo - sizeFrom) * t;
            if (moveTime >= moveDuration)
            {
                isMoving = false;
            }
        }
        else
        {
            currentPos = currentPos + (targetPos - currentPos) * Mathf.Min(deltaT * FollowSpeed, 1f);
        }

        Vector2 shake = Vector2.zero;
        if (shakeTime > 0)
        {
            shakeTime -= deltaT;
            // The shake fades out over its duration.
            float amount = ShakeAmount * Mathf.Max(shakeTime, 0f) / ShakeDuration;
            shake = new Vector2(Random.Range(-amount, amount), Random.Range(-amount, amount));
        }

        transform.position = new Vector3(currentPos.x + shake.x, currentPos.y + shake.y, transform.position.z);
    }

    public Camera GetCamera()
    {
        return BaseCamera;
    }

    /// <summary>
    /// Moves to point and to zoom times the base size over duration seconds, then rests there.
    /// </summary>
    public void SetCameraZoomToPoint(Vector2 point, float zoom, float duration)
    {
        moveFrom = currentPos;
        moveTo = point;
        sizeFrom = BaseCamera.orthographicSize;
        sizeTo = baseSize * zoom;
        moveTime = 0f;
        moveDuration = duration;
        isMoving = true;
        targetPos = point;
    }

    public void SetCameraMainMenuPosition()
    {
        SetCameraZoomToPoint(new Vector2(0f, Constants.GAMECAMERA_BASE_START), 1f, MoveDuration);
    }

    public void SetCameraGamePlayStartPosition()
    {
        SetCameraZoomToPoint(new Vector2(0f, Constants.GAMECAMERA_BASE_GAMEPLAY), 1f, MoveDuration);
    }

    /// <summary>
    /// Follows the tree to the top of the trunk that grows next. The camera keeps the place it has
    /// at the gameplay start, where the top is the first trunk's: e.g. with a first trunk of 3.5
    /// and a gameplay base of 3, a top at 10 puts the camera at 9.5. x stays at the centre, since
    /// the tree drifts only a little sideways.
    /// </summary>
    public void SetNextPosition(Vector2 nextTrunkPosition)
    {
        float firstTop = GameSetting.Instance.firstTrunkLength / 100f;
        targetPos = new Vector2(0f, nextTrunkPosition.y - firstTop + Constants.GAMECAMERA_BASE_GAMEPLAY);
    }

    /// <summary>
    /// Frames the whole tree, from its base at 0 to treeHeight, with GAMECAMERA_RESULT_ZOOM as the
    /// margin (1.2 leaves a tenth of the tree's height free above and below it), never closer than zoom 1. The
    /// picture is taken once the move ends.
    /// </summary>
    public void ChangeToResultMode(float treeHeight)
    {
        ScreenShot = null;
        float size = Mathf.Max(baseSize, treeHeight * 0.5f * Constants.GAMECAMERA_RESULT_ZOOM);
        SetCameraZoomToPoint(new Vector2(0f, treeHeight * 0.5f), size / baseSize, MoveDuration);
        StartCoroutine(TakeScreenShot(MoveDuration));
    }

    private IEnumerator TakeScreenShot(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // The frame is read once it is drawn.
        yield return new WaitForEndOfFrame();

        Texture2D shot = new Texture2D(Screen.width, Screen.height);
        shot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        shot.Apply();
        ScreenShot = shot;
    }

    /// <summary>
    /// Writes ScreenShot as a PNG under the app's data folder and returns the file's path.
    /// </summary>
    public string SaveScreenShotToFile()
    {
        string path = Path.Combine(Application.persistentDataPath, ScreenShotFileName);
        File.WriteAllBytes(path, ScreenShot.EncodeToPNG());
        return path;
    }

    public void PlayPerfectFX()
    {
        PerfectFX.Play(true);
    }

    public void PlayGreatFX()
    {
        GreatFX.Play(true);
    }

    public void PlayBadFX()
    {
        BadFX.Play(true);
    }

    public void ShakeCamera()
    {
        shakeTime = ShakeDuration;
    }

    public void StopRender()
    {
        BaseCamera.enabled = false;
    }

    public void ActiveRender()
    {
        BaseCamera.enabled = true;
    }
}
