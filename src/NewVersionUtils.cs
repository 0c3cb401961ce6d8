/*
 * Runs a per-frame state machine that finds out whether a newer app version is optional or
 * required and shows a localized update popup. NVSUpdate must be called every frame. After a
 * five-second delay it either replays the status and message cached on disk when offline, or
 * queries the framework, saves the status and fetches a JSON message asset through two chained
 * asynchronous callbacks. Those callbacks and the popup buttons advance the shared static status,
 * and a 30-second loading timeout forces DONE if the callbacks never arrive.
 */
using UnityEngine;
using LoopFramework;

public static class NewVersionUtils
{
#region Private Data

	/// <summary>
	/// GET_ASSET_URL and GET_JSON_MESSAGE are idle waits that only the callbacks or the timeout
	/// leave.
	/// </summary>
	public enum NVSStatus
	{
		START,
		GET_STATUS,
		GET_ASSET_URL,
		GET_JSON_MESSAGE,
		SHOW_POPUP,
		SHOW_POPUP_USE_OFFLINE_MESSAGE,
		SHOWING,
		DONE
	}

	/// <summary>
	/// Values are cast straight from the integer the framework returns and from the integer stored
	/// on disk, so 0, 1 and 2 must keep matching those.
	/// </summary>
	public enum PandoraUpdateStatus
	{
		NONE,
		OPTIONAL,
		REQUIRED
	}

	/// <summary>
	/// Public field names are the language keys JsonUtility maps from the message JSON.
	/// </summary>
	class NVSJSON
	{
		public string en = string.Empty;
		public string id = string.Empty;
		public string vi = string.Empty;
		public string th = string.Empty;
		public string ms = string.Empty;
	}
	
	/// <summary>
	/// Stays null until cached or downloaded JSON is parsed; SHOW_POPUP is only ever entered right
	/// after it is set.
	/// </summary>
	static NVSJSON NVSText;

	static NVSStatus status = NVSStatus.START;
	static PandoraUpdateStatus versionUpdateStatus = PandoraUpdateStatus.NONE;
	static float delayToStart = 5.0f;
	static bool isShowLoading = false;
	/// <summary>
	/// Remaining seconds for the loading overlay, set to 30 by CheckNewVersion and counted down
	/// only while isShowLoading is true.
	/// </summary>
	static float timeOut = 0.0f;
	
#endregion

#region Static Method

	public static void NVSUpdate()
	{
		// delay to start because pandora not init yet
		if(delayToStart >= 0.0f)
		{
			delayToStart -= Time.deltaTime;
			return;
		}

		// The timeout check runs before the switch, so an expiry moves to DONE in the same frame.
		if(isShowLoading)
		{
			timeOut -= Time.deltaTime;
			if(timeOut <= 0.0f)
			{
				UIManager.Instance.HideLoading();
				isShowLoading = false;
				status = NVSStatus.DONE;
			}
		}

		switch(status)
		{
		// CheckOfflineData never returns START, so this case runs once.
		case NVSStatus.START:
			status = CheckOfflineData();
			break;

		// Returns GET_STATUS again each frame until the framework reports init.
		case NVSStatus.GET_STATUS:
			status = CheckNewVersion();
			break;

		// Waits here until GetAssetURLCallback changes status.
		case NVSStatus.GET_ASSET_URL:
			break;

		case NVSStatus.GET_JSON_MESSAGE:
			break;

		// Both popup states share this branch; the offline variant skips the downloaded text and
		// uses the built-in localized strings.
		case NVSStatus.SHOW_POPUP:
		case NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE:
			// While the UI is in a transition nothing changes, so the next frame tries again.
			if(!UIManager.Instance.IsInTransition())
			{
				// hide loading popup first
				if(isShowLoading)
				{
					UIManager.Instance.HideLoading();
					isShowLoading = false;
				}

				// load localization text sooner because we might not able to access pandora system if already receive NVS
				Language currentLanguage = Localization.Instance.GetCurrentLanguage();
				string t = string.Empty;
				if(status != NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE)
				{
					t = NewVersionUtils.GetLocalizeText(currentLanguage);
				}

				// show optional pop up
				if(versionUpdateStatus == PandoraUpdateStatus.OPTIONAL)
				{
					// Empty downloaded text for the current language falls back to the built-in
					// string.
					if(string.IsNullOrEmpty(t))
					{
						t = Localization.Instance.GetString("UI_NVS_OPTIONAL_TEXT");
					}
					// If no popup could be pushed, break leaves status unchanged so the next frame
					// retries.
					if(!NewVersionUtils.ShowOptionalNVS(t))
					{
						break;
					}
				}

				// show required pop up
				if(versionUpdateStatus == PandoraUpdateStatus.REQUIRED)
				{
					if(string.IsNullOrEmpty(t))
					{
						t = Localization.Instance.GetString("UI_NVS_MANDATORY_TEXT");
					}
					if(!NewVersionUtils.ShowRequiredNVS(t))
					{
						break;
					}
				}

				status = NVSStatus.SHOWING;
			}
			break;

		// Only the optional popup's buttons set DONE; the required popup's actions never do.
		case NVSStatus.SHOWING:
			break;

		case NVSStatus.DONE:
			break;
		}
	}

