/*
 * Builds a tree upward one trunk at a time. SpawnNode takes a pooled Trunk from Game's
 * ObjectSpawner, places it at the stored top position with a drifting horizontal offset, and
 * raises that position by the trunk's height. Spawned trunks are kept in a list, and the oldest go
 * back to the pool when there are too many or they lie far below the top. A separately tracked
 * current trunk answers the position and status queries. Init or Reset should run before spawning,
 * and Hibrate shakes every kept trunk in a short coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TreeGenerator
{
    /// <summary>
    /// The trunk the queries read from. It changes only through ActiveNextTrunk or SetCurTrunk, not
    /// when a trunk spawns.
    /// </summary>
    private Trunk m_currentTrunk;
    private Trunk nextTrunk;
    /// <summary>
    /// Depth step for the random z offset. Random.Range(-5, 5) with int arguments yields -5 to 4,
    /// so z lies between -0.08 and 0.1 in steps of 0.02.
    /// </summary>
    private readonly float ZStep = -0.02f;

    /// <summary>
    /// World position where the next trunk's base goes; its y is the current tree height in world
    /// units.
    /// </summary>
    private Vector3 m_nextTrunkPosition;

    /// <summary>
    /// Bounds for the horizontal offset of trunks. Consecutive trunks may differ by at most
    /// XRandomMaxStep.
    /// </summary>
    private readonly float MinXRandom = -1.2f;
    private readonly float MaxXRandom = 1.2f;
    private readonly float XRandomMaxStep = 0.15f;

    private int m_totalNode;
    /// <summary>
    /// Horizontal offset of the last spawned trunk. A negative value means none has been placed
    /// since Init or Reset, so the next one sits at 0.
    /// </summary>
    private float xRandom;
    private List<Trunk> trunks;

    /// <summary>
    /// Limits on the kept list. Beyond MaxTrunk entries the oldest are returned first. Once at
    /// least MinCheckDistance remain, trunks whose base is MaxDistance or more below the top are
    /// returned too.
    /// </summary>
    private readonly int MaxTrunk = 10;
    private readonly float MaxDistance = 15f;
    private readonly int MinCheckDistance = 4;

    //for mesh hibrate
    private float[] hibrateMeshTrunk;

    /// <summary>
    /// Position of the next node within the current stage. SpawnNode increments it and wraps it to
    /// 0 at the stage's numberOfNode.
    /// </summary>
    public int CurrentNodeIndex { get; private set; }
    public int CurrentStageIndex { get; private set; }
    public bool IsLastLeafLeft { get; set; }
    public bool IsLastLeafSpecial { get; set; }

    public TreeGenerator()
    {
        trunks = new List<Trunk>();
        hibrateMeshTrunk = new float[MaxTrunk];
    }

    /// <summary>
    /// Resets the counters, top position and offset but leaves spawned trunks in place. Reset does
    /// the same and also returns every kept trunk to the pool.
    /// </summary>
    public void Init()
    {
        CurrentNodeIndex = 0;
        CurrentStageIndex = 0;
        m_totalNode = 0;
        m_nextTrunkPosition = Vector3.zero;
        m_nextTrunkPosition = Vector2.zero;
        xRandom = -1;
    }

    public void Reset()
    {
        CurrentNodeIndex = 0;
        CurrentStageIndex = 0;
        m_totalNode = 0;

        m_nextTrunkPosition = Vector3.zero;
        m_nextTrunkPosition = Vector2.zero;
        xRandom = -1;

        // Starts freeing assets that are no longer referenced; the unload runs asynchronously.
        Resources.UnloadUnusedAssets();
        ReturnAll();
    }

    public Vector3 TopTrunkPos { get { return m_nextTrunkPosition; } }

    /// <summary>
    /// Makes the latest spawned trunk current, after which IsHaveNextTrunk is false until another
    /// SpawnNode.
    /// </summary>
    public void ActiveNextTrunk()
    {
        m_currentTrunk = nextTrunk;
    }

    /// <summary>
    /// True when a trunk has been spawned but is not yet current.
    /// </summary>
    public bool IsHaveNextTrunk()
    {
        if (nextTrunk == null)
            return false;
        return m_currentTrunk != nextTrunk;
    }

    /// <summary>
    /// Needs a current trunk: it forces that trunk to done and starts it growing again with the
    /// flag set.
    /// </summary>
    public void Revive()
    {
        m_currentTrunk.ForceDone();
        m_currentTrunk.StartGrowTrunk(true);
    }

    public void EndGameCall()
    {
        for (int i = 0; i < trunks.Count; i++)
        {
            trunks[i].GrowEnd();
        }
    }

    /// <summary>
    /// Each call advances the stage if needed, chooses the offset, initializes a pooled trunk at
    /// the top position, prunes the list, then moves the top up. Example: with 10 nodes per stage,
    /// the 11th call sees index 10, resets it to 0 and moves to the next stage. On the last stage
    /// it stays put and only the index wraps.
    /// </summary>
    public void SpawnNode(Game.TimingResult previousResult = Game.TimingResult.NONE, bool isAutoMode = false)
    {
        // so sanh trong cung stage de nhay sang stage tiep theo
        if (CurrentNodeIndex >= GameSetting.Instance.stageList[CurrentStageIndex].numberOfNode)
        {
            CurrentNodeIndex = 0;
            if (CurrentStageIndex < GameSetting.Instance.stageList.Count - 1)
                CurrentStageIndex++;
        }

        GameSetting.Stage currentStage = GameSetting.Instance.stageList[CurrentStageIndex];

        // The first trunk after a reset sits at x 0. Each later one is drawn within 0.15 of the
        // previous offset, clamped to -1.2 to 1.2. Example: a previous offset of 1.1 gives a range
        // of 0.95 to 1.2.
        if (xRandom < 0)
            xRandom = 0;
        else
            xRandom = UnityEngine.Random.Range(Mathf.Max(xRandom - XRandomMaxStep, MinXRandom), Mathf.Min(xRandom + XRandomMaxStep, MaxXRandom));

        nextTrunk = Game.Instance.ObjectSpawner.GetATrunk();
        nextTrunk.Init(currentStage, m_nextTrunkPosition, xRandom, previousResult);
        trunks.Add(nextTrunk);

        // Pruning runs after the new trunk is added but before the top moves, so the distance test
        // uses the position the new trunk was placed at.
        CheckReturnTrunk();

        // x becomes xRandom itself, y rises by the trunk's Height divided by 100, and z is
        // replaced by a fresh random step. Example: a Height of 250 raises the top by 2.5.
        Vector3 newPosition = m_nextTrunkPosition + new Vector3(xRandom - m_nextTrunkPosition.x, nextTrunk.Height / 100f, 0);
        newPosition.z = UnityEngine.Random.Range(-5, 5) * ZStep;
        m_nextTrunkPosition = newPosition;
        m_totalNode++;
        CurrentNodeIndex += 1;
    }

    /// <summary>
    /// First trims the list to MaxTrunk entries. It then removes the oldest trunk while at least
    /// MinCheckDistance remain and that trunk's base is 15 or more below the top, stopping at the
    /// first one closer than that.
    /// </summary>
    private void CheckReturnTrunk()
    {
        while (trunks.Count > MaxTrunk)
        {
            trunks[0].ReturnToPool();
            trunks.RemoveAt(0);
        }

        while (trunks.Count >= MinCheckDistance)
        {
            if (m_nextTrunkPosition.y - trunks[0].transform.position.y >= MaxDistance)
            {
                trunks[0].ReturnToPool();
                trunks.RemoveAt(0);
            }
            else
                break;
        }
    }

    /// <summary>
    /// Lets a caller make any trunk current without going through nextTrunk.
    /// </summary>
    public void SetCurTrunk(Trunk growTrunk)
    {
        //cur
        m_currentTrunk = growTrunk;
    }

    private void ReturnAll()
    {
        for (int i = 0; i < trunks.Count; i++)
        {
            trunks[i].ReturnToPool();
        }
        trunks.Clear();
    }

    /// <summary>
    /// Returns only x and y; the z offset is dropped by the conversion to Vector2.
    /// </summary>
    public Vector2 GetNextTrunkPosition()
    {
        return m_nextTrunkPosition;
    }

    public float CurrentTreeHeight
    {
        get
        {
            return m_nextTrunkPosition.y;
        }
    }

    public int GetTotalNode()
    {
        return m_totalNode;
    }

    /// <summary>
    /// Top height in hundredths of a world unit, truncated: a top y of 2.567 gives 256.
    /// </summary>
    public int GetCurrentHeight()
    {
        return (int)(m_nextTrunkPosition.y * 100);
    }

    /// <summary>
    /// The position queries delegate to the current trunk and fall back to Vector3.zero when none
    /// is set.
    /// </summary>
    public Vector3 GetCurrentTopTrunkWorldPos()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.GetLotusFlyPos();
        return Vector3.zero;
    }

    public Vector3 GetCurrentTopBranchWorldPos()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.GetLotusFlyPosBranch();
        return Vector3.zero;
    }

    public Vector3 GetCurrentBottomTrunkWorldPos()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.GetCurrentBottomTrunkWorldPos();
        return Vector3.zero;
    }

    /// <summary>
    /// With no current trunk, both status queries report FAIL.
    /// </summary>
    public Game.TimingResult GetCurrentStatusGameplay()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.GetCurrentStatusGameplay();
        return Game.TimingResult.FAIL;
    }

    public Game.TimingResult GetTutorialStatus()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.GetTutorialStatus();
        return Game.TimingResult.FAIL;
    }

    public bool IsBranchOnRight()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.IsBranchOnRight();
        return false;
    }

    public Trunk CurrentTrunk
    {
        get { return m_currentTrunk; }
    }

    public Trunk NextTrunk
    {
        get { return nextTrunk; }
    }

    public bool IsOnTrunk()
    {
        if (m_currentTrunk != null)
            return m_currentTrunk.IsOnTrunk();
        return false;
    }

    public void Tutorial_ResetBranchState()
    {
    }

    /// <summary>
    /// Hibrate Trunk But not Branch
    /// </summary>
    public void Hibrate()
    {
        // Each kept trunk's own Hibrate runs first. The mesh shake then starts as a coroutine on
        // Game, since this class is not a MonoBehaviour.
        for (int i = 0; i < trunks.Count; i++)
            trunks[i].Hibrate();

        Game.Instance.StartCoroutine(MeshTrunkHibrateCoroutine());
    }

    /// <summary>
    /// Hibrate Mesh Trunks
    /// Sin(x) = W*x
    ///  A0 * f'(Duration) = W0 * Duration (a0, f(), w0 la const)
    ///  A * f'(t) = w0 * t, A thay doi theo t
    ///  Quỹ đạo sẽ chạy từ 0-Duration
    /// </summary>
    private IEnumerator MeshTrunkHibrateCoroutine()
    {
        // Damped oscillation: the amplitude starts at angle times Duration and falls linearly
        // toward 0, while the sine runs at W = 30 radians per second. Example: Duration 0.4 and
        // angle 0.5 give an amplitude of 0.2 at the start and 0.1 at t = 0.2.
        float Duration = Random.Range(0.25f, 0.5f);
        float W = 30;
        float time = 0;
        // count and pivot are captured once, so at least one kept trunk is needed. The pivot is
        // the oldest kept trunk's position.
        int count = trunks.Count;
        Vector3 pivot = trunks[0].transform.position;

        float lastAngle = 0;
        float angle = UnityEngine.Random.Range(0.4f, 0.6f);
        while (time < Duration)
        {
            time += Time.deltaTime;
            float curA = (Duration - time) * angle;
            float finalAngle = Mathf.Sin(W * time) * curA;

            for (int i = 0; i < count; i++)
            {
                // Each frame passes only the change since the previous frame, so the deltas passed
                // over the run add up to the last finalAngle.
                trunks[i].HibrateMeshTrunk(pivot, finalAngle - lastAngle);
            }

            lastAngle = finalAngle;

            yield return null;
        }

        // Once time passes Duration, each trunk counted at the start gets DoneHibrate.
        for (int i = 0; i < count; i++)
            trunks[i].DoneHibrate();
    }
}
