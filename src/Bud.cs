/*
 * Shows a bud sprite that starts transparent, is sized and mirrored on demand, and sways around
 * BaseRotate while water is near. StartGrowing resets the pose and sway state, then plays the grow
 * clip from its start. WaterPos sets the sway amplitude and speed. Update turns these into a sine
 * rotation each unpaused frame.
 */
using UnityEngine;

public class Bud : MonoBehaviour {
	private const float SMALL_SIZE = 0.5f;
    private const float BIG_SIZE = 0.75f;
    private const float HIBRATE_DISTANCE = 1.5f;

    private const float MAX_HIBRATE_A = 5f;
    private const float MAX_HIBRATE_SPEED = 75f;
    
    public SpriteRenderer Root;
    public SpriteRenderer Leave;
    public Animator Anim;

    /// <summary>
    /// Flip multiplies only the x scale, so -1 mirrors the bud horizontally and 1 leaves it
    /// unmirrored.
    /// </summary>
    [Tooltip("1 : right, -1 : left")]
    [Range(-1.0f, 1.0f)]
    public int Flip;

    public float BaseRotate;
    /// <summary>
    /// hibrateA is the sway amplitude in degrees around BaseRotate. hibrateSpeed is how fast the
    /// sine phase advances per second.
    /// </summary>
    private float hibrateA, hibrateSpeed; 

    private float timeSin; 

    void Awake()
    {
        this.Root.color = new Color(1, 1, 1, 0);
        this.Leave.color = new Color(1, 1, 1, 0);
    }
    
    public void SetSmallSize() {
        this.transform.localScale = new Vector3(Flip * SMALL_SIZE, SMALL_SIZE, SMALL_SIZE);
    }

    public void SetBigSize() {
        this.transform.localScale = new Vector3(Flip * BIG_SIZE, BIG_SIZE, BIG_SIZE);
    }

    public void StartGrowing() {
        this.transform.localRotation = Quaternion.Euler(0, 0, this.BaseRotate);
        // A negative amplitude keeps Update from swaying until WaterPos has set a positive one.
        hibrateA = -1.0f;
        hibrateSpeed = 0;
        timeSin = 0f;
        gameObject.SetActive(true);
        this.Anim.Play("Bud_Grow", -1, 0);
    }

    public void Update() {
        if(!Game.Instance.IsPausedGame() && hibrateA > 0) {
            // The phase is in radians. At full strength (amplitude 5, speed 75) the Z angle swings
            // between BaseRotate-5 and BaseRotate+5 roughly 12 times a second.
            timeSin += Time.deltaTime * hibrateSpeed;
            float rotateZ = this.BaseRotate + hibrateA * Mathf.Sin(timeSin);
            this.transform.localRotation = Quaternion.Euler(0, 0, rotateZ);
        }
    }

    public void WaterPos(float waterPos) {
        // Distance from the water up to the bud; water at or above the bud gives 0, the strongest
        // sway. At 1.5 units or more below, the old sway values are left unchanged.
        float tyDist = Mathf.Max(this.transform.position.y - waterPos, 0);
        if(tyDist >= HIBRATE_DISTANCE) return;
        // The sway scales linearly with closeness. For example, a bud 0.75 above the water gives
        // mod 0.5, so the amplitude is 2.5 and the speed is 37.5.
        float mod = 1.0f - (tyDist / HIBRATE_DISTANCE);
        this.hibrateA = MAX_HIBRATE_A * mod;
        this.hibrateSpeed = MAX_HIBRATE_SPEED * mod;
    }
}
