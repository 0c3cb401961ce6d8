/*
 * Tracks the current run's score and gold, the saved high score, and the run's unpaused elapsed
 * time. Setup loads the high score from GameSaveMgr before ResetScore clears the per-run values.
 * SetScore only ever raises the score, and each raise goes through UpdateHighScore, which also
 * records the best distance in RunRecord. Update is called with the frame time and fires the
 * long-play layer music event once per run.
 */
using UnityEngine;

public class ScoreManager
{
    public delegate void ScoreChangeCallback(int newScore);

    private ScoreChangeCallback scoreChangeHandlers;

    public float Score
    {
        get { return m_score; }
        private set { }
    }

    public int Gold
    {
        get { return m_gold; }
        private set { }
    }

    public bool HaveNewHighScore => m_isNewHighScore;


    [SerializeField]
    private float m_score = 0f;

    private float m_highScore;
    private bool m_isNewHighScore = false;
    private int m_gold;
    private int m_fireFly;


    float m_gameTimer = 0f;
    bool m_isTriggerPlayLongTimeMusic = false;

    public void Setup()
    {
        QueryJSONData();
        ParseSaveString();
        ResetScore();
    }

    /// <summary>
    /// Handlers are combined into one multicast delegate, and unregistering removes the matching
    /// handler that was added last.
    /// </summary>
    public void RegisterScoreChangeCallback(ScoreChangeCallback callback)
    {
        scoreChangeHandlers += callback;
    }

    public void UnRegisterScoreChangeCallback(ScoreChangeCallback callback)
    {
        scoreChangeHandlers -= callback;
    }

    public void SetScore(float newScore)
    {
        if (m_score < newScore)
        {
            m_score = newScore;
            UpdateHighScore();
        }
    }

    public void ResetScore()
    {
        m_gameTimer = 0;
        m_isTriggerPlayLongTimeMusic = false;

        m_score = 0f;
        m_gold = 0;
        m_isNewHighScore = false;
    }

    public void IncreaseGold(int newGold)
    {
        m_gold += newGold;
    }

    public float GetHighScore()
    {
        return m_highScore;
    }

    public void Update(float dt)
    {
        if (!Game.Instance.IsPausedGame())
        {
            m_gameTimer += dt;
        }
        
        // Fires once after 40 seconds of unpaused time. The flag stays set until ResetScore clears
        // it for the next run.
        if (m_isTriggerPlayLongTimeMusic == false && m_gameTimer > 40f)
        {
            SoundMgr.Instance.TriggerLayerMusicEvent(SoundMgr.LayerMusicEvent.PLAY_IN_LONG_TIME);
            m_isTriggerPlayLongTimeMusic = true;
        }
    }

    public void UpdateHighScore()
    {
        // Compares whole parts only: a high score of 12.9 is not beaten by 12.5, but 13.1 gives 13
        // > 12 and replaces it.
        if ((int)m_highScore < (int)m_score)
        {
            m_isNewHighScore = true;
            m_highScore = m_score;

            Singleton<RunRecord>.Instance.Set(RecordElement.DISTANCE_REACH, Mathf.FloorToInt(m_highScore));
        }
    }

    private bool ParseSaveString()
    {
        string str = Singleton<GameSaveMgr>.Instance.GetScoreSave();

        if (string.IsNullOrEmpty(str))
        {
            m_highScore = 0;
            return false;
        }

        // On a malformed string TryParse leaves the high score at 0, yet the method still returns
        // true.
        float.TryParse(str, out m_highScore);

        return true;
    }

    public string GetSaveString()
    {
        return m_highScore.ToString();
    }

    public void QueryJSONData()
    {
    }
}
