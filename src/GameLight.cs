/*
 * Publishes this light's sprite color once at start and its position every frame as global shader
 * values.
 */
using UnityEngine;

public class GameLight : MonoBehaviour
{
    public SpriteRenderer LightRenderer;
    void Start()
    {
        Shader.SetGlobalColor("LightColor", LightRenderer.color);
    }
    void Update()
    {
        Shader.SetGlobalVector("LightPos", transform.position);
    }
}
