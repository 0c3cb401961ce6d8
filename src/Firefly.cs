/*
 * Moves a firefly vertically around the current tree height, easing toward a target that is picked
 * again when reached or when the tree height moves away. Its display sprite turns to face the
 * direction it moved, and its alpha pulses. A firefly freed by SetFree holds at its own height
 * until the tree grows to that height, then joins the swarm and follows the tree like the others.
 */
using UnityEngine;

public class Firefly : MonoBehaviour
{
    const int numberOfAnimation = 3;

    public float SmoothSpeed;
    public float TreeHeightOffset;
    public float YRandomAmount = 1f;
    [Header("Programmer")]
    public GameObject Display;
    public Animator animator;
    public SpriteRenderer displayRenderer;
    public MeshRenderer render;

    // Animation
    const float startAlpha = 0.4f;
    const float endAlpha = 0.8f;
    float alphaAnimStep;
    int stepDirection = 1;

    // Position
    float targetY;
    float smoothDampVelo;
    const float acceptableOffset = 0.1f;
    bool isFree;
    float freeHeight = 18f;
    Vector2 lastPosition;

    void Start()
    {
        targetY = GetNewTargetY();

        lastPosition = Display.transform.position;

        render.sortingLayerName = "Overlay";
        render.sortingOrder = 0;

        // A free firefly keeps the position SetFree gave it, and the others are reset to x 0, y 0,
        // z -1.
        if (!isFree)
        {
            transform.position = new Vector3(0, 0, -1);
        }
    }

    private void Update()
    {
        if (isFree && GetTreeHeight() >= freeHeight)
        {
            JoinFireflySwarm();
        }

        UpdateNewTargetY();
        // Lerp y
        transform.position = new Vector3(transform.position.x, Mathf.SmoothDamp(transform.position.y,
            targetY, ref smoothDampVelo, SmoothSpeed), transform.position.z);

        UpdateRotation();
        UpdateAnimation();
    }

    void UpdateNewTargetY()
    {
        // A target still within YRandomAmount of the tree height is kept until the firefly comes
        // within 0.1 of it; otherwise a new target is drawn at once.
        if (IsInRange(targetY, GetTreeHeight(), YRandomAmount))
        {
            if (IsInRange(targetY, transform.position.y, acceptableOffset))
            {
                targetY = GetNewTargetY();
            }
        }
        else
        {
            targetY = GetNewTargetY();
        }
    }

    void UpdateAnimation()
    {
        // Alpha up down animation
        if (alphaAnimStep >= 1)
            stepDirection = -1;
        if (alphaAnimStep <= 0)
            stepDirection = 1;
        // The step goes back and forth between about 0 and 1 at one unit per second, so the alpha
        // runs from 0.4 to 0.8 and back in about two seconds.
        alphaAnimStep += Time.deltaTime * stepDirection;

        displayRenderer.color = new Color(displayRenderer.color.r, displayRenderer.color.g, displayRenderer.color.b,
            Mathf.SmoothStep(startAlpha, endAlpha, alphaAnimStep));
    }

    void UpdateRotation()
    {
        // Frames without movement are skipped because their direction would be zero.
        if (lastPosition == (Vector2)Display.transform.position)
        {
            return;
        }

        Vector2 directionVector = Display.transform.position - (Vector3)lastPosition;
        // Subtracting 90 degrees points the sprite's up axis along the motion: moving straight up
        // gives atan2 = 90, so the rotation is 0.
        Display.transform.eulerAngles = new Vector3(0, 0, Mathf.Atan2(directionVector.y, directionVector.x) *
            Mathf.Rad2Deg - 90);
        lastPosition = Display.transform.position;
    }

    private float GetNewTargetY()
    {
        if (isFree)
            return freeHeight;
        // Example: a tree height of 10 and a YRandomAmount of 1 give a target between 9 and 10.
        return GetTreeHeight() + Random.Range(-YRandomAmount, 0);
    }

    bool IsInRange(float x, float target, float offset)
    {
        return (x >= target - offset && x <= target + offset);
    }

    private float GetTreeHeight()
    {
        return Game.Instance.GetCurrentTreeHeight();
    }

    // Animation
    public void OnEndAnimation()
    {
        // Integer Random.Range excludes its maximum, so this plays FireflyPattern1 to
        // FireflyPattern3.
        animator.Play("FireflyPattern" + Random.Range(1, numberOfAnimation + 1));
    }

    public void JoinFireflySwarm()
    {
        isFree = false;
    }
    public void SetFree(float freeHeight)
    {
        isFree = true;
        transform.position = new Vector3(0, freeHeight, 0);
        this.freeHeight = freeHeight;
    }
}
