/*
 * Runs one segment of the tree in a timing game. Each frame the water level climbs this trunk, and
 * a tap inside the window near its top judges the timing. A good tap spawns a branch and starts
 * filling it, and a tap in the branch window finishes this trunk and starts the next one through
 * the tree generator. Init must run first: it sizes the trunk from GameSetting and the stage,
 * fetches a hidden branch and draws the mesh. StartGrowTrunk then begins the fill. Overflow past
 * the target plus the forgiving amount, or a tap that comes too early, goes to FailTrunk. The
 * static width and x fields are shared by all trunks so each mesh joins the one drawn before it.
 */
using UnityEngine;

/// <summary>
/// Each Trunk will contains a root to spawn a branch, which can have several deco branch on it.
/// How the system work:
/// Init the trunk(not do anything).
/// Start the trunk, we can tap and it will house a branch.
/// Start the churuka down.
/// When it reach the bottom, the next trunk will resume and grow lol.
/// </summary>
public class Trunk : MonoBehaviour
{
    /// <summary>
    /// Update returns at once in FINISH. STOP only redraws once. NONE lasts until the first
    /// UpdateDisplay, which draws the mesh and moves to STOP.
    /// </summary>
    public enum State
    {
        NONE,                  // 0
        WATER_ON_BRANCH,       // 1
        UP_WATER_ON_TRUNK,     // 2
        STOP,                  // 3
        FINISH                 // 4
    };

    /// <summary>
    /// Overwritten from GameSetting in every Init, so this initial value only holds until the first
    /// trunk is set up.
    /// </summary>
    public static float MAXIMUM_WIDTH = 100;
    /// <summary>
    /// -1 means no trunk has been drawn yet. After each DrawTrunk it holds that trunk's width,
    /// which the next trunk uses as its bottom width.
    /// </summary>
    public static float LastTrunkWidth = -1;
    /// <summary>
    /// Set by Init. DrawTrunk passes its difference from this trunk's x to the mesh as a horizontal
    /// offset.
    /// </summary>
    public static float NextXTrunk = -1;

    public bool usePrespawnBranch;
    /// <summary>
    /// World units the branch root is pulled inward from the trunk edge in InternalSpawnBranch.
    /// </summary>
    public float BranchIntoTrunkAmount = 0.35f;
    public float DecoRandomHeightDownFrom = 0.30f;
    public float DecoRandomHeightDownTo = 0.50f;
    public float DecoReduceSize = 1.0f;
    /// <summary>
    /// A forgiving amount since we can't explain to play in greate exactly game.
    /// </summary>
    private int forgivingAmount = 10;
    public ParticleSystem WhiteParticle;
    /// <summary>
    /// Unity module structs that write through to the particle system when their properties are
    /// set. Awake fills them only when WhiteParticle is assigned.
    /// </summary>
    private ParticleSystem.ShapeModule WhiteShape;
    private ParticleSystem.MinMaxCurve emissionRate;
    private ParticleSystem.EmissionModule emissionModule;
    private float baseEmission;

    public int Height
    {
        get
        {
            return this.height;
        }
    }
    /// <summary>
    /// Fill target in the game's height units. Positions divide by 100, so 300 means 3 Unity units.
    /// </summary>
    private int height;
    /// <summary>
    /// Fill target for the branch. A PERFECT or GREAT trunk tap adds its bonus to it before the
    /// branch starts filling.
    /// </summary>
    private int branchHeight;

    private int width;

    /// <summary>
    /// Height of the perfect window at the top of the trunk. greatMarker is the window just below
    /// it, and the branch pair works the same way.
    /// </summary>
    private int perfectMarker=0;

    private int greatMarker=0;

    private int perfectBranch;

    private int greatBranch;

    public MeshTrunk trunkMesh;
    private IBranch proceBranch;
    private IBranch decoBranch;

    /// <summary>
    /// Units per second the active fill grows. SetState sets it, and Update can replace it every
    /// frame.
    /// </summary>
    private int waterSpeed;
    /// <summary>
    /// Stage speed captured in Init. It is the base for the combo-break and revive slow-downs.
    /// </summary>
    private int maxWaterSpeed = 0;
    
    protected float m_currentWaterHeight = 0.0f;
    protected float m_currentWaterBranchHeight = 0.0f;

    public int PerfectCombo { get; set;}

    /// <summary>
    /// Lets the STOP state call UpdateDisplay exactly once.
    /// </summary>
    protected bool m_isLastDraw = true;

    protected Game.TimingResult m_trunkResult = Game.TimingResult.NONE;
    protected Game.TimingResult m_branchResult = Game.TimingResult.NONE;
    
    protected GameSetting.Stage m_stage;

    /// <summary>
    /// Set by StartGrowTrunk. Makes Update run the trunk fill at the slowed speed.
    /// </summary>
    private bool m_isReviveTrunk;

    private float mainBranchWidth;

    /// <summary>
    /// The phase before the current one. After FailTrunk switches to STOP it still names the phase
    /// that failed, which ForceDone and GetFailLinePos read.
    /// </summary>
    private State m_preState;
    private State m_state = State.NONE;

