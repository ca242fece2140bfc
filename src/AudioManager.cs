using System;
using UnityEngine;
using UnityEngine.Audio;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SE再生条件を保持するクラス
/// </summary>
public class SEListItem
{
    public string name;
    public float volume;
}

/// <summary>
/// 再生中のAudio情報を保持するクラス
/// </summary>
public class PlayingListItem
{
    public string name;
    public float delayTime;
    public AudioSource sources;
    public int sourceIndex;
}

/// <summary>
/// BGM, SE ボイスの管理を行うクラス
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	// AudioMixer参照用
	private const string MASTER_MIXER_NAME = "Master";

	// BGM用
	private const string BGM_MIXER_NAME = "BGM";

	// SE用
	private const string SE_MASTER_MIXER_NAME = "SEMaster";
	/// <summary>
	/// Mixer parameter names are zero-padded to two digits, e.g. index 0 gives "SE01" and index 11
	/// gives "SE12".
	/// </summary>
	private const string SE_MIXER_NAME_FORMAT = "SE{0:00}";

	// Voice用
	private const string VOICE_MASTER_MIXER_NAME = "VoiceMaster";
	private const string VOICE_MIXER_NAME_FORMAT = "Voice{0:00}";

	// 紐付けるAudioMixer、AudioSource
	[SerializeField] private AudioMixer mixer = null;
	[SerializeField] private AudioSource bgmSource = null;
	[SerializeField] private AudioSource[] seSourceList = null;
	[SerializeField] private AudioSource[] voiceSourceList = null;

    // ミュートフラグ
    private bool seMuteFlg = false;
    private bool voiceMuteFlg = false;
	private bool vibrateMuteFlg = false;

    // 再生中音声情報リスト
    private List<PlayingListItem> playingSEList = new List<PlayingListItem>();
    private List<PlayingListItem> playingVoiceList = new List<PlayingListItem>();

	// 再生中のBGM名（停止中は空文字)
	private string currentBGMName = string.Empty;
	// 次に再生するBGM名
	private string nextBGMName = null;


    // キャラボイス再生中のBGM音量調整用
    [SerializeField]
    private const float BGM_FADE_TIME = 0.5f;
    [SerializeField]
    private const float BGM_FADE_UNDER_LIMIT_VOLUME = 0.5f;
    /// <summary>
    /// These three fields are not read anywhere in this class.
    /// </summary>
    private float bgmValumeSaveTime = 0f;
    private bool bgmSaveControlFlag = false;
    private Coroutine fadeCor = null;
    private Coroutine bgmSaveCor = null;
    private float bgmSaveStartVolume = 0f;

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Awake()
    {
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    private void Start()
    {
		// BGM音量取得
		float volBgm = GetAudioVolumeSettingValue(ConstantValue.Common.KeyBGMVolume);
		SetBGMVolume(volBgm);
		// SE音量取得
		float volSE = GetAudioVolumeSettingValue(ConstantValue.Common.KeySEVolume);
        SetSEVolume(volSE);
		// Voice音量取得
		float volVoice = GetAudioVolumeSettingValue(ConstantValue.Common.KeyVoiceVolume);
		SetVoiceVolume(volVoice);
		// 振動設定取得
		bool vibrateSet = GetAudioSettingValue(ConstantValue.Common.keyVibrate);
		muteVibrate(!vibrateSet);
	}

	/// <summary>
	/// 設定されているしない or 設定なしの場合は基本的に許可取得
	/// </summary>
	/// <returns><c>true</c>, if audio setting value was gotten, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	private bool GetAudioSettingValue(string key) {
		if (PlayerPrefs.HasKey(key) == true) {
			// Any stored value other than ON counts as off.
			return PlayerPrefs.GetInt(key) == ConstantValue.Menu.Option.ON ? true : false;
		}
		// A missing key is written as ON so later reads agree with the default returned here.
		PlayerPrefs.SetInt(key, ConstantValue.Menu.Option.ON);
		return true;
	}

	/// <summary>
	/// 設定されているボリューム or 設定なしの場合は基本的にデフォルト値で返す
	/// </summary>
	/// <returns><c>true</c>, if audio setting value was gotten, <c>false</c> otherwise.</returns>
	/// <param name="key">Key.</param>
	private float GetAudioVolumeSettingValue(string key) {
		if (PlayerPrefs.HasKey(key) == true) {
			return PlayerPrefs.GetFloat(key);
		}
		// The default is also saved, so the first launch fixes the stored value.
		PlayerPrefs.SetFloat(key, ConstantValue.Menu.Volume.Default);
		return ConstantValue.Menu.Volume.Default;
	}

	/// <summary>
	/// 更新処理
	/// </summary>
	private void Update()
	{
        // Each cleanup removes at most one finished entry per frame, so several ending together
        // are cleared over several frames.
        DeletePlayedSE();
		DeletePlayedVoice();
    }

	/// <summary>
	/// BGM用のマスター音量設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetBGMMasterVolume(float volume)
	{
		SetMixerVolume(BGM_MIXER_NAME, volume);
	}

	/// <summary>
	/// SE用のマスター音量設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetSEMasterVolume(float volume)
	{
		SetMixerVolume(SE_MASTER_MIXER_NAME, volume);
	}

	/// <summary>
	/// Voice用のマスター音量設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetVoiceMasterVolume(float volume)
	{
		SetMixerVolume(VOICE_MASTER_MIXER_NAME, volume);
	}

	/// <summary>
	/// SE用の音量設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	private void SetSEVolume(int index, float volume)
	{
		// SEの数値を超えないように補正
		var numString = string.Format(SE_MIXER_NAME_FORMAT, Mathf.Clamp(index, 0, seSourceList.Length) + 1);
		SetMixerVolume(numString, volume);
	}

	/// <summary>
	/// Voice用の音量設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	private void SetVoiceVolume(int index, float volume)
	{
		// Voiceの数値を超えないように補正
		var numString = string.Format(VOICE_MIXER_NAME_FORMAT, Mathf.Clamp(index, 0, voiceSourceList.Length) + 1);
		SetMixerVolume(numString, volume);
	}

	/// <summary>
	/// AudioMixerから鳴らす種別の音量設定
	/// </summary>
	/// <param name="groupName">Group name.</param>
	/// <param name="volume">Volume.</param>
	private void SetMixerVolume(string groupName, float volume)
	{
		float vol = Mathf.Clamp01(volume);
		// UIのスライダーと音量通りになるように対数関数を噛ませる
		float vDb = (volume <= 0.0625f) ? -80.0f : 20.0f*Mathf.Log(vol, 2);
		mixer.SetFloat(groupName, vDb);
    }

	/// <summary>
	/// AudioMixerから鳴らす種別の音量取得
	/// </summary>
	/// <param name="groupName">Group name.</param>
	private float GetMixerVolume(string groupName)
	{
		float getVolume = 0f;
		bool ret = mixer.GetFloat(groupName, out getVolume);
		if (ret)
		{
			// Inverse of the mapping in SetMixerVolume, e.g. -20 dB gives 0.5; -80 dB or lower
			// gives 0.
			float vol = (getVolume <= -80f) ? 0f : Mathf.Pow(2f, getVolume / 20f);
			return Mathf.Clamp01(vol);
		}
		// An unknown or unexposed mixer parameter reads as volume 0.
		return 0f;
    }

	/// <summary>
	/// BGMを切り替えて再生
	/// </summary>
	/// <param name="bgmId">Background music identifier.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	/// <param name="transit">If set to <c>true</c> transit.</param>
	public void TransitionBGM(string bgmId, bool loop = true, float fadeOutTime = 0.3f, float fadeInTime = 0.3f)
	{
		// 再生中のBGMと同じBGMが再生リクエストされた場合、処理をスキップ
		if (bgmSource.isPlaying && currentBGMName == bgmId) {
			return ;
		}

		bgmSource.loop = loop;
		nextBGMName = bgmId;

		// A null id still updates loop and nextBGMName but starts no fade, so current music keeps
		// playing.
		if (bgmId != null) {
			FadeOutAndIn(fadeOutTime, fadeInTime, true);
		}
	}

	/// <summary>
	/// BGMを再生
	/// </summary>
	/// <param name="bgmId">Background music identifier.</param>
	/// <param name="loop">If set to <c>true</c> loop.</param>
	/// <param name="transit">If set to <c>true</c> transit.</param>
	public void PlayBGM(string bgmId, bool loop = true, float fadeInTime = 0.3f, float fadeOutTime = 0.3f)
	{
		//再生中のBGMと同じBGMが再生リクエストされた場合、処理をスキップ
		if ((bgmSource.clip != null) && (currentBGMName == bgmId)) {
			return ;
		}

		bgmSource.loop = loop;
		nextBGMName = bgmId;
		FadeOutAndIn(fadeOutTime, fadeInTime);
	}

	/// <summary>
	/// BGM再生の開始を指示
	/// </summary>
	/// <param name="volume">Volume.</param>
	/// <param name="fadeIn">Fade in.</param>
	private void StartBGM(float volume = 1f, float fadeIn = 0f)
	{
		// StopBGM and null requests leave nextBGMName empty, so the fade-in step ends here with
		// the music faded out.
		if (string.IsNullOrEmpty(nextBGMName)) {
			return ;
		}
		// BGM取得
		AudioClip bgm = SingletonMonoBehaviour<ResourceManager>.Instance.GetAudioClip(nextBGMName);

		// If the clip cannot be loaded, nextBGMName is kept and the previous clip stays on the
		// source at volume 0.
		if (bgm == null) {
			return ;
		}

        bgmSource.clip = bgm;
		bgmSource.Play();
		currentBGMName = nextBGMName;
		nextBGMName = null;
		FadeBGMVolume(volume, fadeIn);
    }

	/// <summary>
	/// BGM再生の停止を指示
	/// </summary>
	/// <param name="fadeOut">Fade out.</param>
	public void StopBGM(float fadeOut = 0f)
	{
		FadeBGMVolume(0f, fadeOut);
		// Clearing the name lets the next PlayBGM of the same track restart it.
		currentBGMName = string.Empty;
    }

    #region キャラボイス再生中 BGM音量調整
    public bool IsCharactorVoicePlayingState()
    {
        return bgmSaveControlFlag;
    }

    public void playCharactorVoice(string argsSoundID)
    {
        // Set before the coroutine starts so callers see the ducking state at once.
        bgmSaveControlFlag = true;

        // Restarting keeps the volume captured before the first ducking, so the later fade-in
        // returns to that level.
        if (null != bgmSaveCor)
        {
            StopCoroutine(bgmSaveCor);
        }
        else
        {
            bgmSaveStartVolume = GetMixerVolume(BGM_MIXER_NAME);
        }

        bgmSaveCor = StartCoroutine(bgmVolumeControl(argsSoundID));
    }

    private IEnumerator bgmVolumeControl(string argsSoundID)
    {
        float bgmStartVolume = bgmSaveStartVolume;
        float bgmMixerVolume = bgmStartVolume;

        // BGM音量フェードアウト
        while (BGM_FADE_UNDER_LIMIT_VOLUME < bgmMixerVolume)
        {
            // 0.5秒かけてフェードアウト
            bgmMixerVolume -= Time.deltaTime / BGM_FADE_TIME;

            if (bgmMixerVolume <= BGM_FADE_UNDER_LIMIT_VOLUME)
            {
                // 下限音量以下にならない
                SetMixerVolume(BGM_MIXER_NAME, BGM_FADE_UNDER_LIMIT_VOLUME);
                break;
            }

            SetMixerVolume(BGM_MIXER_NAME, bgmMixerVolume);

            yield return null;
        }

        // voice再生
        AudioSource retVoice = PlayVoice(argsSoundID, 1f, false);

        // Waits a moment so isPlaying is checked only after playback has begun.
        yield return new WaitForSeconds(0.1f);

        if (null != retVoice)
        {
            while (retVoice.isPlaying)
            {
                yield return null;
            }
        }
        else
        {
            Debug.LogWarning("AudioManager::bgmVolumeControl sound ID (" + argsSoundID + ") is not Found");
            bgmSaveControlFlag = false;
            yield break;
        }

        bgmSaveControlFlag = false;

        // BGM音量フェードイン
        bgmMixerVolume = GetMixerVolume(BGM_MIXER_NAME);
        // Raises the volume back at the same rate, never past the level captured before ducking.
        while (bgmMixerVolume < bgmStartVolume)
        {
            // 0.5秒かけてフェードイン
            bgmMixerVolume += Time.deltaTime / BGM_FADE_TIME;

            if (bgmMixerVolume >= bgmStartVolume)
            {
                // キャラボイス再生前のBGM音量以上にならない
                SetMixerVolume(BGM_MIXER_NAME, bgmStartVolume);
                break;
            }

            SetMixerVolume(BGM_MIXER_NAME, bgmMixerVolume);

            yield return null;
        }
        bgmSaveCor = null;
    }
    #endregion

    #region SE 再生、停止
    /// <summary>
    /// SEを再生
    /// </summary>
    /// <param name="seName">SE asset name.</param>
    /// <param name="volume">SE volume.</param>
    /// <param name="argsLoopFlag">If set to <c>true</c> arism loop flag.</param>
    public AudioSource PlaySE(string seName, float volume = 1f, bool argsLoopFlag = false)
	{
		return PlayAudio(seName, volume, argsLoopFlag, seSourceList, playingSEList);
	}

	/// <summary>
	/// Voiceを再生
	/// </summary>
	/// <param name="voiceName">Voice asset name.</param>
	/// <param name="volume">Voice volume.</param>
	/// <param name="argsLoopFlag">If set to <c>true</c> arism loop flag.</param>
	public AudioSource PlayVoice(string voiceName, float volume = 1f, bool argsLoopFlag = false)
    {
		return PlayAudio(voiceName, volume, argsLoopFlag, voiceSourceList, playingVoiceList);
	}

	/// <summary>
	/// 指定のリストに対してAudioを再生
	/// </summary>
	/// <returns>再生したAudioSource, nullの場合は再生に失敗した場合</returns>
	/// <param name="name">Name.</param>
	/// <param name="volume">Volume.</param>
	/// <param name="argsLoopFlag">If set to <c>true</c> arism loop flag.</param>
	/// <param name="sourceList">Source list.</param>
	/// <param name="playingList">Playing list.</param>
	private AudioSource PlayAudio(string name, float volume, bool argsLoopFlag, AudioSource[] sourceList, List<PlayingListItem> playingList)
	{
		// 音声取得
		AudioClip clip = SingletonMonoBehaviour<ResourceManager>.Instance.GetAudioClip(name);
		if (null == clip) {
			return null;
		}
		// 再生に使用するソースを取得
		int index = GetSourceIndex(sourceList, playingList);
		// When every source is busy, the oldest entry in the playing list is stopped and its
		// source reused; with an empty list, source 0 is taken over.
		AudioSource source = sourceList[index];
		source.clip = clip;
		source.volume = volume;
        // New sources take the current mute flag so a sound started while muted stays silent.
        source.mute = (sourceList == voiceSourceList) ? voiceMuteFlg : seMuteFlg;

		var item = new PlayingListItem();
		item.name = name;
		item.sourceIndex = index;
		item.sources = source;
		// Loop is set on the shared source, so it carries over until the next PlayAudio on that
		// source.
		item.sources.loop = argsLoopFlag;
		playingList.Add(item);
		source.Play();

		return source;
	}

	/// <summary>
	/// 再生に利用可能なソースのインデックスをゲット
	/// </summary>
	/// <returns>利用可能なソースのインデックス</returns>
	/// <param name="sourceList">Source list.</param>
	/// <param name="playingList">Playing list.</param>
	private int GetSourceIndex(AudioSource[] sourceList, List<PlayingListItem> playingList)
	{
		int sourceIndex = -1;
		for (int i = 0; i < sourceList.Length; i++)
        {
			if (!sourceList[i].isPlaying)
            {
				sourceIndex = i;
				break;
			}
		}
		if (sourceIndex < 0)
        {
			if (playingList != null && playingList.Count > 0)
            {
				// Entries are added in play order, so index 0 is the oldest sound still tracked.
				sourceIndex = playingList[0].sourceIndex;
				sourceList[sourceIndex].Stop();
				playingList.RemoveAt(0);
			}
			else
            {
				sourceIndex = 0;
			}
		}

		return sourceIndex;
    }

	/// <summary>
	/// SEリストを再生
	/// </summary>
	/// <param name="seIdList">Se identifier list.</param>
	public void PlayListSE(List<SEListItem> seIdList)
	{
		StartCoroutine(startListSE(seIdList));
	}

	/// <summary>
	/// SE再生条件作成
	/// </summary>
	/// <returns>SE再生条件</returns>
	/// <param name="name">Se name.</param>
	/// <param name="volume">Volume.</param>
	public static SEListItem makeSEListItem(string name, float volume = 1f)
	{
		var retObj = new SEListItem ();
		retObj.name = name;
		retObj.volume = volume;
		return retObj;
	}

	/// <summary>
	/// 指定したSEを停止
	/// </summary>
	/// <param name="name">Se id (nullor空文字で再生中のSEをすべて停止)</param>
	public void StopSE(string name = null)
	{
		StopAudio(name, playingSEList);
    }

	/// <summary>
	/// 指定したVoiceを停止
	/// </summary>
	/// <param name="name">Voice id (nullor空文字で再生中のVoiceをすべて停止)</param>
	public void StopVoice(string name = null)
	{
		StopAudio(name, playingVoiceList);
    }

	/// <summary>
	/// 再生中リストから指定のオーディオを停止させる
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="playingList">Playing list.</param>
	private void StopAudio(string name, List<PlayingListItem> playingList)
    {
        if (string.IsNullOrEmpty(name))
        {
            // 再生中オーディオ全て停止
            playingList.ForEach(s => s.sources.Stop());
			// リストが破棄されないように clear は呼ばない（各オーディオの DeletePlayedAudio で破棄されます）
        }
        else
        {
            // 再生中オーディオを検索して停止
            for (int index = 0; index < playingList.Count; index++)
            {
                // Only the first entry with this name is stopped; other copies keep playing.
                if (playingList[index].name == name)
                {
                    playingList[index].sources.Stop();
                    break;
                }
            }
        }
    }
    #endregion

    #region 再生チェック 
    /// <summary>
    /// 指定のSE番号の再生状況を返す
    /// </summary>
    /// <returns><c>true</c>, if SE playing was ised, <c>false</c> otherwise.</returns>
    /// <param name="argsName">SE番号　指定なしの場合は再生中のSEがあるかを返す</param>
    public bool IsSEPlaying(string argsName = null)
    {
		return IsAudioPlaying(argsName, playingSEList);
    }

	/// <summary>
	/// 指定のVoice番号の再生状況を返す
	/// </summary>
	/// <returns><c>true</c>, if Voice playing was ised, <c>false</c> otherwise.</returns>
	/// <param name="argsName">Voice番号　指定なしの場合は再生中のVoiceがあるかを返す</param>
	public bool IsVoicePlaying(string argsName = null)
	{
		return IsAudioPlaying(argsName, playingVoiceList);
	}

	/// <summary>
	/// 指定のリストから再生状況をチェック
	/// </summary>
	/// <returns><c>true</c>, if audio playing was ised, <c>false</c> otherwise.</returns>
	/// <param name="argsName">Arguments name.</param>
	/// <param name="playingList">Playing list.</param>
	private bool IsAudioPlaying(string argsName, List<PlayingListItem> playingList)
	{
		if (string.IsNullOrEmpty(argsName))
		{
			// With no name this reports tracked entries, which can include sounds already stopped
			// but not yet removed by Update.
			if (playingList.Count > 0)
			{
				return true;
			}
		}
		else
		{
			// 不正データは消す
			playingList.RemoveAll(x => x == null);
            if (playingList.Count == 0)
            {
                return false;
            }
            List<PlayingListItem> resultList;
            resultList = playingList.FindAll(x => x.name == argsName);
			if (null != resultList && resultList.Count > 0)
			{
				return true;
			}
		}

		return false;
    }
    #endregion

    #region 振動関係
    // 端末の振動開始
    public void vibration(long time = 0)
    {
        if (false == vibrateMuteFlg && SystemInfo.supportsVibration)
        {
            Handheld.Vibrate();
        }
    }
    #endregion

    #region ボリューム関係
    /// <summary>
    /// BGMの音量を設定
    /// </summary>
    /// <param name="volume">Volume.</param>
    public void SetBGMVolume(float volume)
	{
		// Exactly zero mutes the source; small nonzero values are silenced only through the -80 dB
		// mixer floor.
		var muteFlg = (volume == 0f);
		muteBGM(muteFlg);
		SetBGMMasterVolume(volume);
    }

	/// <summary>
	/// SEの音量を一括で設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetSEVolume(float volume)
    {
		var muteFlg = volume == 0f;
		muteSE(muteFlg);
		SetSEMasterVolume(volume);
    }

	/// <summary>
	/// Voiceの音量を一括で設定
	/// </summary>
	/// <param name="volume">Volume.</param>
	public void SetVoiceVolume(float volume)
	{
		var muteFlg = volume == 0f;
		muteVoice(muteFlg);
		SetVoiceMasterVolume(volume);
	}

	/// <summary>
	/// BGMのミュートフラグ設定
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void muteBGM(bool flg)
    {
        bgmSource.mute = flg;
    }

	/// <summary>
	/// SEのミュートフラグ設定
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void muteSE(bool flg)
	{
        seMuteFlg = flg;
		for (int i = 0; i < seSourceList.Length; i++) {
			seSourceList [i].mute = seMuteFlg;
		}
    }

	/// <summary>
	/// Voiceのミュートフラグ設定
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void muteVoice(bool flg)
	{
		voiceMuteFlg = flg;
		for (int i = 0; i < voiceSourceList.Length; i++) {
			voiceSourceList [i].mute = voiceMuteFlg;
		}
	}

	/// <summary>
	/// 振動のミュートフラグ設定
	/// </summary>
	/// <param name="flg">If set to <c>true</c> flg.</param>
	public void muteVibrate(bool flg)
    {
        vibrateMuteFlg = flg;
    }
    #endregion

    #region SE再生終了チェック 
    /// <summary>
    /// SEリスト再生処理
	/// リストに登録されたSEを順番に再生する
    /// </summary>
    /// <returns><c>null</c>, if list S was ised, <c>false</c> otherwise.</returns>
    /// <param name="seNameList">Se number list.</param>
    IEnumerator startListSE(List<SEListItem> seNameList)
    {
        // Each sound starts only after the previous one ends; a sound that fails to load is
        // skipped at once. A looping sound would block the rest forever.
        for (int i = 0; i < seNameList.Count; i++)
        {
			AudioSource source = PlaySE(seNameList[i].name, seNameList[i].volume);
			while(source != null && source.isPlaying) {
				yield return null;
			}
        }
    }

	/// <summary>
	/// SEの再生終了チェック
	/// </summary>
	private void DeletePlayedSE()
	{
		DeletePlayedAudio(playingSEList);
	}

	/// <summary>
	/// Voiceの再生終了チェック
	/// </summary>
	private void DeletePlayedVoice()
	{
		DeletePlayedAudio(playingVoiceList);
    }

	/// <summary>
	/// 指定したオーディオの再生が終了したら破棄
	/// </summary>
	/// <param name="playingList">Playing list.</param>
	private void DeletePlayedAudio(List<PlayingListItem> playingList)
    {
		if (playingList != null && playingList.Count > 0)
        {
			for (int i = 0; i < playingList.Count; i++)
            {
				// Stops after the first removal so the loop never continues over shifted indexes.
				if (!playingList[i].sources.isPlaying)
                {
					playingList.RemoveAt(i);
					break;
				}
			}
		}
    }
    #endregion

    #region 音量フェード関係
	/// <summary>
	/// BGMをフェードアウト&インを行います
	/// </summary>
	/// <param name="fadeOutTime">フェードアウトタイム</param>
	/// <param name="fadeInTime">フェードインタイム</param>
	/// <param name="waitTransition">画面遷移終了まで待機するかどうか</param>
	private void FadeOutAndIn(float fadeOutTime = 0.3f, float fadeInTime = 0.3f, bool waitTransition = false) {
		// 前回のフェードが中途半端に残っている場合は、前回のBGMが流れてしまうので中止する
		if (fadeCor != null) StopCoroutine(fadeCor);
		fadeCor = StartCoroutine(CoFadeOutAndIn(fadeOutTime, fadeInTime, waitTransition));
    }

	/// <summary>
	/// BGMをフェードアウト&インを行います
	/// </summary>
	/// <param name="fadeOutTime">フェードアウトタイム</param>
	/// <param name="fadeInTime">フェードインタイム</param>
	/// <param name="waitTransition">画面遷移終了まで待機するかどうか</param>
	private IEnumerator CoFadeOutAndIn(float fadeOutTime = 0.3f, float fadeInTime = 0.3f, bool waitTransition = false) {
		// フェードアウトを待機
		yield return StartCoroutine(CoFadeBGMVolume(0, fadeOutTime));

		// 遷移終了を待機
		yield return new WaitWhile(() => {
			// Waiting is skipped unless the caller asked for it, so PlayBGM fades straight back
			// in.
			return waitTransition && SingletonMonoBehaviour<TransitionManager>.Instance.IsTransitioning;
		});

		// フェードイン
		StartBGM(1f, fadeInTime);
	}

	/// <summary>
	/// BGMのボリュームをフェードで調整します
	/// </summary> 
	/// <param name="targetVolume">フェード後のボリューム</param>
	/// <param name="fadeTime">フェードが完了するまでの時間</param>
	private void FadeBGMVolume(float targetVolume, float fadeTime = 0.3f)
	{
		// 前回のフェードが中途半端に残っている場合は、前回の続きからフェード始まってしまうので中止する
		if (fadeCor != null) StopCoroutine(fadeCor);
		fadeCor = StartCoroutine(CoFadeBGMVolume(targetVolume, fadeTime));
	}

	private IEnumerator CoFadeBGMVolume(float targetVolume, float fadeTime) {
		// A zero or negative time sets the volume at once.
		if (fadeTime <= 0) {
			bgmSource.volume = targetVolume;
			yield break;
		}

		float currentVolume = bgmSource.volume;
		float diff = Math.Abs(targetVolume - currentVolume);
		float passedTime = 0f;
		int sign = targetVolume > currentVolume ? 1 : -1;

		while (passedTime < fadeTime) {
			// Steps scale with the frame time so the fade takes about fadeTime seconds regardless
			// of frame rate; the last step may overshoot, which the assignment after the loop
			// corrects.
			float amount = diff * (Time.deltaTime / fadeTime);
			bgmSource.volume += amount * sign;
			passedTime += Time.deltaTime;
			yield return null;
		}
		bgmSource.volume = targetVolume;

		if (targetVolume <= 0) {
			// 音を 0 にしてもループサウンドを1ループ流してるのが聴こえてしまうので
			// ここで時間を初期化する。
			bgmSource.time = 0;
		}
	}
    #endregion
}
