/*
 * Persists client-side settings in Unity PlayerPrefs behind a singleton that survives scene loads.
 * Awake destroys any instance that isn't SingletonMonoBehaviour<ClientPrefs>.Instance, keeps the
 * surviving one and creates the UserDataKey and OptionKey helpers, which stay null until then.
 * Most getters write a default into PlayerPrefs when their key is missing, so a read can create a
 * key. OptionKey layers a cache held in DataContainer.menuData over PlayerPrefs and uses -1 as the
 * not-yet-cached marker. The TutorialGuide helpers and the volume functions go to PlayerPrefs
 * directly.
 */
using UnityEngine;

/// <summary>
/// クライアント設定
/// </summary>
public class ClientPrefs : SingletonMonoBehaviour<ClientPrefs>
{
	/// <summary>
	/// キー管理用
	/// </summary>
	public UserDataKey userDataKey;

	/// <summary>
	/// オプション設定用
	/// </summary>
	public OptionKey optionKey;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	void Awake()
	{
		// A duplicate, such as a second copy of this object in a later scene, returns before it
		// can replace the helpers of the kept instance.
		if (this != SingletonMonoBehaviour<ClientPrefs>.Instance)
		{
			//新しくクラスが生成された場合は破棄する
			Destroy(gameObject);
			return;
		}

		// This comes after the duplicate check, so only the kept instance is marked to survive
		// scene loads.
		DontDestroyOnLoad(gameObject);

		this.userDataKey = new UserDataKey();
		this.optionKey = new OptionKey();
	}

	/// <summary>
	/// Clears every PlayerPrefs key, not only those used here. Values already cached in
	/// DataContainer.menuData stay as they are, so OptionKey getters keep returning them.
	/// </summary>
	public static void DeleteAll()
	{
		PlayerPrefs.DeleteAll();
	}

	public int tutorialProgress
	{
		set
		{
			PlayerPrefs.SetInt(ConstantValue.Common.KeyTutorial, value);
		}

		get
		{
			if (PlayerPrefs.HasKey(ConstantValue.Common.KeyTutorial))
			{
				return PlayerPrefs.GetInt(ConstantValue.Common.KeyTutorial);
			}
			else
			{
				// A missing key is created with 0 on the first read, so later HasKey checks see
				// it.
				PlayerPrefs.SetInt(ConstantValue.Common.KeyTutorial, 0);
				return 0;
			}
		}
	}

	public int tutorialQuest
	{
		set
		{
			PlayerPrefs.SetInt(ConstantValue.Common.KeyTutorialQuest, value);
		}

		get
		{
			if (PlayerPrefs.HasKey(ConstantValue.Common.KeyTutorialQuest))
			{
				return PlayerPrefs.GetInt(ConstantValue.Common.KeyTutorialQuest);
			}
			else
			{
				PlayerPrefs.SetInt(ConstantValue.Common.KeyTutorialQuest, 0);
				return 0;
			}
		}
	}

	public class UserDataKey
	{
		DataContainer dataContainer;

		public UserDataKey()
		{
			// The DataContainer reference is taken once here and never refreshed. It reflects
			// whatever Instance returned when ClientPrefs.Awake created this helper. OptionKey
			// captures it the same way.
			dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		}

		public string uid
		{
			get
			{
				// With no stored key the getter returns null whatever userData holds. With a key,
				// userData.Uid wins unless userData is null or its Uid equals string.Empty. For
				// example, "uid" holding A and userData.Uid holding B returns B.
				if (true == PlayerPrefs.HasKey(ConstantValue.Common.KeyUID))
				{
					if (null == dataContainer.userData)
					{
						return PlayerPrefs.GetString(ConstantValue.Common.KeyUID);
					}

					if (string.Empty != dataContainer.userData.Uid)
					{
						return dataContainer.userData.Uid;
					}
					else
					{
						return PlayerPrefs.GetString(ConstantValue.Common.KeyUID);
					}
				}
				else
				{
					return null;
				}
			}
			// Writes only PlayerPrefs, so the getter returns the new value only while userData is
			// null or its Uid is empty.
			set { PlayerPrefs.SetString(ConstantValue.Common.KeyUID, value); }
		}

		public bool CheckUID()
		{
			return PlayerPrefs.HasKey(ConstantValue.Common.KeyUID);
		}

		public void DeleteUID()
		{
			// After removal the getter returns null. dataContainer.userData must be non-null here
			// because its Uid is assigned.
			PlayerPrefs.DeleteKey(ConstantValue.Common.KeyUID);

			dataContainer.userData.Uid = string.Empty;
		}
	}

