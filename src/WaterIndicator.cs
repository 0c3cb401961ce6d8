/*
 * Draws the water column behind the fill head. SetHeadPos moves the object to the head and
 * stretches the Distord child down to waterBegin. During unpaused gameplay, Update eases
 * waterBegin toward a point MIN_WATER_DISTANCE_TO_TOP below the head, so the column settles near 4
 * units long. Reset hides it, and the next SetHeadPos shows it again.
 */
using UnityEngine;

/// <summary>
/// Water indicator going down and closing in head of trunk.
/// </summary>
public class WaterIndicator : MonoBehaviour
{
    private const float MIN_WATER_DISTANCE_TO_TOP = 4.0f;

    public WaterDistord Distord;
    public SpriteRenderer WaterLayer1;
    public SpriteRenderer WaterLayer2;
    public SpriteRenderer WhiteLayer;

    public byte MaxWaterAlpha = 70;

    /// <summary>
    /// Save the last value, used to detect distance to min water
    /// </summary>
    private float waterBegin = 0.0f;
    private float waterSmoothDamp = 0.0f;

    void Awake()
    {
        this.waterBegin = 0;
        this.waterSmoothDamp = 0;
        WhiteLayer.enabled = false;
    }
    public void SetHeadPos(Vector2 pos)
    {
        if (!this.gameObject.activeSelf)
            this.gameObject.SetActive(true);
        // Lifts the head 0.02 units above the given point.
        pos.y = pos.y + 0.02f;
        this.transform.position = new Vector3(pos.x, pos.y, this.transform.position.z);
        float height = (this.transform.position.y - this.waterBegin);
        // The child is placed height below the head and scaled to height, so it spans waterBegin
        // to the head.
        this.Distord.transform.localPosition = new Vector3(0, -height, this.Distord.transform.localPosition.z);
        this.Distord.transform.localScale = new Vector3(this.Distord.transform.localScale.x, height, this.Distord.transform.localScale.z);
        this.Distord.BtmColor.a = 0;
        this.Distord.UpdateColor();
    }

    public void Update()
    {
        if (Game.Instance.CurState == Game.State.GAMEPLAY && !Game.Instance.IsPausedGame())
        {
            // One-second smooth time. A head at y 10 pulls waterBegin toward 6.
            this.waterBegin = Mathf.SmoothDamp(this.waterBegin, this.transform.position.y - MIN_WATER_DISTANCE_TO_TOP, ref this.waterSmoothDamp, 1f);
            float height = (this.transform.position.y - this.waterBegin);

            this.Distord.transform.localPosition = new Vector3(0, -height, this.Distord.transform.localPosition.z);
            this.Distord.transform.localScale = new Vector3(this.Distord.transform.localScale.x, height, this.Distord.transform.localScale.z);
            this.Distord.UpdateColor();
        }
    }

    /// <summary>
    /// waterBegin is zeroed before SetHeadPos, so the column spans 0.02 units before the object is
    /// hidden.
    /// </summary>
    public void Reset()
    {
        this.waterBegin = 0.0f;
        this.SetHeadPos(Vector2.zero);
        this.waterSmoothDamp = 0;
        this.gameObject.SetActive(false);
    }

    public void HideWhiteLayer()
    {
        WhiteLayer.enabled = false;
    }

    public void ShowWhiteLayer()
    {
        WhiteLayer.enabled = true;
    }
}
