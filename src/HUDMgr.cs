/*
 * Drives the in-game HUD: it shows the score and the distance left to the best score, and moves an
 * avatar marker to the best-score height on screen. It also ticks a gold counter every frame and
 * toggles top-bar items from a bitmask. Awake measures the avatar offset once, UpdateGameInfo uses
 * it on each call, and ResetGameInfo restores the start state.
 */
using UnityEngine;

using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using LoopFramework;


public class HUDMgr : UIElement
{
    /// <summary>
    /// Bit i shows m_topbarContents[i], so the array must follow the bit order. MENU = 2+16 = 18
    /// shows indices 1 and 4, and ACTION_PHASE = 1+4+8+16 = 29 shows indices 0, 2, 3 and 4.
    /// </summary>
    public enum TopBarType
    {
        DARK_BG = 1 << 0,   // bit 0 dark background
        BACK_BTN = 1 << 1,   // bit 1 back btn
        SCORE = 1 << 2,  // bit 2 score
        AVATAR = 1 << 3,  // bit 3 avatar
        INVENTORY_GOLD = 1 << 4,  // bit 4 gold
        BESTSCORE = 1 << 5,  // bit 5 bestscore
        SHOW_QUEST = 1 << 6,  // bit 6 quest
        
        NONE = 0,
        MENU = BACK_BTN + INVENTORY_GOLD,
        ACTION_PHASE = DARK_BG + SCORE + AVATAR + INVENTORY_GOLD,
        END_SCREEN =  SCORE + INVENTORY_GOLD,
        BASIC_TUTO = DARK_BG + SCORE + INVENTORY_GOLD

    }
    public ResultNotify resultNotify;

    public Text m_ScoreText;
    public Text m_bestScore;
   
    public Text m_InventoryGold;

    public RectTransform Frame_iPhoneX;
	
    public RectTransform m_avatarTrans;
    public Text ScoreTextNotify;
    public GameObject m_bestscoreNotify;

    public GameObject [] m_topbarContents;

    public RectTransform avatarOriginPos;
    float avartarOffsetY;

    int currentGold = 0; // show on the UI

    List<ICounter> mUICounter;

    InventoryGoldCounter inventoryGoldCounter;

    public override void Awake()
    {
        Camera uiCamera = UIManager.Instance.UICamera;

        Camera dstCamera = Game.Instance.GameCamera.GetCamera();

        // This is the avatar origin's height above the UI camera, scaled into game-camera units by
        // the ratio of orthographic sizes; for example, 3 units with a UI size of 5 and a game
        // size of 10 gives 6.
        avartarOffsetY = avatarOriginPos.position.y - uiCamera.transform.position.y;
        avartarOffsetY *= dstCamera.orthographicSize / uiCamera.orthographicSize;


        


        // Update ticks every counter in this list, and only the gold counter is added to it.
        mUICounter = new List<ICounter>();

        // add into list
        mUICounter.Add(new InventoryGoldCounter(m_InventoryGold));       

        if (LoopWrapper.Instance.IsIPhoneX)
        {
            m_avatarTrans.parent.position = Frame_iPhoneX.position;
        }
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    public override void Update()
    {
        // update counter list
        for (int i = 0; i < mUICounter.Count; ++i)
        {
            mUICounter[i].Update(Time.deltaTime);
        }
    }

    public void UpdateGameInfo()
    {

        Camera dstCamera = Game.Instance.GameCamera.BaseCamera;

        int iScore = (int)ProfileMgr.Instance.ScoreRecorder.Score;
        int iHighScore = (int)ProfileMgr.Instance.ScoreRecorder.GetHighScore();

        m_ScoreText.text = iScore + "m";

        // While the score is below the best, the label shows the metres still to go; for example,
        // a score of 120 with a best of 500 shows 380m.
        if (iScore < iHighScore)
        {
            m_bestScore.text = (iHighScore - iScore) + "m";
            // The best score sits at a tenth of its value in world height, so 500 is at y = 50.
            // avatarScreenPos is the world height of the avatar origin for the current camera
            // position.
            float bestScoreHeight = iHighScore * 0.1f;
            float avatarScreenPos = dstCamera.transform.position.y + avartarOffsetY;

            // The marker moves to the best score's screen position only when that height is below
            // the origin, and it keeps its own x and z; otherwise it stays where it was.
            if(bestScoreHeight < avatarScreenPos)
            {
                Vector2 ScreenPos = (Vector2)dstCamera.WorldToScreenPoint(new Vector2(0,bestScoreHeight));
                Vector3 UIPos = UIManager.Instance.UICamera.ScreenToWorldPoint(ScreenPos);
                UIPos.x = m_avatarTrans.position.x;
                UIPos.z = m_avatarTrans.position.z;
                m_avatarTrans.position = UIPos;

                
            }            
        }
        else
        {
            // Once the best score is reached, the marker is swapped for the notify only on the
            // first call, because this check skips later calls.
            if (!m_bestscoreNotify.activeSelf)
            {
                m_avatarTrans.gameObject.SetActive(false);
                m_bestscoreNotify.SetActive(true);
                ScoreTextNotify.text = Localization.Instance.GetString("RE_BETTER");
            }
        }
        
        int currentChange = ProfileMgr.Instance.ScoreRecorder.Gold;        
        if (currentGold != currentChange)
        {
            currentGold = currentChange;      
        }
    }

    public void ResetGameInfo()
    {
        m_ScoreText.text = ("0");
        m_avatarTrans.position = avatarOriginPos.position;
        m_avatarTrans.gameObject.SetActive(true);
        m_bestscoreNotify.SetActive(false);
        ScoreTextNotify.text = Localization.Instance.GetString("RE_SCORE");

    }

    public void ShowChestIncrease()
    {
        resultNotify.ShowChestIncrease();
    }

	public void ShowResult(Game.TimingResult result, bool isTrunkResult = true) 
    {
        resultNotify.ShowResult(result, isTrunkResult);		
    }

    public void OnBackPressed()
    {
        // The topmost menu handles back and the back sound plays; when no menu is open, the
        // cannot-go-back notice shows instead.
        MenuScene menu = UIManager.Instance.GetTopMenu();
        if (menu != null)
        {

            menu.OnBackPressed();
            SoundMgr.Instance.PlaySFX_UI(SoundDefine.UI.BACK);
        }
        else
        {
            LoopFramework.Utility.ShowCannotGoBack();
        }

        
    }

    public void SetInventoryInfoShowType(TopBarType showType)
    {
        int content = (int)showType;
        for (int i = 0; i < m_topbarContents.Length; i++)
        {
            m_topbarContents[i].SetActive((((content >> i) & 1) == 1));
        }
    }
}
