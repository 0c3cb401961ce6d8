using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Decorates the top of the finished tree for the result screen: the flowers still growing on the
/// branches are shown at once, and a ring of flowers blooms around the top of the last trunk.
/// </summary>
public class TopDecoration
{
    private readonly int FlowerCount = 7;
    /// <summary>
    /// In world units, the distance of the ring's flowers from the top.
    /// </summary>
    private readonly float Radius = 0.5f;

    private List<Flower> flowers;

    public TopDecoration()
    {
        flowers = new List<Flower>();
    }

    public void StartDecoration()
    {
        Game.Instance.TreeGenerator.EndGameCall();

        Vector3 top = Game.Instance.TreeGenerator.TopTrunkPos;
        for (int i = 0; i < FlowerCount; i++)
        {
            // Evenly round the top, e.g. 7 flowers sit about 51 degrees apart.
            Vector2 offset = Vector2Extension.Rotate(Vector2.up * Radius, 360f * i / FlowerCount);

            GameObject flowerObj = Game.Instance.ObjectSpawner.GetARandomFlower(null);
            flowerObj.transform.position = new Vector3(top.x + offset.x, top.y + offset.y, Random.Range(-2f, 0f));
            float flowerSize = Random.Range(0.7f, 1.1f);
            flowerObj.transform.localScale = new Vector3(flowerSize, flowerSize, flowerSize);
            flowerObj.transform.localRotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));

            Flower flo = flowerObj.GetComponent<Flower>();
            Game.Instance.ThemeMgr.ApplyTheme(flo);
            flo.PlayGrowAnim();
            flowers.Add(flo);
        }
    }

    public void StopDecoration()
    {
        for (int i = 0; i < flowers.Count; i++)
        {
            Game.Instance.ObjectSpawner.ReturnAFlower(flowers[i].gameObject);
        }
        flowers.Clear();
    }
}
