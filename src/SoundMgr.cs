/*
 * Loads named packs of audio clips into a reference-counted library keyed by file name, then plays
 * them through a pool of SFX sources, a music source, an ambience source and four layered
 * background tracks. Init must run as a coroutine before anything else plays. It reads saved
 * volumes, creates the default SFX channels, loads the soundpack definitions and first packs,
 * starts the layered music, and only then enables the component. From then on LateUpdate drives
 * everything. It fills in clips as async loads finish, runs queued sound commands one at a time,
 * retries music whose clip was still loading, trims idle extra SFX channels, mutes looping sources
 * while a menu is on screen and advances the layer fades. An SFX request whose clip is not loaded
 * yet returns null, while a music request remembers its name and is retried every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Reachable through the static Instance that Awake sets. The component starts disabled and Init
/// re-enables it, so LateUpdate cannot run before the layer music wrappers it updates exist.
/// </summary>
public class SoundMgr : MonoBehaviour
{
	/// <summary>
	/// One library entry per clip file name. The clip stays null until its async load completes.
	/// refCount counts how many loaded packs list that name, so a clip shared by two packs survives
	/// unloading one of them.
	/// </summary>
	public class SoundData
	{
		public AudioClip clip;

		public int refCount;
	}

	/// <summary>
	/// Pairs a pending Resources.LoadAsync with the library key it will fill; UpdateRequestList
	/// drains these once they are done.
	/// </summary>
	public class SoundDataRequest
	{
		public ResourceRequest request;

		public string name;
	}

	/// <summary>
	/// Game moments passed to TriggerLayerMusicEvent, each mapped to fade commands on the four
	/// layered tracks.
	/// </summary>
	public enum LayerMusicEvent {
		LAUNCH_GAME = 0,
		ENTER_GAMEPLAY,
		PLAY_IN_LONG_TIME,
		ENTER_REVIVE,
		REVIVE_SUCCESS,
		ENTER_RESULT,
		BACK_TO_MAINMENU
	}

	/// <summary>
	/// Assigned in Awake, so if more than one SoundMgr exists the last one to wake wins.
	/// </summary>
	public static SoundMgr Instance = null;

    /// <summary>
    /// Pack definitions by name, so loading and later unloading the same pack reads it from
    /// Resources only once.
    /// </summary>
    private Dictionary<string, SoundDataPack> soundDataPackCache;

	/// <summary>
	/// Keyed by file name without folder (Path.GetFileName), so files with the same name in
	/// different folders share one entry and one clip.
	/// </summary>
	private Dictionary<string, SoundData> soundLibrary;

	/// <summary>
	/// Loads still in flight; while this is non-empty IsLoadingSound returns true.
	/// </summary>
	private List<SoundDataRequest> soundDataRequestList;

	/// <summary>
	/// A music name requested before its clip finished loading. LateUpdate calls PlayMusic with it
	/// every frame until the clip arrives or the name is missing from the library; empty means
	/// nothing is waiting.
	/// </summary>
	private string musicDelayName;

	/// <summary>
	/// Same retry slot as musicDelayName, but for the ambience source.
	/// </summary>
	private string musicAMBDelayName;

    /// <summary>
    /// Runs strictly in order: LateUpdate only runs the head and dequeues it once Run returns true,
    /// so a command queued later waits for every earlier one to finish.
    /// </summary>
    private Queue<SoundCommand> soundCommandQueue;

	public int numberOfDefaultSFX = 8;

	public GameObject sfxPrefab;

    /// <summary>
    /// angryTimer counts down by unscaled seconds in LateUpdate while positive; ANGRY_COOLDOWN is
    /// also the fade time used for LAUNCH_GAME.
    /// </summary>
    private const float ANGRY_COOLDOWN = 1.5f;
    private float angryTimer = 0.0f;

	public AudioListener listener;

	/// <summary>
	/// Reusable SFX sources. The pool grows when every source is busy, and LateUpdate destroys one
	/// idle source per frame while more than 8 exist.
	/// </summary>
	public List<AudioSource> sfxAudioSrcChannel;

	public float sfxVolume;

	public AudioSource musicAudioSrc;

	public AudioSource musicAMBAudioSrc;

	public float musicVolume;

	public AudioSource facialSFX;

	public AudioMixer currentMixer;

    /// <summary>
    /// Sources created for isNew requests. They never go back into the pool; LateUpdate drops
    /// destroyed ones and mutes the rest while a menu is on screen.
    /// </summary>
    public List<AudioSource> m_loopingAudioSource;

	/// <summary>
	/// Creates every collection before any other call can reach the manager, then disables the
	/// component until Init finishes.
	/// </summary>
	private void Awake()
	{
		SoundMgr.Instance = this;
		this.soundDataPackCache = new Dictionary<string, SoundDataPack>();
		this.soundDataRequestList = new List<SoundDataRequest>();
		this.soundLibrary = new Dictionary<string, SoundData>();
		this.musicDelayName = string.Empty;
		this.musicAMBDelayName = string.Empty;
		this.soundCommandQueue = new Queue<SoundCommand>();
		this.musicName = string.Empty;
		this.sfxAudioSrcChannel = new List<AudioSource>();
        m_loopingAudioSource = new List<AudioSource>();
        base.enabled = false;
	}

	/// <summary>
	/// Soundpack loaded here
	/// </summary>
	/// <returns></returns>
	public IEnumerator Init()
	{
		// LoadSave routes volumes through SetVolume, which writes to currentMixer, so the mixer
		// must already be assigned when Init starts.
		this.LoadSave();
		for (int i = 0; i < this.numberOfDefaultSFX; i++)
		{
			AudioSource audioSource = UnityEngine.Object.Instantiate<GameObject>(this.sfxPrefab, base.transform, false).GetComponent<AudioSource>();
			this.sfxAudioSrcChannel.Add(audioSource);
		}
		// Each yield spreads the setup over successive frames. LoadSoundPack only starts async
		// loads, so clips may still be null when Init ends; IsLoadingSound reports whether they
		// are.
		yield return null;
		this.LoadSoundpackAssets();
		yield return null;
		this.LoadSoundPack("Menu_SFX");
		yield return null;
		this.LoadSoundPack("Menu_BGM");
		yield return null;
		this.LoadSoundPack("Music");
		yield return null;
		this.LoadSoundPack("Gameplay");
		yield return null;

		//Layer music start here
		this.LayerMusicInit();
		this.LayerMusicPlay();

		// Lets the wrapper report whether the user's own music is playing; see
		// SoundFocusChangeCallback.
		Singleton<LoopFramework.LoopWrapper>.Instance.RegisterUserMusicStatusCallback(new Action<bool>(this.SoundFocusChangeCallback));

		// From here LateUpdate runs every frame and calls LayerMusicUpdate on the wrappers built
		// above.
		base.enabled = true;
		// The trunk-grow source is started and immediately paused, so PlayTrunkGrowSFX and
		// PauseTrunkGrowSFX only toggle UnPause and Pause and resume from where it stopped.
		this.m_trunkGrowAudioSource.Play();
		this.PauseTrunkGrowSFX();
	}

	/// <summary>
	/// Mutes the main music source and all four layer tracks while user music plays; the SFX and
	/// ambience sources are left untouched.
	/// </summary>
	void SoundFocusChangeCallback(bool isUserMusicPlaying)
	{
		this.musicAudioSrc.mute = isUserMusicPlaying;
		LayerMusicMute(isUserMusicPlaying);
	}

    /// <summary>
    /// Name of the last track PlayMusic actually started, cleared by StopMusic;
    /// PlaySharedEnvironmentSound compares against it to skip replaying the same track.
    /// </summary>
    private string musicName;
    public string GetMusicName()
    {
        return musicName;
    }

    //Sound soundpack data
    private SoundDefine.SoundInfoData data;

    /// <summary>
    /// Loads the soundpack definitions only, not their clips. data stays null until Init calls
    /// this, so the GetSoundPack* methods need Init to have reached this step.
    /// </summary>
    private void LoadSoundpackAssets()
    {
        this.data = new SoundDefine.SoundInfoData();

        CharacterSoundpackDef[] characterPacks = Resources.LoadAll<CharacterSoundpackDef>("Audios/Soundpack/Character");
        for (int i = 0; i < characterPacks.Length; ++i)
            this.data.characterSoundPacks.Add(characterPacks[i]);

        EnvironmentSoundpackDef[] environmentPacks = Resources.LoadAll<EnvironmentSoundpackDef>("Audios/Soundpack/Environment");
        for (int i = 0; i < environmentPacks.Length; ++i)
            this.data.environmentSoundPacks.Add(environmentPacks[i]);

        this.data.characterSharedSoundPack = Resources.Load<CharacterSharedSoundpackDef>("Audios/Soundpack/CharacterSharedSoundpackDef");
        this.data.uiSoundPack = Resources.Load<UISoundpackDef>("Audios/Soundpack/UISoundpackDef");
        this.data.environmentSharedSoundPack = Resources.Load<EnvironmentSharedSoundpackDef>("Audios/Soundpack/EnvironmentSharedSoundpackDef");
        this.data.gameObjectSoundPack = Resources.Load<GameObjectSoundpackDef>("Audios/Soundpack/GameObjectSoundpackDef");
    }

    //get random soundpack element
    private SoundDefine.SoundInfo GetRandom(SoundDefine.SoundInfo[] array)
    {
        // The integer Random.Range excludes its upper bound, so the index is 0..Length-1; an empty
        // array throws on indexing.
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    //GameObject soundpack
    #region GAME OBJECT

    public GameObjectSoundpackDef GetSoundPackGameObject()
    {
        return this.data.gameObjectSoundPack;
    }

    /// <summary>
    /// Maps the type to a SoundInfo from the game object pack. Some entries are picked at random
    /// through pack helpers and others are fixed. isNew is passed through so the caller can get a
    /// dedicated source that stays out of the pool. NONE and unknown types return null.
    /// </summary>
    public AudioSource PlaySFX_GameObject(SoundDefine.GAMEOBJECT type, bool isNew = false)
    {
        if (type == SoundDefine.GAMEOBJECT.NONE)
            return null;

        //default random from SoundpackDef
        SoundDefine.SoundInfo info = new SoundDefine.SoundInfo();
        info.name = string.Empty;

        switch (type)
        {
            case SoundDefine.GAMEOBJECT.BRANCH_GROWS:
                info = this.GetSoundPackGameObject().branchGrows.GetRandomSpecial();
                break;

            case SoundDefine.GAMEOBJECT.TRUNK_GROWS:
                info = this.GetSoundPackGameObject().trunkGrows;
			break;

			case SoundDefine.GAMEOBJECT.TRUNK_RIGHT:
				info = this.GetSoundPackGameObject().trunkRight.GetRandomSpecial();
			break;

            case SoundDefine.GAMEOBJECT.FIRST_PERFECT:
                info = this.GetSoundPackGameObject().perfect.GetRandomSequence(true);
                break;

            case SoundDefine.GAMEOBJECT.PERFECT_SEQUENCE:
                info = this.GetSoundPackGameObject().perfect.GetRandomSequence(false);
                break;

            case SoundDefine.GAMEOBJECT.GREAT:
                info = this.GetSoundPackGameObject().great.GetRandomSpecial();
                break;

            case SoundDefine.GAMEOBJECT.LOSE:
                info = this.GetSoundPackGameObject().lose;
                break;

			case SoundDefine.GAMEOBJECT.COLLECT:
				info = this.GetSoundPackGameObject().collectSeed;
				break;

			default:
                Debug.LogWarning("This ID is not implemented !!! " + type.ToString());
                return null;
        }

        return this.PlaySFX(info, SoundDefine.GroupName.SFX, isNew);
    }

    #endregion

    #region UI
    //UI soundpack
    public UISoundpackDef GetSoundPackUI()
    {
        return this.data.uiSoundPack;
    }

    /// <summary>
    /// Fades the source out over time seconds on a coroutine, then destroys its GameObject.
    /// </summary>
    public void PlayLastBreath(AudioSource audio, float time)
    {
        StartCoroutine(LastBreathCoroutine(audio, time));
    }

    IEnumerator LastBreathCoroutine(AudioSource audio, float time)
    {
        float counter = time;
        float baseVolume = audio.volume;
        while (counter > 0)
        {
            // Linear fade: with a base volume of 0.8 and time 2, volume is 0.8 at the start and
            // 0.4 after one second. If time is 0 or less, the loop is skipped and the source is
            // destroyed at once.
            audio.volume = baseVolume * counter / time;
            counter -= Time.deltaTime;
            yield return 0;
        }
        Destroy(audio.gameObject);
    }

	/// <summary>
	/// Unknown types only log, which leaves info.name empty so the check below returns null instead
	/// of looking up an empty key.
	/// </summary>
	public AudioSource PlaySFX_UI(SoundDefine.UI type)
    {
        //default random from SoundpackDef
        SoundDefine.SoundInfo info = new SoundDefine.SoundInfo();
        info.name = string.Empty;

        switch (type)
        {
            case SoundDefine.UI.CLICK_BUTTON:
                info = this.GetSoundPackUI().buttonClick;
                break;

			case SoundDefine.UI.START_AP:
				info = this.GetSoundPackUI().startActionPhase;
			break;

			case SoundDefine.UI.COUNTDOWN:
				info = this.GetSoundPackUI().countDown;
			break;

			case SoundDefine.UI.GACHA_START:
				info = this.GetSoundPackUI().gacha_start;
			break;

			case SoundDefine.UI.GACHA_RESULT_COMMON:
				info = this.GetSoundPackUI().gacha_common;
			break;

			case SoundDefine.UI.GACHA_RESULT_RARE:
				info = this.GetSoundPackUI().gacha_rare;
			break;

			case SoundDefine.UI.GACHA_RESULT_EPIC:
				info = this.GetSoundPackUI().gacha_epic;
			break;

			case SoundDefine.UI.GACHA_APPEAR_IN_SHOP:
				info = this.GetSoundPackUI().appear_in_shop;
			break;

			case SoundDefine.UI.COLLECT:
				info = this.GetSoundPackUI().collect;
			break;

			default:
                Debug.LogWarning("This ID is not implemented !!! " + type.ToString());
                break;
        }

        if (string.IsNullOrEmpty(info.name))
            return null;

        return this.PlaySFX(info);
    }

    #endregion

    //Character soundpack
    #region CHARACTER

	public CharacterSharedSoundpackDef GetSoundPackCharacterShared()
    {
        return this.data.characterSharedSoundPack;
    }

	public EnvironmentSharedSoundpackDef GetSoundPackEnvironmentShared()
    {
        return this.data.environmentSharedSoundPack;
    }

    public AudioSource PlaySFX_CharacterShared(SoundDefine.CHARACTER_SHARED type)
    {
        //default random from SoundpackDef
        SoundDefine.SoundInfo info = new SoundDefine.SoundInfo();
        info.name = string.Empty;

        switch (type)
        {
			default:
                Debug.LogWarning("This ID is not implemented !!! " + type.ToString());
                break;
        }

        if (info.name.Equals(string.Empty))
            return null;

        return this.PlaySFX(info);
    }

    #endregion

    //Environment soundpack
    #region ENVIRONMENT

	private EnvironmentSoundpackDef currentEnvironmentPack;

    /// <summary>
    /// Falls back to the pack whose m_name is "desert" when none matches; that lookup returns null
    /// too if no such pack was loaded.
    /// </summary>
    public EnvironmentSoundpackDef GetSoundPackEnviroment(string name)
    {
        EnvironmentSoundpackDef enviromentSoundpack = this.data.environmentSoundPacks.Find(x => x.m_name == name);

        if(enviromentSoundpack == null)
        {
            Debug.LogWarning("SoundLog: Can't find the Soundpack for " + name + " , use default!!!");
            return this.data.environmentSoundPacks.Find(x => x.m_name == "desert");
        }

        return enviromentSoundpack;
    }

    public EnvironmentSoundpackDef GetSoundPackEnviroment()
    {
        return this.currentEnvironmentPack;
    }

    public AudioSource PlaySFX_Environment(SoundDefine.ENVIRONMENT type)
    {
        //default random from SoundpackDef
        SoundDefine.SoundInfo info = new SoundDefine.SoundInfo();
        info.name = string.Empty;

        switch (type)
        {
            default:
                Debug.LogWarning("This ID is not implemented !!! " + type.ToString());
                break;
        }

        if (info.name.Equals(string.Empty))
            return null;

        return this.PlaySFX(info);
    }

    #endregion

    /// <summary>
    /// Falls back to the pack whose m_name is "Commando", which can also be null if it is absent.
    /// </summary>
    public CharacterSoundpackDef GetSoundPackCharacter(string soundPackName)
    {
        CharacterSoundpackDef result = this.data.characterSoundPacks.Find(x => x.m_name == soundPackName);
        if (result != null)
            return result;

        //Fail safe
        Debug.LogWarning("SoundLog: Use default Character soundpack!!!");
        return this.data.characterSoundPacks.Find(x => x.m_name == "Commando");
    }

    //Play sound common method
    public AudioSource PlaySFX_Character(SoundDefine.CHARACTER type, string characterName)
    {
        // Resolves the name to a pack first, applying the same fallback as GetSoundPackCharacter.
        CharacterSoundpackDef characterSoundpack = this.GetSoundPackCharacter(characterName);
        return PlaySFX_Character(type, characterSoundpack);
    }

    public AudioSource PlaySFX_Character(SoundDefine.CHARACTER type, CharacterSoundpackDef soundpack)
    {
        //default random from SoundpackDef
        SoundDefine.SoundInfo info = new SoundDefine.SoundInfo();
        info.name = string.Empty;

        SoundDefine.GroupName groupName = SoundDefine.GroupName.SFX;

        switch (type)
        {
            default:
                Debug.LogWarning("This ID is not implemented !!! " + type.ToString());
                break;
        }

        if (info.name.Equals(string.Empty))
            return null;

        return this.PlaySFX(info, groupName);
    }

    public int GetSoundCommandLength()
    {
        return this.soundCommandQueue.Count;
    }

	private void LateUpdate()
	{
		// Unscaled time keeps timers, commands and layer fades moving regardless of
		// Time.timeScale.
		float unscaledDeltaTime = Time.unscaledDeltaTime;
        if(angryTimer > 0.0f)
        {
            angryTimer -= unscaledDeltaTime;
        }
		// Runs first so clips finished this frame are already in the library when the delayed
		// music below is retried.
		this.UpdateRequestList();
        if(this.soundCommandQueue.Count > 0)
        {
            SoundCommand soundCommand = this.soundCommandQueue.Peek();
            // Only the head command advances each frame; it stays queued until Run reports
            // completion.
            if (soundCommand.Run(unscaledDeltaTime))
            {
                this.soundCommandQueue.Dequeue();
            }
        }
        
        // Retries a music or ambience start that found its clip still loading. PlayMusic and
        // PlayMusicAMB clear the name once they start it or find it missing.
        if(!string.IsNullOrEmpty(this.musicDelayName))
            this.PlayMusic(this.musicDelayName);
        if(!string.IsNullOrEmpty(this.musicAMBDelayName))
            this.PlayMusicAMB(this.musicAMBDelayName);

		// Trims the pool back toward 8 by destroying at most one idle source per frame, so a burst
		// of simultaneous SFX shrinks gradually.
		if(sfxAudioSrcChannel.Count > 8)
		{
			AudioSource finishedAudio = sfxAudioSrcChannel.Find(x => !x.isPlaying);
			if(finishedAudio != null)
			{
				//remove from list
				sfxAudioSrcChannel.Remove(finishedAudio);
				Destroy(finishedAudio.gameObject);
			}
		}
        //Update loop sound
        if(m_loopingAudioSource.Count > 0)
        {
            //remove null audio source
            m_loopingAudioSource.RemoveAll(item => item == null);

            // Looping isNew sources are muted, not paused, while a menu is open, so they keep
            // their playback position and become audible again when it closes.
            if (UIManager.Instance.IsMenuOnScreen())
            {
                int loopingAudioSourceCount = m_loopingAudioSource.Count;
                for (int i = 0; i < loopingAudioSourceCount; i++)
                {
                    m_loopingAudioSource[i].mute = true;
                }
            }
            else
            {
                int loopingAudioSourceCount = m_loopingAudioSource.Count;
                for (int i = 0; i < loopingAudioSourceCount; i++)
                {
                    m_loopingAudioSource[i].mute = false;
                }
            }
        }

        LayerMusicUpdate(unscaledDeltaTime);
    }

	/// <summary>
	/// Returns the first idle pooled source, or creates one and adds it to the pool when all are
	/// busy; the pool only shrinks through the trimming in LateUpdate.
	/// </summary>
	private AudioSource GetFreeSFXChannel()
	{
		AudioSource audioSource = this.sfxAudioSrcChannel.Find(x => !x.isPlaying);
		if(audioSource == null)
		{
			audioSource = UnityEngine.Object.Instantiate<GameObject>(this.sfxPrefab, base.transform, false).GetComponent<AudioSource>();
			this.sfxAudioSrcChannel.Add(audioSource);
		}
		return audioSource;
	}

    /// <summary>
    /// Creates a source that is not added to the pool, so it is never handed to another sound or
    /// trimmed; PlaySFX records it in m_loopingAudioSource.
    /// </summary>
    private AudioSource GetNewSFXChannel()
    {
        return UnityEngine.Object.Instantiate<GameObject>(this.sfxPrefab, base.transform, false).GetComponent<AudioSource>();
    }

	public AudioSource m_trunkGrowAudioSource;

	public void PlayTrunkGrowSFX()
	{
		m_trunkGrowAudioSource.UnPause();
	}

	public void PauseTrunkGrowSFX()
	{
		m_trunkGrowAudioSource.Pause();
	}

	/// <summary>
	/// Looks up the clip, picks a source, then resets routing, spatial blend, pan, volume, loop and
	/// pitch. A pooled source keeps the settings of whatever it played last. Facial sounds share
	/// the single facialSFX source, and a request for the clip it is already playing returns it
	/// without restarting.
	/// </summary>
	public AudioSource PlaySFX(SoundDefine.SoundInfo soundID, SoundDefine.GroupName useMixerGroupName = SoundDefine.GroupName.SFX, bool isNew = false)
	{
		//Check whether the clip is loaded
		SoundData soundData;
		// A name missing from the library means its pack was never loaded or has been unloaded.
		if (!soundLibrary.TryGetValue(soundID.name, out soundData))
		{
			//In theory, it should not happen
			Debug.LogWarning("Sound not found : " + soundID.name);
			return null;
		}

		AudioClip audioClip = soundData.clip;
		// The entry exists but its async load has not finished, so the sound is dropped rather
		// than delayed.
		if (audioClip == null)
		{
			Debug.LogWarning("Sound doesn't loaded : " + soundID.name);
			return null;
		}

		AudioSource audioSource;
		if (useMixerGroupName == SoundDefine.GroupName.Facial)
		{
			audioSource = this.facialSFX;
			if (facialSFX.isPlaying)
			{
				if (facialSFX.clip != null && facialSFX.clip.name.Equals(soundID.name))
				{
					return audioSource;
				}
			}
		}
        else if(isNew)
        {
            audioSource = this.GetNewSFXChannel();
            this.m_loopingAudioSource.Add(audioSource);
        }
		else
		{
			audioSource = this.GetFreeSFXChannel();
		}

		AudioMixer currentMixer = this.currentMixer;
		// UseMusicMixer goes to the first group matching "Music"; every other group name, Facial
		// included, is routed to the first match for "SFX".
		if (useMixerGroupName == SoundDefine.GroupName.UseMusicMixer)
		{
			audioSource.outputAudioMixerGroup = currentMixer.FindMatchingGroups("Music")[0];
		}
		else
		{
			audioSource.outputAudioMixerGroup = currentMixer.FindMatchingGroups("SFX")[0];
		}

		audioSource.spatialBlend = 0;
        audioSource.panStereo = 0;
		audioSource.volume = 1f;
		audioSource.loop = soundID.loop;

		if (soundID.pitch)
		{
			// Random pitch within about ±6%, for example 0.97, so repeated sounds vary slightly.
			audioSource.pitch = UnityEngine.Random.Range(0.94f, 1.06f);
		}
		else
		{
			audioSource.pitch = 1;
		}

		audioSource.clip = audioClip;

		audioSource.Play();

		return audioSource;
    }

	/// <summary>
	/// Picks one element at random and plays it on a pooled or facial source; this overload never
	/// creates an isNew source.
	/// </summary>
	public AudioSource PlaySFX(SoundDefine.SoundInfo[] soundIDArray, SoundDefine.GroupName useMixerGroupName = SoundDefine.GroupName.SFX)
    {
        int i = UnityEngine.Random.Range(0, soundIDArray.Length);
        return this.PlaySFX(soundIDArray[i], useMixerGroupName);
    }

	/// <summary>
	/// Caches whatever Resources.Load returns, including null for a missing pack, so each name is
	/// read from Resources at most once.
	/// </summary>
	private SoundDataPack GetSoundDataPack(string name)
	{
        SoundDataPack soundDataPack;
        if(this.soundDataPackCache.TryGetValue(name, out soundDataPack))
        {
            return soundDataPack;
        }

        soundDataPack = UnityEngine.Resources.Load<SoundDataPack>("Audios/Soundpack/Packs/" + name);

        this.soundDataPackCache.Add(name, soundDataPack);

        return soundDataPack;
    }

	/// <summary>
	/// Call to load the group of sound file
	/// </summary>
	/// <param name="name"></param>
	public void LoadSoundPack(string name)
	{
        Debug.Log("Load sound pack : " + name);

        SoundDataPack soundDataPack = this.GetSoundDataPack(name);

        string basePath = soundDataPack.basePath;
        for (int i = 0; i < soundDataPack.names.Length; i++)
        {
            this.LoadSoundData(basePath, soundDataPack.names[i]);
        }
    }

	/// <summary>
	/// Load sound file
	/// </summary>
	/// <param name="folder"></param>
	/// <param name="path"></param>
	/// <returns></returns>
	private SoundData LoadSoundData(string folder, string path)
	{
        SoundData soundData;
        string fileName = Path.GetFileName(path);
        if (this.soundLibrary.TryGetValue(fileName, out soundData))
        {
            soundData.refCount++;
        }
        else
        {
            soundData = new SoundData();
            soundData.clip = null;
            soundData.refCount = 1;

            this.soundLibrary.Add(fileName, soundData);

            SoundDataRequest request = new SoundDataRequest();
            request.request = Resources.LoadAsync<AudioClip>(Path.Combine("Audios/" + folder, path));
            request.name = fileName;

            this.soundDataRequestList.Add(request);
        }

        return soundData;
    }

	/// <summary>
	/// Call to unload the group of sound file
	/// </summary>
	/// <param name="name"></param>
	public void UnloadSoundPack(string name)
	{
        Debug.Log("Unload sound pack : " + name);

        SoundDataPack soundDataPack = this.GetSoundDataPack(name);

        string basePath = soundDataPack.basePath;
        for (int i = 0; i < soundDataPack.names.Length; i++)
        {
            this.UnloadSoundData(basePath, soundDataPack.names[i]);
        }
    }

    public bool IsLoadingSound()
    {
        return this.soundDataRequestList.Count > 0;
    }

	/// <summary>
	/// Unload sound file
	/// </summary>
	/// <param name="folder"></param>
	/// <param name="path"></param>
	private void UnloadSoundData(string folder, string path)
	{
        SoundData soundData;
        string fileName = Path.GetFileName(path);
        if (!this.soundLibrary.TryGetValue(fileName, out soundData))
        {
            return;
        }

        soundData.refCount--;

        if (soundData.refCount == 0)
        {
            if (soundData.clip != null)
            {
                soundData.clip.UnloadAudioData();
                Resources.UnloadAsset(soundData.clip);
                soundData.clip = null;
            }

            this.soundLibrary.Remove(fileName);
        }
    }

    /// <summary>
    /// Compacts the list in place, keeping order. Pending requests are copied forward to index p
    /// and finished ones are dropped. For example, [A done, B pending, C pending] becomes [B, C]
    /// with p = 2, and the tail from index 2 is removed.
    /// </summary>
    private void UpdateRequestList()
    {
        int count = this.soundDataRequestList.Count;
        if (count > 0)
        {
            int p = 0;
            for (int i = 0; i < count; i++)
            {
                SoundDataRequest request = this.soundDataRequestList[i];
                if (request.request.isDone)
                {
                    SoundData soundData;
                    if (!this.soundLibrary.TryGetValue(request.name, out soundData))
                    {
                        // The entry was removed by an unload before this load finished, so the
                        // arriving asset is released instead of stored.
                        Resources.UnloadAsset(request.request.asset);
                    }
                    else
                    {
                        soundData.clip = request.request.asset as AudioClip;
                    }

                    request.request = null;
                }
                else
                {
                    this.soundDataRequestList[p++] = request;
                }
            }

            if (p < count)
            {
                this.soundDataRequestList.RemoveRange(p, count - p);
            }
        }
    }

    /// <summary>
    /// Plays through a pooled source, reroutes it to the Music group, takes it out of the pool so
    /// nothing reuses or trims it, and gives it an AutoDestroy timed to the clip length.
    /// </summary>
    public void PlayMusicTest(SoundDefine.SoundInfo info)
    {
		AudioSource audioSource = this.PlaySFX(info);
		if (audioSource == null)
			return;
		audioSource.outputAudioMixerGroup = this.currentMixer.FindMatchingGroups("Music")[0];
		this.sfxAudioSrcChannel.Remove(audioSource);
		AutoDestroy autoDestroy = audioSource.gameObject.AddComponent<AutoDestroy>();
		autoDestroy.TimeToDestroy = audioSource.clip.length;
    }

    public void SetBGMVolume(float value)
    {
        // Sets the music source's own volume as well as the mixer parameter that SetVolume writes.
        this.musicAudioSrc.volume = value;
    }
	
    /// <summary>
    /// name is both the exposed mixer parameter and the PlayerPrefs key, and LoadSave reads back
    /// the same keys.
    /// </summary>
    public void SetVolume(string name, float value)
    {
        if (name.Equals("MusicVolume"))
            this.SetBGMVolume(value);

        // Linear slider to decibels as 20·log10(v): 1 gives 0 dB and 0.5 about -6 dB. Values below
        // 0.001 are clamped to -80 dB, so 0 is effectively silent instead of negative infinity.
        float decibels = 20f * ((value < 0.001f) ? (-4f) : Mathf.Log10(value));
        this.currentMixer.SetFloat(name, decibels);
        PlayerPrefs.SetFloat(name, value);
    }

    #region Music

    /// <summary>
    /// Does nothing beyond clearing the delay if the named clip is already playing. A name missing
    /// from the library is dropped. A clip still loading is stored for LateUpdate to retry.
    /// Otherwise the clip starts looping and becomes musicName.
    /// </summary>
    public void PlayMusic(string musicName)
    {
		if (this.musicAudioSrc.clip != null && this.musicAudioSrc.isPlaying && musicName.Equals(this.musicAudioSrc.clip.name))
		{
			this.musicDelayName = string.Empty;
			return;
		}

		SoundData soundData;
		if (!soundLibrary.TryGetValue(musicName, out soundData))
		{
			Debug.LogWarning("Music not found : " + musicName);
			this.musicDelayName = string.Empty;
			return;
		}

		AudioClip audioClip = soundData.clip;
		if (audioClip == null)
		{
			Debug.LogWarning("Music delay : " + musicName);
			this.musicDelayName = musicName;
			return;
		}

		this.musicName = musicName;
		this.musicDelayName = string.Empty;
		this.musicAudioSrc.clip = audioClip;
		this.musicAudioSrc.loop = true;
		this.musicAudioSrc.Play();
    }

    /// <summary>
    /// Clears musicName and any pending delayed start, so the next PlayMusic or
    /// PlaySharedEnvironmentSound is treated as a change.
    /// </summary>
    public void StopMusic()
    {
        this.musicName = string.Empty;
        this.musicDelayName = string.Empty;
        this.musicAudioSrc.clip = null;
    }


    /// <summary>
    /// Same flow as PlayMusic on the ambience source, with its own retry slot; it leaves musicName
    /// unchanged.
    /// </summary>
    public void PlayMusicAMB(string ambName)
    {
        if (this.musicAMBAudioSrc.clip != null && this.musicAMBAudioSrc.isPlaying && ambName.Equals(this.musicAMBAudioSrc.clip.name))
        {
            this.musicAMBDelayName = string.Empty;
            return;
        }

        SoundData soundData;
        if (!soundLibrary.TryGetValue(ambName, out soundData))
        {
            Debug.LogWarning("Music not found : " + ambName);
            this.musicAMBDelayName = string.Empty;
            return;
        }

        AudioClip audioClip = soundData.clip;
        if (audioClip == null)
        {
            Debug.LogWarning("Music delay : " + ambName);
            this.musicAMBDelayName = ambName;
            return;
        }

        this.musicAMBDelayName = string.Empty;
        this.musicAMBAudioSrc.clip = audioClip;
        this.musicAMBAudioSrc.loop = true;
        this.musicAMBAudioSrc.Play();
    }

    public void StopMusicAMB()
    {
        this.musicAMBDelayName = string.Empty;
        this.musicAMBAudioSrc.clip = null;
    }

    /// <summary>
    /// Must run before PlayEnvironmentSound, which reads currentEnvironmentPack without a null
    /// check.
    /// </summary>
    public void SetBackgroundMusicPack(string environmentName)
    {
        this.currentEnvironmentPack = this.GetSoundPackEnviroment(environmentName);
    }

	/// <summary>
	/// Only MAIN_MENU sets a track name, and nothing is queued if that track is already musicName.
	/// A play command is queued, followed by a fade-in. Ambience is added only for other types,
	/// with a pack set and the MUSIC_LEVEL option above 0.
	/// </summary>
	public void PlaySharedEnvironmentSound(SoundDefine.ENVIRONMENT_SHARED type,float time = 0.25f)
	{
		string musicName = null;
		switch (type)
		{
			case SoundDefine.ENVIRONMENT_SHARED.MAIN_MENU:
				musicName = this.GetSoundPackEnvironmentShared().mainmenu.name;
				break;
		}

		if (string.Equals(musicName, this.musicName))
			return;
		
		PlayEnvironmentSoundCommand command;

		if (type != SoundDefine.ENVIRONMENT_SHARED.MAIN_MENU && currentEnvironmentPack != null)
		{
			string ambName = GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.MUSIC_LEVEL) > 0 ? this.currentEnvironmentPack.ambience.name : null;
			command = new PlayEnvironmentSoundCommand(musicName, ambName, 0f);
		}
		else
		{
			command = new PlayEnvironmentSoundCommand(musicName, null, 0f);
		}

		this.soundCommandQueue.Enqueue(command);
		this.FadeInEnvironmentSound(time);
	}

    /// <summary>
    /// Queues a play of the current pack's music, plus its ambience when MUSIC_LEVEL is above 0.
    /// The fade-in queued after it runs only once the play command completes.
    /// </summary>
    public void PlayEnvironmentSound(float time = 1.5f)
    {
		string ambName = GraphicProfiler.GetGameOption(GraphicProfiler.GameOption.MUSIC_LEVEL) > 0 ? this.currentEnvironmentPack.ambience.name : null;
		PlayEnvironmentSoundCommand command = new PlayEnvironmentSoundCommand(this.currentEnvironmentPack.music.name, ambName, 0f);		
		this.soundCommandQueue.Enqueue(command);

		this.FadeInEnvironmentSound(time);
    }

	/// <summary>
	/// The fade-out is queued first, so the stop command runs only after the fade-out command
	/// reports completion.
	/// </summary>
	public void StopEnvironmentSound(float time = 1.5f)
    {
		this.FadeOutEnvironmentSound(time);

		StopEnvironmentSoundCommand command = new StopEnvironmentSoundCommand();
		this.soundCommandQueue.Enqueue(command);
	}

	public void FadeInEnvironmentSound(float time = 1.5f)
    {
        FadeInEnvironmentSoundCommand command = new FadeInEnvironmentSoundCommand(time);
        this.soundCommandQueue.Enqueue(command);
    }

	public void FadeOutEnvironmentSound(float time = 1.5f)
    {
        FadeOutEnvironmentSoundCommand command = new FadeOutEnvironmentSoundCommand(time);
        this.soundCommandQueue.Enqueue(command);
    }

    #endregion

    #region Setting
    /// <summary>
    /// One slider drives both the SFX and Ambience mixer parameters and both saved keys.
    /// </summary>
    public void OnChangedSFXVolume(float volumeValue)
    {
        this.sfxVolume = volumeValue;

        SetVolume("SFXVolume", volumeValue);
		SetVolume("AmbienceVolume",volumeValue);
    }

    public void OnChangedMusicVolume(float volumeValue)
    {
        this.musicVolume = volumeValue;
        SetVolume("MusicVolume", volumeValue);
    }

    /// <summary>
    /// MasterVolume 0 maps to -80 dB and 1 to 0 dB; the value is also written to PlayerPrefs by
    /// SetVolume.
    /// </summary>
    public void SetMute(bool isMute = true)
    {
        SetVolume("MasterVolume", isMute ? 0f : 1f);
    }

    /// <summary>
    /// Unmuting sets the volume to 1 rather than restoring the previous slider value; ambience
    /// follows the same value.
    /// </summary>
    public void SetSFXMute(bool isMute = true)
    {
        this.sfxVolume = isMute ? 0f : 1f;

        SetVolume("SFXVolume", sfxVolume);
		SetVolume("AmbienceVolume",sfxVolume);
    }

    public void SetMusicMute(bool isMute = true)
    {
        this.musicVolume = isMute ? 0f : 1f;

        SetVolume("MusicVolume", musicVolume);
    }

    #endregion

    #region LayerMusic
    /// <summary>
    /// The four layer tracks are all started together by LayerMusicPlay, and nothing in this class
    /// stops them. Which one is heard is steered through the LayerMusicSource wrappers below.
    /// </summary>
    [SerializeField]
    AudioSource LayerBGM_Menu;
    [SerializeField]
    AudioSource LayerBGM_InGame;
    [SerializeField]
    AudioSource LayerBGM_Lose;
    [SerializeField]
    AudioSource LayerBGM_Bonus;

    LayerMusicSource lms_menu;
    LayerMusicSource lms_ingame;
    LayerMusicSource lms_lose;
    LayerMusicSource lms_bonus;

    void LayerMusicInit()
    {
        this.lms_menu = new LayerMusicSource(this.LayerBGM_Menu);
        this.lms_ingame = new LayerMusicSource(this.LayerBGM_InGame);
        this.lms_lose = new LayerMusicSource(this.LayerBGM_Lose);
        this.lms_bonus = new LayerMusicSource(this.LayerBGM_Bonus);
    }

    void LayerMusicPlay()
    {
        this.LayerBGM_Menu.Play();
        this.LayerBGM_InGame.Play();
        this.LayerBGM_Lose.Play();
        this.LayerBGM_Bonus.Play();
    }

    void LayerMusicUpdate(float dt)
    {
        this.lms_menu.Update(dt);
        this.lms_ingame.Update(dt);
        this.lms_lose.Update(dt);
        this.lms_bonus.Update(dt);
    }

    void LayerMusicMute(bool isUserMusicPlaying)
    {
        this.lms_menu.SetMute(isUserMusicPlaying);
        this.lms_ingame.SetMute(isUserMusicPlaying);
        this.lms_lose.SetMute(isUserMusicPlaying);
        this.lms_bonus.SetMute(isUserMusicPlaying);
    }

    /// <summary>
    /// Each event sends fade commands with a duration in seconds. ENTER_GAMEPLAY, for example,
    /// fades the menu layer out and the in-game layer in over 3 seconds each, which makes a
    /// crossfade.
    /// </summary>
    public void TriggerLayerMusicEvent(LayerMusicEvent newEvent)
    {
        Debug.Log("LayerMusicEvent trigger event " + newEvent.ToString());
        switch(newEvent)
        {
            case LayerMusicEvent.LAUNCH_GAME:
                this.lms_menu.SetCommand(LayerMusicCommand.FADE_IN, ANGRY_COOLDOWN);
                break;
            case LayerMusicEvent.ENTER_GAMEPLAY:
                this.lms_menu.SetCommand(LayerMusicCommand.FADE_OUT, 3.0f);
                this.lms_ingame.SetCommand(LayerMusicCommand.FADE_IN, 3.0f);
                break;
            case LayerMusicEvent.PLAY_IN_LONG_TIME:
                this.lms_bonus.SetCommand(LayerMusicCommand.FADE_IN, 10.0f);
                break;
            case LayerMusicEvent.ENTER_REVIVE:
                this.lms_ingame.SetCommand(LayerMusicCommand.FADE_OUT, 0.3f);
                this.lms_bonus.SetCommand(LayerMusicCommand.FADE_OUT, 0.3f);
                this.lms_lose.SetCommand(LayerMusicCommand.FADE_IN, 0.3f);
                break;
            case LayerMusicEvent.REVIVE_SUCCESS:
                this.lms_lose.SetCommand(LayerMusicCommand.FADE_OUT, 0.3f);
                this.lms_ingame.SetCommand(LayerMusicCommand.FADE_IN, 0.3f);
                break;
            case LayerMusicEvent.ENTER_RESULT:
                this.lms_lose.SetCommand(LayerMusicCommand.FADE_OUT, 0.3f);
                this.lms_ingame.SetCommand(LayerMusicCommand.FADE_IN, 0.3f);
                break;
            case LayerMusicEvent.BACK_TO_MAINMENU:
                this.lms_ingame.SetCommand(LayerMusicCommand.FADE_OUT, 1.0f);
                this.lms_menu.SetCommand(LayerMusicCommand.FADE_IN, 1.0f);
                break;
        }
    }

    #endregion

	/// <summary>
	/// Missing keys default to 1. Ambience uses the SFX value, and SetVolume writes the values
	/// straight back to PlayerPrefs.
	/// </summary>
	private void LoadSave()
	{
		this.sfxVolume = PlayerPrefs.GetFloat("SFXVolume", 1f);
		this.musicVolume = PlayerPrefs.GetFloat("MusicVolume", 1f);
		SetVolume("MusicVolume", musicVolume);
		SetVolume("SFXVolume", sfxVolume);
		SetVolume("AmbienceVolume", sfxVolume);
	}
}