    //trunk state
    bool IsReviving;

    private Game.TimingResult previousResult;

    private float offsetAccuracy = 4.0f;


    /// <summary>
    /// Taken once from Game in Init: it clamps the fill at its target and makes FailTrunk return
    /// without failing. isInInvulnerable marks that a failure was swallowed, and the next tap in an
    /// active phase clears it.
    /// </summary>
    private bool isInvulnerable = false; // when we are on Invulnerable mode
    private bool isInInvulnerable = false; // when we are on Invulnerable mode

    private bool m_isBranchOnRight = true;

    #region InitTrunk & UpdateTrunk & Request
    /// <summary>
    /// Pose captured at the end of Init, which DoneHibrate restores after HibrateMeshTrunk
    /// rotations.
    /// </summary>
    private Vector3 basePosition;
    private Quaternion baseRotation;

    private void Awake()
    {
        if (WhiteParticle != null)
        {
            WhiteShape = WhiteParticle.shape;
            emissionRate = WhiteParticle.emission.rateOverTime;
            // The authored constant rate. SetWhiteParticle scales it to the size of the perfect
            // window.
            baseEmission = emissionRate.constant;
            emissionModule = WhiteParticle.emission;
        }
    }

    public virtual void Init(GameSetting.Stage stage, Vector3 localPosition, float nextXPos, Game.TimingResult previousResult = Game.TimingResult.NONE)
    {
        // Resets every per-trunk value, because trunks come back from a pool and may carry state
        // from an earlier run.
        forgivingAmount = GameSetting.Instance.forgivingAmount;
        m_currentWaterHeight = 0.0f;
        m_currentWaterBranchHeight = 0.0f;
        PerfectCombo = Game.Instance.PerfectCombo;
        m_isLastDraw = true;
        m_stage = stage;

        // Consumes the one-shot flag, so only the first trunk initialised after it is set gets
        // invulnerability.
        isInvulnerable = Game.Instance.InvulnerableFirstTrunk;
        Game.Instance.InvulnerableFirstTrunk = false;
        isInInvulnerable = false;

        // NONE leaves the speed unchanged and makes the UpdateDisplay call below draw the mesh.
        SetState(State.NONE);
        int growth = 0;
        // Growth is added only after a PERFECT with an active combo (combo table) or a GREAT. For
        // example, trunkLength 300 after a GREAT with greatBranchBonus 20 gives height 320.
        switch (previousResult)
        {
            case Game.TimingResult.PERFECT:
                if (PerfectCombo > 0)
                {
                    growth = GameSetting.Instance.GetHeightComboValue(PerfectCombo);
                }
                break;
            case Game.TimingResult.GREAT:
                growth = GameSetting.Instance.greatBranchBonus;
                break;
            default:
                growth = 0;
                break;
        }
        this.previousResult = previousResult;

        //add property for new trunk size
        transform.localPosition = localPosition;
        Trunk.NextXTrunk = nextXPos;
        Trunk.MAXIMUM_WIDTH = GameSetting.Instance.maximumTrunkWidth;

        // NONE as the previous result marks the first trunk, which uses firstTrunkLength and no
        // growth.
        bool isFirstTrunk = previousResult == Game.TimingResult.NONE;

        this.height      = isFirstTrunk ? GameSetting.Instance.firstTrunkLength : GameSetting.Instance.trunkLength + growth;
        this.width       = Mathf.FloorToInt(Trunk.MAXIMUM_WIDTH);
        this.perfectMarker   = stage.perfectTrunk;
        this.greatMarker     = stage.greatTrunk;
        this.perfectBranch   = stage.perfectBranch;
        this.greatBranch     = stage.greatBranch;
        this.waterSpeed      = stage.waterSpeed;
        this.maxWaterSpeed   = this.waterSpeed;
        this.branchHeight    = GameSetting.Instance.branchLength;

        // Must run after the sizing fields are set, because DrawTrunk reads them. It draws the
        // mesh and leaves the trunk in STOP until StartGrowTrunk.
        UpdateDisplay();

        //pre-firework
        if (previousResult == Game.TimingResult.PERFECT)
        {
            trunkMesh.PerfectCombo = Game.Instance.PerfectCombo;
            trunkMesh.ShowPerfectBonus();
            trunkMesh.PlayGrowAnim(GameSetting.Instance.trunkLength/100f, true);
        }

        // The branch is fetched now but stays hidden until StartGrowBranch places and activates
        // it.
        if (usePrespawnBranch)
        {
            proceBranch = Game.Instance.ObjectSpawner.GetAPrespawnBranch(transform);
        }
        else
        {
            proceBranch = Game.Instance.ObjectSpawner.GetAProceBranch(transform);
        }
        proceBranch.gameObject.SetActive(false);
        this.offsetAccuracy = GameSetting.Instance.forgivingAmount;

        basePosition = transform.position;
        baseRotation = transform.rotation;

        if (trunkMesh.WhiteRenderer != null)
        {
            trunkMesh.WhiteRenderer.sprite = stage.BranchTopSprite;
        }

        // Relies on perfectMarker having been set above.
        SetWhiteParticle();
    }

