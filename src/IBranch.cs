using UnityEngine;

/// <summary>
/// A branch that a Trunk grows: the main branch that water runs along after a trunk tap, and the
/// decoration branch a perfect trunk adds on the other side. ProceduralBranch builds its mesh at
/// run time, PrespawnBranch from a baked PrespawnedBranchDef. A branch points along its local y
/// axis, from its root at the local origin.
/// </summary>
public interface IBranch
{
    Transform transform { get; }
    GameObject gameObject { get; }

    /// <summary>
    /// Builds the branch in world units. greatPercent is the marked zone at the tip and
    /// perfectPercent the perfect zone inside it, both as fractions of height. isRight tells that
    /// the upper side of the placed branch is its local +x side. A decoration branch never takes
    /// water or a tap.
    /// </summary>
    void SetSize(float width, float height, float greatPercent, float perfectPercent, Color32 color, bool isRight, bool isDeco = false);

    /// <summary>
    /// The sprite that marks the zone to tap at the tip.
    /// </summary>
    void SetTopSprite(Sprite sprite);

    /// <summary>
    /// Shows the branch empty and grows it out of the trunk, ready for water.
    /// </summary>
    void StartGrowing();

    /// <summary>
    /// Finishes the branch: flowerPercent is the share of flower places that get a flower,
    /// branchPerfect the share of the branch length that grows leaves and flowers. grow false shows
    /// the result at once.
    /// </summary>
    void SuccessGrowing(float flowerPercent, float branchPerfect, Game.TimingResult result, bool useParticle, bool grow);

    /// <summary>
    /// percent is water height over branch height, 0 at the root and 1 at the tip of the marked
    /// zone.
    /// </summary>
    void UpdateWaterPercent(float percent, bool inPerfectArea);

    /// <summary>
    /// Skips the rest of the flower growth to its end.
    /// </summary>
    void GrowFlowerEnd();

    /// <summary>
    /// A short sway of the branch.
    /// </summary>
    void Hibrate();

    void ReturnToPool();

    /// <summary>
    /// World point at percent of the whole branch length from the root, plus addAmount units
    /// further along it.
    /// </summary>
    Vector3 GetMainBranchPosition(float percent, float addAmount);

    /// <summary>
    /// Turns a water percent (of branch height) into a percent of the whole branch length, the
    /// scale GetMainBranchPosition takes.
    /// </summary>
    float CalculateFinalPercent(float percent);
}