	/// <summary>
	/// Goes straight to a popup only when offline and a non-NONE status is cached for this app
	/// version. Cached JSON chooses SHOW_POPUP, and no cached text chooses the offline-message
	/// variant. Otherwise control passes to GET_STATUS.
	/// </summary>
	static NVSStatus CheckOfflineData()
	{
		if(!LoopWrapper.Instance.IsOnline)
		{
			int status = NewVersionUtils.LoadVersionUpdateStatus();
			if(status != (int)PandoraUpdateStatus.NONE)
			{
				versionUpdateStatus = (PandoraUpdateStatus)status;
				string message = NewVersionUtils.LoadCacheMessage();
				if(!string.IsNullOrEmpty(message))
				{
					NVSText = JsonUtility.FromJson<NVSJSON>(message);
					return NVSStatus.SHOW_POPUP;
				}
				else
				{
					return NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
				}
			}
		}
		return NVSStatus.GET_STATUS;
	}

	static NVSStatus CheckNewVersion()
	{
		if(LoopWrapper.Instance.IsGaiaInit())
		{
			// check pandora version status
			int status = LoopWrapper.Instance.GetVersionUpdateStatus();
			LoopFramework.Utility.Log("[Game] GetVersionUpdateStatus = " + status);
			versionUpdateStatus = (PandoraUpdateStatus)status;
			// Saved even when NONE, so a later offline start reads NONE instead of an older
			// notice.
			NewVersionUtils.SaveVersionUpdateStatus(status);

			// if new version is available, get the NVS message
			if(versionUpdateStatus != PandoraUpdateStatus.NONE)
			{
				// The overlay and the 30-second timeout cover the two asynchronous calls
				// GetAssetURL starts.
				UIManager.Instance.ShowLoading();
				isShowLoading = true;
				timeOut = 30.0f; // 30 seconds timeout
				NewVersionUtils.GetAssetURL();
				return NVSStatus.GET_ASSET_URL;
			}
			else
			{
				return NVSStatus.DONE;
			}
		}
		return NVSStatus.GET_STATUS;
	}

	/// <summary>
	/// Stores the current app version with the status so LoadVersionUpdateStatus can tell whether
	/// the cache belongs to this build.
	/// </summary>
	static void SaveVersionUpdateStatus(int updateStatus)
	{
		if(LoopWrapper.Instance.GetLoopConfig() == null) return;
		LoopWrapper.Instance.SaveFileUnSafe("savedVersion", LoopWrapper.Instance.GetLoopConfig().version);
		LoopWrapper.Instance.SaveFileUnSafe("versionUpdateStatus", updateStatus.ToString());
	}

	/// <summary>
	/// Returns NONE when there is no config or when the saved version differs from the current one.
	/// On any mismatch it also clears all three cached keys, so a notice from another build is
	/// never replayed.
	/// </summary>
	static int LoadVersionUpdateStatus()
	{
		if(LoopWrapper.Instance.GetLoopConfig() == null) return (int)PandoraUpdateStatus.NONE;

		// check if latest version is not the same
		string savedVersion = LoopWrapper.Instance.LoadFileUnSafe("savedVersion");
		string currentVersion = LoopWrapper.Instance.GetLoopConfig().version;
		if(savedVersion != currentVersion)
		{
			// reset very first time
			LoopWrapper.Instance.SaveFileUnSafe("savedVersion", currentVersion);
			LoopWrapper.Instance.SaveFileUnSafe("versionUpdateStatus", string.Empty);
			LoopWrapper.Instance.SaveFileUnSafe("updateMessage", string.Empty);
			return (int)PandoraUpdateStatus.NONE;
		}

		string updateStatus = LoopWrapper.Instance.LoadFileUnSafe("versionUpdateStatus");
		if(string.IsNullOrEmpty(updateStatus)) return (int)PandoraUpdateStatus.NONE;
		// int.Parse throws on non-numeric text; only integer strings or empty strings are written
		// to this key here.
		return int.Parse(updateStatus);
	}