	/// <summary>
	/// オプション設定用
	/// </summary>
	public class OptionKey
	{
		DataContainer dataContainer;

		public OptionKey()
		{
			dataContainer = SingletonMonoBehaviour<DataContainer>.Instance;
		}

		public int BGMSetting
		{
			set
			{
				// PlayerPrefs and the cache are written only when the value differs from the
				// cache. While the cache is -1, any other value is written, and setting -1 writes
				// nothing.
				if (dataContainer.menuData.bgm != value)
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeyBGM, value);
					dataContainer.menuData.bgm = value;
				}
			}

			get
			{
				// A cached value other than -1 is returned without touching PlayerPrefs. The
				// getter never fills the cache, so until a setter runs every read goes to
				// PlayerPrefs.
				if (dataContainer.menuData.bgm != -1)
				{
					return dataContainer.menuData.bgm;
				}

				if (PlayerPrefs.HasKey(ConstantValue.Common.KeyBGM))
				{
					return PlayerPrefs.GetInt(ConstantValue.Common.KeyBGM);
				}
				else
				{
					// On the first read with no stored key, ON is persisted and then read back.
					PlayerPrefs.SetInt(ConstantValue.Common.KeyBGM, ConstantValue.Menu.Option.ON);
					return PlayerPrefs.GetInt(ConstantValue.Common.KeyBGM);
				}
			}
		}

		/// <summary>
		/// Uses the same cache-then-PlayerPrefs scheme as BGMSetting, as do VibrateSetting,
		/// SkillSetting and EffectSetting, each on its own key.
		/// </summary>
		public int SESetting
		{
			set
			{
				if (dataContainer.menuData.se != value)
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeySE, value);
					dataContainer.menuData.se = value;
				}
			}
			get
			{
				if (dataContainer.menuData.se != -1)
				{
					return dataContainer.menuData.se;
				}

				if (PlayerPrefs.HasKey(ConstantValue.Common.KeySE))
				{
					return PlayerPrefs.GetInt(ConstantValue.Common.KeySE);
				}
				else
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeySE, ConstantValue.Menu.Option.ON);
					return PlayerPrefs.GetInt(ConstantValue.Common.KeySE);
				}
			}
		}

		public int VibrateSetting
		{
			set
			{
				if (dataContainer.menuData.vibrate != value)
				{
					PlayerPrefs.SetInt(ConstantValue.Common.keyVibrate, value);
					dataContainer.menuData.vibrate = value;
				}
			}

			get
			{
				if (dataContainer.menuData.vibrate != -1)
				{
					return dataContainer.menuData.vibrate;
				}

				if (PlayerPrefs.HasKey(ConstantValue.Common.keyVibrate))
				{
					return PlayerPrefs.GetInt(ConstantValue.Common.keyVibrate);
				}
				else
				{
					PlayerPrefs.SetInt(ConstantValue.Common.keyVibrate, ConstantValue.Menu.Option.ON);
					return PlayerPrefs.GetInt(ConstantValue.Common.keyVibrate);
				}
			}
		}

		public int SkillSetting
		{
			set
			{
				if (dataContainer.menuData.skill != value)
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeySkill, value);
					dataContainer.menuData.skill = value;
				}
			}
			get
			{
				if (dataContainer.menuData.skill != -1)
				{
					return dataContainer.menuData.skill;
				}

				if (PlayerPrefs.HasKey(ConstantValue.Common.KeySkill))
				{
					return PlayerPrefs.GetInt(ConstantValue.Common.KeySkill);
				}
				else
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeySkill, ConstantValue.Menu.Option.ON);
					return PlayerPrefs.GetInt(ConstantValue.Common.KeySkill);
				}
			}
		}

		public int EffectSetting
		{
			set
			{
				if (dataContainer.menuData.effect != value)
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeyEffect, value);
					dataContainer.menuData.effect = value;
				}
			}
			get
			{
				if (dataContainer.menuData.effect != -1)
				{
					return dataContainer.menuData.effect;
				}

				if (PlayerPrefs.HasKey(ConstantValue.Common.KeyEffect))
				{
					return PlayerPrefs.GetInt(ConstantValue.Common.KeyEffect);
				}
				else
				{
					PlayerPrefs.SetInt(ConstantValue.Common.KeyEffect, ConstantValue.Menu.Option.ON);
					return PlayerPrefs.GetInt(ConstantValue.Common.KeyEffect);
				}
			}
		}

		public float BGMVolumeSetting
		{
			set
			{
				// The unclamped value is compared with the cache, while SetVolume stores and
				// returns the clamped one. For example, setting 1.5 with the cache at 1.0 passes
				// the check, stores 1.0 and caches 1.0.
				if (dataContainer.menuData.bgmVolume != value)
				{
					float ret = SetVolume(ConstantValue.Common.KeyBGMVolume, value);
					dataContainer.menuData.bgmVolume = ret;
				}
			}

			get
			{
				if (dataContainer.menuData.bgmVolume != -1)
				{
					return dataContainer.menuData.bgmVolume;
				}

				// GetVolume creates the key with Volume.Default, which is 1.0, when it is absent.
				return GetVolume(ConstantValue.Common.KeyBGMVolume);

			}
		}

		public float SEVolumeSetting
		{
			set
			{
				if (dataContainer.menuData.seVolume != value)
				{
					float ret = SetVolume(ConstantValue.Common.KeySEVolume, value);
					dataContainer.menuData.seVolume = ret;
				}
			}
			get
			{
				if (dataContainer.menuData.seVolume != -1)
				{
					return dataContainer.menuData.seVolume;
				}

				return GetVolume(ConstantValue.Common.KeySEVolume);
			}
		}

		public float VoiceVolumeSetting
		{
			set
			{
				if (dataContainer.menuData.voiceVolume != value)
				{
					float ret = SetVolume(ConstantValue.Common.KeyVoiceVolume, value);
					dataContainer.menuData.voiceVolume = ret;
				}
			}
			get
			{
				if (dataContainer.menuData.voiceVolume != -1)
				{
					return dataContainer.menuData.voiceVolume;
				}

				return GetVolume(ConstantValue.Common.KeyVoiceVolume);
			}
		}

	}

	/// <summary>
	/// チュートリアルガイド設定
	/// </summary>
	public class TutorialGuide
	{
		/// <summary>
		/// Any stored value other than UNREAD makes IsUnread return false, not only READ.
		/// </summary>
		public static readonly int UNREAD = 0;
		public static readonly int READ = 1;

		/// <summary>
		/// 未読チェック
		/// </summary>
		/// <param name="keyName">キー名</param>
		/// <returns>未読ならtrue</returns>
		public static bool IsUnread(string keyName)
		{
			if (PlayerPrefs.HasKey(keyName))
			{
				return PlayerPrefs.GetInt(keyName) == UNREAD;
			}
			else
			{
				// The first check creates the key as UNREAD and reports unread, and the key stays
				// that way until SetRead is called.
				PlayerPrefs.SetInt(keyName, UNREAD);
				return true;
			}
		}

		/// <summary>
		/// 既読設定
		/// </summary>
		/// <param name="keyName">キー名</param>
		public static void SetRead(string keyName)
		{
			PlayerPrefs.SetInt(keyName, READ);
		}
	}

	private static float GetVolume(string key)
	{
		if (PlayerPrefs.HasKey(key))
		{
			return PlayerPrefs.GetFloat(key);
		}
		else
		{
			PlayerPrefs.SetFloat(key, ConstantValue.Menu.Volume.Default);
			return PlayerPrefs.GetFloat(key);
		}
	}

	private static float SetVolume(string key, float value)
	{
		// Clamps into [Volume.Min, Volume.Max], that is 0 to 1, so -0.2 becomes 0 and 1.5 becomes
		// 1. The clamped value is both stored and returned, so callers cache exactly what was
		// saved.
		float ret = Mathf.Clamp(value, ConstantValue.Menu.Volume.Min, ConstantValue.Menu.Volume.Max);
		PlayerPrefs.SetFloat(key, ret);
		return ret;
	}

	/// <summary>
	/// 最速リージョン取得
	/// </summary>
	public string PUNCloudBestRegion
	{
		set
		{
			// Uses a literal key instead of a ConstantValue.Common entry. Unlike the other
			// getters, this getter writes no default when the key is missing.
			PlayerPrefs.SetString("PUNCloudBestRegion", value);
		}

		get
		{
			return PlayerPrefs.GetString("PUNCloudBestRegion");
		}
	}

	/// <summary>
	/// ダウンロードTIPS表示開始インデックス
	/// </summary>
	public int DownloadTipsStartIndex
	{
		set
		{
			PlayerPrefs.SetInt(ConstantValue.Common.KeyDownloadTipsStartIndex, value);
		}

		get
		{
			// Follows the same read-or-create-0 pattern as tutorialProgress.
			if (PlayerPrefs.HasKey(ConstantValue.Common.KeyDownloadTipsStartIndex))
			{
				return PlayerPrefs.GetInt(ConstantValue.Common.KeyDownloadTipsStartIndex);
			}
			else
			{
				PlayerPrefs.SetInt(ConstantValue.Common.KeyDownloadTipsStartIndex, 0);
				return 0;
			}
		}
	}
}
