using UnityEngine;

/// <summary>
/// The distortion sprite that hangs under the water indicator. WaterIndicator stretches it from
/// the water head down to the tail; its shader blends from TopColor at the head to BtmColor at the
/// tail.
/// </summary>
public class WaterDistord : MonoBehaviour
{
    public SpriteRenderer Render;
    public Color TopColor = Color.white;
    /// <summary>
    /// A field, so its alpha can be set in place before UpdateColor.
    /// </summary>
    public Color BtmColor = Color.white;

    public void UpdateColor()
    {
        // Renderer.material is this renderer's own copy, so other sprites keep their colours.
        Material material = Render.material;
        material.SetColor("_TopColor", TopColor);
        material.SetColor("_BtmColor", BtmColor);
    }
}