	static void SaveCacheMessage(string message)
	{
		LoopWrapper.Instance.SaveFileUnSafe("updateMessage", message);
	}

	static string LoadCacheMessage()
	{
		return LoopWrapper.Instance.LoadFileUnSafe("updateMessage");
	}

	static void GetAssetURL()
	{
		LoopWrapper.Instance.GetAssetURL("NVS.JSON", NewVersionUtils.GetAssetURLCallback);
	}

	/// <summary>
	/// Any nonzero gaiaResponse counts as failure and jumps to the offline-message popup; otherwise
	/// response is used as the asset URL and the download starts.
	/// </summary>
	static void GetAssetURLCallback(int gaiaResponse,string response)
	{
		if(gaiaResponse != 0)
		{
			status = NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
			return;
		}
		LoopWrapper.Instance.GetIrisAsset(response, NewVersionUtils.GetNVSMessageCallback);
		status = NVSStatus.GET_JSON_MESSAGE;
	}

	/// <summary>
	/// An empty download falls back to offline text, and a non-empty one is cached before parsing
	/// so a later offline start can reuse it.
	/// </summary>
	static void GetNVSMessageCallback(string value)
	{
		if(string.IsNullOrEmpty(value))
		{
			status = NVSStatus.SHOW_POPUP_USE_OFFLINE_MESSAGE;
			return;
		}
		NewVersionUtils.SaveCacheMessage(value);
		NVSText = JsonUtility.FromJson<NVSJSON>(value);
		status = NVSStatus.SHOW_POPUP;
	}

	/// <summary>
	/// Four languages map to their own fields; every other language gets the English text.
	/// </summary>
	static string GetLocalizeText(Language language)
	{
		switch(language)
		{
		case Language.English:
			return NVSText.en;

		case Language.Indonesian:
			return NVSText.id;

		case Language.Vietnamese:
			return NVSText.vi;

		case Language.Thai:
			return NVSText.th;
		}
		return NVSText.en;
	}

	/// <summary>
	/// Returns false when no DialogPopup is available, so NVSUpdate retries. One action calls
	/// ShowGameUpdateVersion(true) and the other only closes the popup; both set DONE.
	/// </summary>
	static bool ShowOptionalNVS(string message)
	{
		string title = Localization.Instance.GetString("UI_NVS_TITLE");
		string desc = message;

		DialogPopup popup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
		if(popup == null) return false;

		popup.SetContent(PopupScene.PopupType.POPUP_QUESTION, title, desc, false);
		popup.SetAction(delegate()
		                {
			status = NVSStatus.DONE;
			LoopWrapper.Instance.ShowGameUpdateVersion(true);
		},
		delegate()
		{
			status = NVSStatus.DONE;
		});
		return true;
	}

	/// <summary>
	/// Has no action that sets DONE, so the flow stays in SHOWING and IsFinished stays false. One
	/// action backgrounds the Android activity and another calls ShowGameUpdateVersion(true).
	/// </summary>
	static bool ShowRequiredNVS(string message)
	{
		string title = Localization.Instance.GetString("UI_NVS_TITLE");
		string desc = message;

		DialogPopup popup = UIManager.Instance.PushPopup(PopupScene.PopupType.POPUP_DIALOG) as DialogPopup;
		if(popup == null) return false;

		popup.SetContent(PopupScene.PopupType.POPUP_OK, title, desc, true);
		popup.SetAction(null, delegate()
		{
				// moveTaskToBack(true) sends the app's task to the background through Unity's
				// Android bridge instead of closing it.
				var classtype = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				var activity = classtype.GetStatic<AndroidJavaObject>("currentActivity");
				activity.Call<bool>("moveTaskToBack", true);
			}, delegate()
		    {
				LoopWrapper.Instance.ShowGameUpdateVersion(true);
			});
		return true;
	}

	public static bool IsFinished()
	{
		return status == NVSStatus.DONE;
	}
	
#endregion
}
