/*
 * Builds a scrolling screen out of localized strings. OnCreateMenu clears the list, then
 * GenrateContent stacks a header, a block of version and data-center lines, and alternating title
 * and body texts. Each text is cloned from one of three Text templates into ScrollContainer and
 * kept in contentList, so Clear can destroy it. Update then moves the container upward whenever
 * InputMgr reports no interaction. The game camera stops rendering while this menu is open.
 */
using System.Collections.Generic;
using System.Text;
using LoopFramework;
using UnityEngine;
using UnityEngine.UI;

public class MenuAbout : MenuScene
{
	public Text TitleTemplate;
	public Text ContentTemplate;
	public Text HeaderTemplate;
	public Transform ScrollContainer;

	/// <summary>
	/// Keys ABOUT_03 through ABOUT_34 form title/body pairs, while ABOUT_01 and ABOUT_02 are
	/// handled separately in GenrateContent.
	/// </summary>
	const int NAME_START_CONTENT = 3;
	const int NAME_END_CONTENT = 34;
	List<Text> contentList;
	Vector2 curPos;
	RectTransform scrollView;

	public override void Start()
	{
		base.Start();
	}

	public override void OnCreateMenu()
	{
		base.OnCreateMenu();
		// The list must exist before Clear and the Append helpers run, because they all read it or
		// add to it.
		contentList = new List<Text>();
		UIManager.Instance.GetHUD().SetInventoryInfoShowType(HUDMgr.TopBarType.BACK_BTN);
		Clear();
		GenrateContent();
		scrollView = ScrollContainer.GetComponent<RectTransform>();
	}

    string GetGameVersion()
    {
        return Singleton<LoopWrapper>.Instance.GetLoopConfig().version;
    }
    void GenrateContent()
    {
        //init header
        var strBuilder = new StringBuilder();
        strBuilder.AppendFormat("{0}\n", Localization.Instance.GetString("ABOUT_GAME_NAME"));

        AppendTextAboutHeader(strBuilder.ToString());
        // Empties the builder so the version block starts fresh; Remove(0, Length) here and
        // setting Length to 0 below have the same effect.
        strBuilder.Remove(0, strBuilder.Length);

        // ABOUT_VERSION is used as a format string whose {0} slot takes the configured version.
        strBuilder.AppendFormat(Localization.Instance.GetString("ABOUT_VERSION"), GetGameVersion());
        strBuilder.AppendLine();
        strBuilder.AppendLine();
        strBuilder.AppendFormat("{0}: {1}", Localization.Instance.GetString("ABOUT_DATA_CENTER_STRING"),
            Singleton<LoopWrapper>.Instance.GetDataCenter());
        strBuilder.AppendLine();
        strBuilder.AppendFormat(Localization.Instance.GetString("ABOUT_SDK_VERSION"),
        LoopWrapper.GetLoopFrameworkVersion() + " (" + GameDB.Instance.GetHashVersion() + ")");
        strBuilder.AppendLine();
        AppendTextAboutContent(strBuilder.ToString());
        strBuilder.Length = 0;

        // Traces the key pattern: i=1 gives ABOUT_01 as body text and i=2 gives ABOUT_02 as a
        // title. From 3 on, odd i (3, 5, ..., 33) are titles with no trailing newline and even i
        // (4, ..., 34) are bodies with one, giving 16 pairs.
        for (int i = 1; i <= NAME_END_CONTENT; i++)
        {
            StringBuilder keyBuilder = new StringBuilder();
            keyBuilder.AppendFormat("ABOUT_{0:D2}", i);
            strBuilder.AppendFormat("{0}", Localization.Instance.GetString(keyBuilder.ToString()));

            if (i == 2)
            {
                strBuilder.AppendFormat("\n");
                AppendTextAboutTitle(strBuilder.ToString());
            }
            else if (i >= NAME_START_CONTENT && i <= NAME_END_CONTENT)
            {
                if ((i - NAME_START_CONTENT) % 2 == 0)
                {
                    AppendTextAboutTitle(strBuilder.ToString());
                }
                else
                {
                    strBuilder.AppendFormat("\n");
                    AppendTextAboutContent(strBuilder.ToString());
                }
            }
            else
            {
                strBuilder.AppendFormat("\n");
                AppendTextAboutContent(strBuilder.ToString());
            }
            strBuilder.Remove(0, strBuilder.Length);
        }

        // A trailing blank body adds space below the last entry.
        AppendTextAboutContent("\n");
    }
    void Clear()
    {
        int count = contentList.Count;
        for (int i = 0; i < count; ++i)
        {
            GameObject.Destroy(contentList[i]);
        }
        contentList.Clear();
    }
    void AppendTextAboutHeader(string txt)
    {
        Text title = Instantiate(HeaderTemplate, ScrollContainer);
        title.gameObject.SetActive(true);
        title.text = txt;
        contentList.Add(title);
    }
    void AppendTextAboutContent(string txt)
    {
        Text content = Instantiate(ContentTemplate, ScrollContainer);
        content.gameObject.SetActive(true);
        content.text = txt;
        contentList.Add(content);
    }
    void AppendTextAboutTitle(string txt)
    {
        Text title = Instantiate(TitleTemplate, ScrollContainer);
        title.gameObject.SetActive(true);
        title.text = txt;
        contentList.Add(title);
    }

    public override void Update()
    {
        if (InputMgr.Instance.HasInteraction()) return;

        // Raises the top offset by 200 units per real second, e.g. 4 units in a 0.02 s frame;
        // unscaled time keeps it scrolling even when timeScale is 0.
        curPos = new Vector2(scrollView.offsetMax.x, scrollView.offsetMax.y + 200 * Time.unscaledDeltaTime);
        scrollView.offsetMax = curPos;
    }

    public override void OnStartOpenMenu()
    {
        base.OnStartOpenMenu();
        // Game camera rendering is paused while this menu is open and restored in
        // OnFinishCloseMenu.
        GameCamera.Instance.StopRender();
    }

    public override void OnFinishCloseMenu()
    {
        base.OnFinishCloseMenu();
        GameCamera.Instance.ActiveRender();
    }
}