    public void SetState(State state)
    {
        // WATER_ON_BRANCH scales the stage speed and rounds it: 200 with ratio 0.5 gives 100. NONE
        // keeps the current speed, and every other state restores the stage speed.
        switch (state)
        {
            case State.WATER_ON_BRANCH: SoundMgr.Instance.PauseTrunkGrowSFX(); waterSpeed = Mathf.RoundToInt(m_stage.waterSpeed * GameSetting.Instance.waterFallSpeedRatio); break;
            case State.UP_WATER_ON_TRUNK: SoundMgr.Instance.PlayTrunkGrowSFX();waterSpeed = m_stage.waterSpeed; break;
            case State.NONE:              break;
            default: waterSpeed = m_stage.waterSpeed;  break;            
        }
        m_preState = m_state;
        m_state = state;
    }

    public State GetState()
    {
        return m_state;
    }

    /// <summary>
    /// Finishes this trunk at once as if it were perfect. The early return makes repeat calls do
    /// nothing. The branch case is chosen by m_preState: during the branch fill it is
    /// UP_WATER_ON_TRUNK, and after a failure it is the phase that failed. During the first trunk
    /// fill it is STOP, so no case matches and only the next trunk is activated. The three cases
    /// run the same steps.
    /// </summary>
    public void ForceDone()
    {
        if (m_state == State.FINISH)
        {
            return;
        }

        if (m_preState == State.WATER_ON_BRANCH)
        {
            StartGrowBranch(0, GameSetting.Instance.perfectbranchWidthRatio);
            proceBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            if (decoBranch != null)
            {
                decoBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            }
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
            Game.Instance.NotifyFinishCurrentBranch(Game.TimingResult.PERFECT);
        }
        else if (m_preState == State.UP_WATER_ON_TRUNK)
        {

            StartGrowBranch(0, GameSetting.Instance.perfectbranchWidthRatio);
            proceBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            if (decoBranch != null)
            {
                decoBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            }
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
            Game.Instance.NotifyFinishCurrentBranch(Game.TimingResult.PERFECT);
        }
        else if (m_state == State.STOP)
        {

            StartGrowBranch(0, GameSetting.Instance.perfectbranchWidthRatio);
            proceBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            if (decoBranch != null)
            {
                decoBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.NONE, false, false);
            }
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
            Game.Instance.NotifyFinishCurrentBranch(Game.TimingResult.PERFECT);
        }
        // Runs in every case except FINISH, before this trunk marks itself finished.
        Game.Instance.TreeGenerator.ActiveNextTrunk();
        SetState(State.FINISH);
    }
    /// <summary>
    /// Same case selection as ForceDone, but it only completes the trunk mesh and grows no branch.
    /// </summary>
    public void ForceDoneSmall()
    {
        if (m_state == State.FINISH)
            return;
        if (m_preState == State.WATER_ON_BRANCH)
        {
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
        }
        else if (m_preState == State.UP_WATER_ON_TRUNK)
        {
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
        }
        else if (m_state == State.STOP)
        {
            trunkMesh.SuccessGrowing(Game.TimingResult.PERFECT);
        }
        Game.Instance.TreeGenerator.ActiveNextTrunk();
        SetState(State.FINISH);
    }

    public void StartGrowTrunk(bool isRevive = false)
    {
        this.m_isReviveTrunk = isRevive;
        SetState(State.UP_WATER_ON_TRUNK);
        trunkMesh.StartGrowing();
        // Registers this trunk with the tree generator as the one being filled.
        Game.Instance.TreeGenerator.SetCurTrunk(this);
    }
    #endregion

    private void StartGrowBranch(int bonus, float branchRatio, bool spawnDeco = false)
    {
        // The branch fill restarts from zero whenever a branch is spawned.
        this.m_currentWaterBranchHeight = 0.0f;

        // Percent of the trunk width: width 100 with ratio 40 gives 40.
        this.mainBranchWidth = this.width * branchRatio / 100;
        int rand;
        // The side alternates. After a left leaf, rand 10 gives isRight false, so the branch is
        // placed on the right and the last leaf is recorded as not left. Otherwise it goes left.
        // isRight is the reverse of the placement side and is passed to SetSize as is.
        if (Game.Instance.IsLastLeafLeft())
        {
            rand = 10;
        }
        else
        {
            rand = 70;
        }
        Color32 branchColor;
        bool isRight = rand > 50;
        if (isRight)
        {
            m_isBranchOnRight = false;
            // I just swap it
            InternalSpawnBranch(false, this.mainBranchWidth, proceBranch);
            Game.Instance.SetLastLeafLeft(true);
            branchColor = trunkMesh.LeftColor;
        }
        else
        {
            m_isBranchOnRight = true;
            InternalSpawnBranch(true, this.mainBranchWidth, proceBranch);
            Game.Instance.SetLastLeafLeft(false);
            branchColor = trunkMesh.RightColor;
        }
        Game.Instance.SetLastLeafSpecial(false);
        proceBranch.gameObject.SetActive(true);
        // Length in Unity units, then the window fractions. branchHeight 200 with perfect 20 and
        // great 30 gives 0.25 for both windows and 0.1 for perfect.
        proceBranch.SetSize(this.mainBranchWidth, branchHeight / 100f, (perfectBranch + greatBranch) * 1.0f / branchHeight, perfectBranch * 1.0f / branchHeight, branchColor, isRight);
        proceBranch.StartGrowing();

        // Requested only after a PERFECT trunk tap. The deco branch takes the opposite side flag
        // and is marked as a perfect success at once, while UpdateDisplay keeps feeding it the
        // same fill as the main branch.
        if (spawnDeco)
        {
            if (usePrespawnBranch)
            {
                decoBranch = Game.Instance.ObjectSpawner.GetAPrespawnBranch(transform);
            }
            else
            {
                decoBranch = Game.Instance.ObjectSpawner.GetAProceBranch(transform);
            }
            
            if (!isRight)
            {
                InternalSpawnBranch(false, this.mainBranchWidth, decoBranch);
                branchColor = trunkMesh.LeftColor;
            }
            else
            {
                InternalSpawnBranch(true, this.mainBranchWidth, decoBranch);
                branchColor = trunkMesh.RightColor;
            }


            decoBranch.SetSize(this.mainBranchWidth, branchHeight / 100f, (perfectBranch + greatBranch) * 1.0f / branchHeight, perfectBranch * 1.0f / branchHeight, branchColor, !isRight, true);

            decoBranch.SuccessGrowing(GameSetting.Instance.PerfectFlowerPercent, GameSetting.Instance.BranchPerfect, Game.TimingResult.PERFECT, false, false);
        }

    }
    /// <summary>
    /// Mirrors the main branch across the trunk's vertical axis by negating its local x and its z
    /// angle.
    /// </summary>
    private void SpawnDecoration()
    {
        if (usePrespawnBranch)
        {
            decoBranch = Game.Instance.ObjectSpawner.GetAPrespawnBranch(transform);
        }
        else
        {
            decoBranch = Game.Instance.ObjectSpawner.GetAProceBranch(transform);
        }
        Quaternion rot = proceBranch.transform.localRotation;
        Vector3 pos = proceBranch.transform.localPosition;


        pos.x *= -1;
        rot.eulerAngles = new Vector3(rot.eulerAngles.x, rot.eulerAngles.y, -rot.eulerAngles.z);
        decoBranch.transform.localPosition = pos;
        decoBranch.transform.localRotation = rot;


        Color32 branchColor;
        if (m_isBranchOnRight)
        {
            branchColor = trunkMesh.LeftColor;
        }
        else
        {
            branchColor = trunkMesh.RightColor;
        }
        decoBranch.SetTopSprite(m_stage.BranchTopSprite);
        decoBranch.StartGrowing();
    }
    /// <summary>
    /// Forwards to whichever branches exist. ReturnToPool clears both references.
    /// </summary>
    public void Hibrate()
    {
        if (proceBranch != null)
        {
            proceBranch.Hibrate();
        }
        if (decoBranch != null)
        {
            decoBranch.Hibrate();
        }
    }
    public virtual void Update()
    {
        // Order matters: input may change the state before the fill advances, speed overrides
        // apply next, then the fill and overflow check, then the redraw.
        if (Game.Instance.IsPausedGame())
        {
            return;
        }
        if (m_state == State.FINISH)
            return;
        float deltaT = Time.deltaTime;
        if (m_state != State.NONE)
        {
            UpdateControl();
        }


        // These overrides run every frame and replace the speed SetState chose, including the
        // branch ratio. For example, max 300 with SpeedApplySlowDown 250 and SlowDownRatio 0.6
        // gives 180. A revived trunk is slowed only when there is no combo break.
        if (Game.Instance.IsComboBreak)
        {
            // After a combo break, speed drops to maxWaterSpeed times SlowDownRatio when the max is
            // at or above SpeedApplySlowDown; otherwise it stays at the max.
            if (this.maxWaterSpeed >= GameSetting.Instance.SpeedApplySlowDown)
            {
                this.waterSpeed = (int)(this.maxWaterSpeed * GameSetting.Instance.SlowDownRatio);
            }
            else
            {
                this.waterSpeed = this.maxWaterSpeed;
            }
        }
        else if (m_isReviveTrunk && m_state == State.UP_WATER_ON_TRUNK)
        {
            this.waterSpeed = (int)(this.maxWaterSpeed * GameSetting.Instance.SlowDownRatio);
        }

        switch (m_state)
        {
            case State.STOP:
                {
                    if (m_isLastDraw)
                    {
                        m_isLastDraw = false;
                        UpdateDisplay();
                    }

                    break;    // do nothing
                }
            case State.WATER_ON_BRANCH:
                {
                    // While invulnerable the fill is clamped at the target, so the overflow check
                    // below can never fire.
                    m_currentWaterBranchHeight += waterSpeed * deltaT;
                    if (isInvulnerable)
                    {
                        m_currentWaterBranchHeight = Mathf.Min(m_currentWaterBranchHeight, branchHeight);
                    }
                    // Fails when the fill reaches branchHeight plus forgiveness, 200 + 10 = 210
                    // for example. The trunk check below uses a strict greater-than instead.
                    if (m_currentWaterBranchHeight >= branchHeight + forgivingAmount)
                    {
                        //FAIL
                        FailTrunk(Game.DeathReason.SLOW_TAP);
                    }
                    break;
                }
            case State.UP_WATER_ON_TRUNK:
                {                    
                    float speedInUnit = waterSpeed * deltaT;
                    m_currentWaterHeight += speedInUnit;
                    // Score follows the world height of the water indicator, times 10.
                    ProfileMgr.Instance.ScoreRecorder.SetScore(Game.Instance.WaterIndi.transform.position.y * 10);
                    if (isInvulnerable)
                    {
                        m_currentWaterHeight = Mathf.Min(m_currentWaterHeight, height);
                    }
                    if (m_currentWaterHeight > height + forgivingAmount)
                    {
                        //FAIL
                        FailTrunk(Game.DeathReason.SLOW_TAP);
                    }
                    break;
                }
        }

        // Redraws every active frame except in STOP, which draws once through m_isLastDraw.
        if (GetState() != State.NONE && m_state != State.STOP)
        {
            UpdateDisplay();
        }
    }

    #region Decoration Branches & Logic update
    /// <summary>
    /// Random the direction and create.
    /// //this method in new construction the object is corret direction -- true is right.
    /// </summary>
    private void InternalSpawnBranch(bool isRight,float branchWidth, IBranch branch, bool randomHeight = false)
    {
        // Right branches get a z angle of -90 plus base plus random. With base 20 and random up to
        // 10, that is -70 to -60, and left branches mirror it at 70 to 60.
        Vector3 angle = new Vector3(0f, 0f, 0f);
        if (isRight)
        {
            angle.z = -90f + (UnityEngine.Random.Range(0.0f, GameSetting.Instance.RandomAngleBranch) + GameSetting.Instance.BaseAngleBranch);
        }
        else
        {
            angle.z = 90f - (UnityEngine.Random.Range(0.0f, GameSetting.Instance.RandomAngleBranch) + GameSetting.Instance.BaseAngleBranch);
        }

        float heightDownRate = 0.0f;
        // The root sits below the trunk top by 30% of the branch length: height 300 and
        // branchHeight 200 give 3 - 0.6 = 2.4.
        heightDownRate = branchHeight * 0.3f / 100;

        if (isRight)
        {
            // x is half the trunk width pulled inward: width 100 gives 0.5 - 0.35 = 0.15.
            branch.transform.localPosition = new Vector3(this.width / 2.0f / 100 - BranchIntoTrunkAmount, this.height / 100.0f - heightDownRate, 1);//Started at 1 point per Unity measurement and branch height.
        }
        else
        {
            branch.transform.localPosition = new Vector3(-this.width / 2.0f / 100 + BranchIntoTrunkAmount, this.height / 100.0f - heightDownRate, 1);//Started at 1 point per Unity measurement and branch height.
        }

        branch.transform.localRotation = Quaternion.Euler(angle);
        branch.SetTopSprite(m_stage.BranchTopSprite);
        
        Play3DBranchGrow(isRight);
    }
    #endregion

    /// <summary>
    /// Acts only on a touch-down frame. In the trunk phase the tap is judged as a trunk tap. Any
    /// other state goes to CheckTapBranch, which does something only in the branch phase.
    /// </summary>
    protected virtual void UpdateControl()
    {
        if (Game.Instance.IsPausedGame())
        {
            return;
        }
        if (Game.Instance.GetTouchState() == InputMgr.TouchState.DOWN)
        {
            if (this.m_state == State.UP_WATER_ON_TRUNK)
            {
                CheckTapTrunk();
            }
            else
            {
                CheckTapBranch();
            }
        }
    }
    /// <summary>
    /// Judges a tap without acting on it, using the same lower bounds as the tap checks: the branch
    /// uses less-than and the trunk less-or-equal. Any state other than the two fill phases reports
    /// FAIL.
    /// </summary>
    public Game.TimingResult GetTutorialStatus()
    {

        if(m_state == State.WATER_ON_BRANCH)
        {
            if(m_currentWaterBranchHeight < branchHeight - perfectBranch - greatBranch - forgivingAmount)
            {
                return Game.TimingResult.FAIL;
            }
            else
            {
                return GetCurrentStatusGameplay();
            }
        }

        if (m_state == State.UP_WATER_ON_TRUNK)
        {
            if (m_currentWaterHeight <= height - perfectMarker - greatMarker - forgivingAmount)
            {
                return Game.TimingResult.FAIL;
            }
            else
            {
                return GetCurrentStatusGameplay();
            }
        }

        return Game.TimingResult.FAIL;

    }
    private void CheckTapBranch()
    {
        // for tutorial - invulnerable bug when user treat the to the wrong timing
        if (isInInvulnerable)
        {
            if (m_state == State.UP_WATER_ON_TRUNK || m_state == State.WATER_ON_BRANCH)
            {
                if (m_state == State.UP_WATER_ON_TRUNK)
                {
                    SoundMgr.Instance.PlayTrunkGrowSFX();
                }
                isInInvulnerable = false;
            }
        }

        if (m_state == State.WATER_ON_BRANCH)
        {
            // Too early when below branchHeight minus both windows and forgiveness, 200 - 20 - 30
            // - 10 = 140 for example. Any later tap succeeds, because overflow is caught in
            // Update.
            if (m_currentWaterBranchHeight < branchHeight - perfectBranch - greatBranch - forgivingAmount)
            {
                // for tutorial - invulnerable bug when user treat the to the wrong timing
                if (isInvulnerable)
                {
                    isInInvulnerable = true;
                }

                //FAIL
                FailTrunk(Game.DeathReason.FAST_TAP);
            }
            else
            {
                int bonus = 0;

                m_branchResult = GetCurrentStatusGameplay();

                switch (m_branchResult)
                {
                    case Game.TimingResult.PERFECT:
                        bonus = GameSetting.Instance.perfectBranchBonus;
                        Singleton<RunRecord>.Instance.Increase(RecordElement.PERFECT_TAP);
                        if (Game.Instance.SpeedLineFX != null)
                        {
                            Game.Instance.SpeedLineFX.Play(false);
                        }
                        trunkMesh.HideShoot();
                        break;
                    case Game.TimingResult.GREAT:
                        bonus = GameSetting.Instance.greatBranchBonus;
                        SoundMgr.Instance.PlaySFX_GameObject(SoundDefine.GAMEOBJECT.GREAT);
                        trunkMesh.HideShoot();
                        break;
                }

                Game.Instance.NotifyFinishCurrentBranch(m_branchResult);

                float flowerPercent = GameSetting.Instance.PerfectFlowerPercent;
                // Particles are requested only when the flower percent reaches UseParticlePercent.
                proceBranch.SuccessGrowing(flowerPercent, GameSetting.Instance.BranchPerfect, m_branchResult, flowerPercent >= GameSetting.Instance.UseParticlePercent, true);
                // PerfectCombo is zeroed after its sound, so only the first successful tap on this
                // trunk plays the combo sound.
                if (PerfectCombo > 0)
                {
                    SoundMgr.Instance.PlaySFX_GameObject(PerfectCombo > 1 ? SoundDefine.GAMEOBJECT.PERFECT_SEQUENCE : SoundDefine.GAMEOBJECT.FIRST_PERFECT);
                    trunkMesh.PerfectCombo = PerfectCombo;
                    PerfectCombo = 0;
                }

                // The next trunk starts filling before this one marks itself FINISH.
                Game.Instance.TreeGenerator.NextTrunk.StartGrowTrunk();

                SetState(State.FINISH);
            }
        }
    }
    private void CheckTapTrunk()
    {
        // for tutorial - invulnerable bug when user treat the to the wrong timing
        if (isInInvulnerable)
        {
            if (m_state == State.UP_WATER_ON_TRUNK || m_state == State.WATER_ON_BRANCH)
            {
                isInInvulnerable = false;
            }
        }

        if (m_state == State.UP_WATER_ON_TRUNK)
        {
            // Too early at or below height minus both windows and forgiveness: 300 - 20 - 30 - 10
            // = 240.
            if (m_currentWaterHeight <= height - perfectMarker - greatMarker - forgivingAmount)
            {
                // for tutorial - invulnerable bug when user treat the to the wrong timing
                if (isInvulnerable)
                {
                    isInInvulnerable = true;
                }

                //FAIL
                FailTrunk(Game.DeathReason.FAST_TAP);
            }
            else
            {
                SoundMgr.Instance.PlaySFX_GameObject(SoundDefine.GAMEOBJECT.TRUNK_RIGHT);

                int bonus = 0;

                
                m_trunkResult = GetCurrentStatusGameplay();

                switch (m_trunkResult)
                {
                    // The bonus lengthens the branch target before the branch is spawned and sized
                    // with it.
                    case Game.TimingResult.PERFECT:
                        bonus = GameSetting.Instance.perfectBonus;
                        this.branchHeight += bonus;
                        this.waterSpeed -= m_stage.perfectDescreaseSpeed;
                        Singleton<RunRecord>.Instance.Increase(RecordElement.PERFECT_RELEASE);
                        trunkMesh.ZeroTouchSize();
                        break;
                    case Game.TimingResult.GREAT:
                        bonus = GameSetting.Instance.greatBonus;
                        this.branchHeight += bonus;
                        trunkMesh.ZeroTouchSize();
                        break;
                }

                Game.Instance.NotifyFinishCurrentTrunk(m_trunkResult);
                if (PerfectCombo > 0)
                {
                    SoundMgr.Instance.PlaySFX_GameObject(PerfectCombo > 1 ? SoundDefine.GAMEOBJECT.PERFECT_SEQUENCE : SoundDefine.GAMEOBJECT.FIRST_PERFECT);
                    trunkMesh.PerfectCombo = PerfectCombo;
                    PerfectCombo = 0;
                }
                trunkMesh.PlayFX(m_trunkResult);
                trunkMesh.SuccessGrowing(m_trunkResult);
                // Shows the trunk as full once the tap is accepted.
                trunkMesh.UpdateWaterPercent(1.0f, false);

                Game.Instance.SetWaterRotation(0);
                // The state changes before StartGrowBranch, which resets the branch fill.
                SetState(State.WATER_ON_BRANCH);

                if (m_trunkResult >= Game.TimingResult.GREAT)
                {
                    // GREAT uses greatBranchWidthRatio and any other result uses the perfect
                    // ratio. A deco branch is requested only for PERFECT.
                    float branchRatio = m_trunkResult == Game.TimingResult.GREAT ? GameSetting.Instance.greatBranchWidthRatio : GameSetting.Instance.perfectbranchWidthRatio;

                    StartGrowBranch(bonus, branchRatio, m_trunkResult == Game.TimingResult.PERFECT);
                }

                Game.Instance.WaterIndi.HideWhiteLayer();
            }
        }
    }
    protected virtual void UpdateDisplay()
    {
        // The first call draws the mesh and leaves NONE, so the mesh is built once per Init.
        if (GetState() == State.NONE)
        {
            DrawTrunk();
            SetState(State.STOP);
        }
        else if (m_state == State.UP_WATER_ON_TRUNK)
        {
            bool inPerfectArea = false;
            // The highlighted range covers the great and perfect windows plus forgiveness on both
            // sides. Height 300 with markers 20 and 30 and forgiveness 10 gives 240 to 310, so the
            // percent can go past 1.
            int heightLowerLimit = height - perfectMarker - greatMarker - forgivingAmount;
            int heightUpperLimit = height + forgivingAmount;
            inPerfectArea = (m_currentWaterHeight >= heightLowerLimit) && (m_currentWaterHeight <= heightUpperLimit);
            trunkMesh.UpdateWaterPercent(m_currentWaterHeight / (height), inPerfectArea);
        }
        else if (m_state == State.WATER_ON_BRANCH)
        {
            bool inPerfectArea = false;
            int heightLowerLimit = branchHeight - perfectBranch - greatBranch - forgivingAmount;
            int heightUpperLimit = branchHeight + forgivingAmount;
            inPerfectArea = (m_currentWaterBranchHeight >= heightLowerLimit) && (m_currentWaterBranchHeight <= heightUpperLimit);
            proceBranch.UpdateWaterPercent(m_currentWaterBranchHeight / (branchHeight), inPerfectArea);
            if (decoBranch != null)
            {
                decoBranch.UpdateWaterPercent(m_currentWaterBranchHeight / (branchHeight), inPerfectArea);
            }
        }
    }
    protected virtual void DrawTrunk()
    {
        //if this is first draw, both lastTrunkWidth, NextXTrunk can't be ready yet so we need to set them. ^^ 
        if (Trunk.LastTrunkWidth == -1)
        {
            Trunk.LastTrunkWidth = this.width;
        }
        // Sizes are divided by 100 into Unity units. The last value is the share of the trunk
        // covered by the windows: 1 - (300 - 50) / 300 ≈ 0.167.
        trunkMesh.InitTrunkMesh(Trunk.LastTrunkWidth / 100.0f, this.width / 100.0f, this.height / 100.0f, (Trunk.NextXTrunk - this.transform.position.x), 1f - (this.height - perfectMarker - greatMarker)*1.0f/this.height);
        
        //After draw, we need to resole SET NEW LAST TRUNK WIDTH
        Trunk.LastTrunkWidth = this.width;
    }
    #region Other
    /// <summary>
    /// Needs a branch from Init. Clearing the references afterwards makes Hibrate, GrowEnd and
    /// GetLotusFlyPosBranch skip the branches.
    /// </summary>
    public void ReturnToPool()
    {
        proceBranch.ReturnToPool();
        if (decoBranch != null)
        {
            decoBranch.ReturnToPool();
        }
        Game.Instance.ObjectSpawner.ReturnTrunk(this);
        trunkMesh.ReturnToPool();
        proceBranch = null;
        decoBranch = null;
        this.PerfectCombo = 0;
    }
    /// <summary>
    /// Invulnerable trunks only record the swallowed failure and keep filling. Otherwise the switch
    /// to STOP keeps the failed phase in m_preState before Game decides on a revive.
    /// </summary>
    private void FailTrunk(Game.DeathReason reason)
    {
        // for tutorial - invulnerable bug when user treat the to the wrong timing
        if (isInvulnerable)
        {
            isInInvulnerable = true;
            return;
        }

        SoundMgr.Instance.PauseTrunkGrowSFX();
        trunkMesh.ResetIndicatorColor();
        SoundMgr.Instance.PlaySFX_GameObject(SoundDefine.GAMEOBJECT.LOSE);
        Game.Instance.NotifyFailTrunk();
        SetState(State.STOP);

        Game.Instance.CheckRevive(reason);
    }
    public Vector3 GetLotusFlyPosBranch()
    {
        if (proceBranch == null)
        {
            return Vector3.zero;
        }

        return proceBranch.GetMainBranchPosition(1.0f, 0);
    }

    /// <summary>
    /// A point 0.75 units above the trunk top in world space.
    /// </summary>
    public Vector3 GetLotusFlyPos()
    {
        Vector3 offset;
        Vector3 org = transform.position;
        offset = new Vector3(0, this.height / 100.0f + 0.75f, 0);
        return org + offset;
    }

    public Vector3 GetCurrentBottomTrunkWorldPos()
    {
        Vector3 offset;
        Vector3 org = transform.position;

        offset = new Vector3(0, 0, 0);

        return org + offset;
    }

    /// <summary>
    /// Checks only the upper window and leaves the too-early bound to callers. Height 300 with
    /// perfect 20: a fill of 281 is PERFECT and 280 is GREAT. Outside the two fill phases it
    /// returns NONE.
    /// </summary>
    public Game.TimingResult GetCurrentStatusGameplay()
    {
        if (GetState() == State.WATER_ON_BRANCH)
        {
            if (this.m_currentWaterBranchHeight > branchHeight - perfectBranch)
            {
                return Game.TimingResult.PERFECT;
            }
            return Game.TimingResult.GREAT;
        }
        else if (GetState() == State.UP_WATER_ON_TRUNK)
        {
            if (this.m_currentWaterHeight > height - perfectMarker)
            {
                return Game.TimingResult.PERFECT;
            }
            return Game.TimingResult.GREAT;
        }

        return Game.TimingResult.NONE;
    }

    public void Tutorial_ResetBranchState()
    {
        // In the branch phase both fills and the indicator colour reset. Otherwise only the branch
        // fill is cleared.
        if (GetState() == State.WATER_ON_BRANCH)
        {
            this.m_currentWaterHeight = 0.0f;
            this.m_currentWaterBranchHeight = 0.0f;
            trunkMesh.ResetIndicatorColor();
        }
        else
        {
            this.m_currentWaterBranchHeight = 0.0f;
        }
    }

    public bool IsBranchOnRight()
    {
        return m_isBranchOnRight;
    }
    public bool IsOnTrunk()
    {
        return GetState() == State.UP_WATER_ON_TRUNK;
    }
    #endregion

    private void Play3DBranchGrow(bool isRight)
    {
        AudioSource src = SoundMgr.Instance.PlaySFX_GameObject(SoundDefine.GAMEOBJECT.BRANCH_GROWS);
        // Pans the grow sound toward the side the branch grows on; a clip not loaded yet plays
        // nothing.
        if (src != null)
            src.panStereo = isRight ? 0.8f : -0.8f;
    }

    /// <summary>
    /// Rotations add up about the z axis through pivot until DoneHibrate restores the pose saved in
    /// Init.
    /// </summary>
    public void HibrateMeshTrunk(Vector3 pivot, float angle)
    {
        transform.RotateAround(pivot, Vector3.forward, angle);
    }

    public void DoneHibrate()
    {
        transform.position = basePosition;
        transform.rotation = baseRotation;
    }

    public void GrowEnd()
    {
        if (proceBranch != null)
        {
            proceBranch.GrowFlowerEnd();
        }
        if (decoBranch != null)
        {
            decoBranch.GrowFlowerEnd();
        }
    }

    /// <summary>
    /// Reads m_preState because FailTrunk has already switched to STOP. A branch failure is placed
    /// along the main branch at its fill percent and angle, and any other phase along the trunk at
    /// its fill fraction with no rotation.
    /// </summary>
    public void GetFailLinePos(out RedLineData data)
    {
        if (m_preState == State.WATER_ON_BRANCH)
        {
            data.Position = proceBranch.GetMainBranchPosition(proceBranch.CalculateFinalPercent(m_currentWaterBranchHeight / branchHeight), 0);
            data.Rotation = proceBranch.transform.localRotation.eulerAngles.z;
        }
        else
        {
            data.Position = trunkMesh.GetMainPosition(this.m_currentWaterHeight / this.height, 0);
            data.Rotation = 0f;
        }
    }

    /// <summary>
    /// Fits the particle box to 85% of the perfect window. perfectMarker 20 gives height 0.17,
    /// centred at 0.085, and a base rate of 50 becomes 50 × 0.17 / 0.2 = 42.5.
    /// </summary>
    private void SetWhiteParticle()
    {
        if (WhiteParticle != null)
        {
            float whiteHeight = perfectMarker*0.85f / 100;
            WhiteShape.scale = new Vector3(1.1f, whiteHeight, 1);
            WhiteShape.position = new Vector3(0, whiteHeight / 2, 0);
            emissionRate.constant = baseEmission * whiteHeight / 0.2f;
            emissionModule.rateOverTime = emissionRate;
        }
    }
}
