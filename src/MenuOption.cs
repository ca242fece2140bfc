/*
 * Options screen with three volume sliders and three on/off switches for vibration, skill and
 * effect. Awake loads the stored values from ClientPrefs into the sliders, labels and
 * optionSettingList. Start builds changedActionList and applies each switch through SetOption,
 * which swaps the On and Off button objects found by path and then runs that switch's change
 * action to store the value. The enum, the flag array, both path arrays and changedActionList
 * share one index, so their order must match.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class MenuOption : MonoBehaviour
{
	private enum OptionIndex
	{
		Vibrate,
		Skill,
		Effect,
	}

	/// <summary>
	/// Defaults only; Awake overwrites every entry from ClientPrefs.
	/// </summary>
	private bool[] optionSettingList = new bool[] {
		true,
		true,
		true};

	private string[] buttonOnPathList = new string[] {
		"Window/OptionList/Vibration/Button/On",
		"Window/OptionList/Skill/Button/On",
		"Window/OptionList/Effect/Button/On",
	};

	private string[] buttonOffPathList = new string[] {
		"Window/OptionList/Vibration/Button/Off",
		"Window/OptionList/Skill/Button/Off",
		"Window/OptionList/Effect/Button/Off",
	};


	/// <summary>
	/// Built in Start, so SetOption cannot be used before Start has run.
	/// </summary>
	private System.Action[] changedActionList;

	[SerializeField]
	private Slider bgmSlider;
	[SerializeField]
	private Text bgmVolumeText;
	[SerializeField]
	private Slider seSlider;
	[SerializeField]
	private Text seVolumeText;
	[SerializeField]
	private Slider voiceSlider;
	[SerializeField]
	private Text voiceVolumeText;

	private void Awake()
	{
		this.SetSliderValue(SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.BGMVolumeSetting, this.bgmSlider, this.bgmVolumeText);
		this.SetSliderValue(SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SEVolumeSetting, this.seSlider, this.seVolumeText);
		this.SetSliderValue(SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.VoiceVolumeSetting, this.voiceSlider, this.voiceVolumeText);
		// A switch counts as on only when the stored setting equals ON; any other stored value
		// reads as off.
		this.optionSettingList[0] = (ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.VibrateSetting);
		this.optionSettingList[1] = (ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SkillSetting);
		this.optionSettingList[2] = (ConstantValue.Menu.Option.ON == SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.EffectSetting);
	}

	private void SetSliderValue(float value, Slider slider, Text text)
	{
		// The label is ceil(100 × clamped value): 0.333 gives 34, and 1.5 is clamped to 1 and
		// gives 100.
		float num = Mathf.Clamp01(value);
		slider.value = num;
		text.text = Mathf.Ceil(100f * num).ToString();
	}

	private void Start()
	{
		this.changedActionList = new System.Action[]
		{
			new System.Action(this.ChangeSettingVibrate),
			new System.Action(this.ChangeSettingSkill),
			new System.Action(this.ChangeSettingEffect)
		};
		for (int i = 0; i < this.optionSettingList.Length; i++)
		{
			// SetOption also runs each change action, so opening the screen writes the loaded
			// values back to ClientPrefs and applies the vibration mute to AudioManager.
			this.SetOption(i, this.optionSettingList[i]);
		}
	}

	public void OnValueChangeBGMVolume(float value)
	{
		this.ChangeSettingBGMVolume(value);
	}

	public void OnValueChangeSEVolume(float value)
	{
		this.ChangeSettingSEVolume(value);
	}

	public void OnValueChangeVoiceVolume(float value)
	{
		this.ChangeSettingVoiceVolume(value);
	}

	public void OnClickVibrate()
	{
		this.OptionSettingToggle(MenuOption.OptionIndex.Vibrate);
	}

	public void OnClickSkill()
	{
		this.OptionSettingToggle(MenuOption.OptionIndex.Skill);
	}

	public void OnClickEffect()
	{
		this.OptionSettingToggle(MenuOption.OptionIndex.Effect);
	}

	private void OptionSettingToggle(MenuOption.OptionIndex optionIndex)
	{
		int num = (int)optionIndex;
		// Toggles by passing the opposite of the current flag to SetOption.
		if (this.optionSettingList[num])
		{
			this.SetOption(num, false);
		}
		else
		{
			this.SetOption(num, true);
		}
	}

	/// <summary>
	/// Transform.Find returns null when a path does not match, so both the On and the Off objects
	/// must exist under these paths.
	/// </summary>
	private void SetOption(int optionIndex, bool value)
	{
		if (value)
		{
			this.optionSettingList[optionIndex] = value;
			base.transform.Find(this.buttonOnPathList[optionIndex]).gameObject.SetActive(true);
			base.transform.Find(this.buttonOffPathList[optionIndex]).gameObject.SetActive(false);
		}
		else
		{
			this.optionSettingList[optionIndex] = value;
			base.transform.Find(this.buttonOnPathList[optionIndex]).gameObject.SetActive(false);
			base.transform.Find(this.buttonOffPathList[optionIndex]).gameObject.SetActive(true);
		}
		// Runs after the flag is updated, because every change action reads optionSettingList.
		this.changedActionList[optionIndex]();
	}

	private void ChangeSettingBGMVolume(float value)
	{
		float num = Mathf.Clamp01(value);
		this.bgmVolumeText.text = Mathf.Ceil(100f * num).ToString();
		SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.BGMVolumeSetting = num;
		SingletonMonoBehaviour<AudioManager>.Instance.SetBGMVolume(num);
	}

	private void ChangeSettingSEVolume(float value)
	{
		float num = Mathf.Clamp01(value);
		this.seVolumeText.text = Mathf.Ceil(100f * value).ToString();
		SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SEVolumeSetting = num;
		SingletonMonoBehaviour<AudioManager>.Instance.SetSEVolume(num);
	}

	private void ChangeSettingVoiceVolume(float value)
	{
		float num = Mathf.Clamp01(value);
		this.voiceVolumeText.text = Mathf.Ceil(100f * value).ToString();
		SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.VoiceVolumeSetting = num;
		SingletonMonoBehaviour<AudioManager>.Instance.SetVoiceVolume(num);
	}

	private void ChangeSettingVibrate()
	{
		if (this.optionSettingList[0])
		{
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.VibrateSetting = ConstantValue.Menu.Option.ON;
			// The mute flag is the inverse of the setting: ON unmutes vibration.
			SingletonMonoBehaviour<AudioManager>.Instance.muteVibrate(false);
		}
		else
		{
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.VibrateSetting = ConstantValue.Menu.Option.OFF;
			SingletonMonoBehaviour<AudioManager>.Instance.muteVibrate(true);
		}
	}

	/// <summary>
	/// Skill and effect are only stored in ClientPrefs; no manager is called here.
	/// </summary>
	private void ChangeSettingSkill()
	{
		if (this.optionSettingList[1])
		{
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SkillSetting = ConstantValue.Menu.Option.ON;
		}
		else
		{
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.SkillSetting = ConstantValue.Menu.Option.OFF;
		}
	}

	private void ChangeSettingEffect()
	{
		if (this.optionSettingList[2])
		{
			Debug.Log("MenuOption::ChangeSettingEffect() true ");
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.EffectSetting = ConstantValue.Menu.Option.ON;
		}
		else
		{
			Debug.Log("MenuOption::ChangeSettingEffect() false ");
			SingletonMonoBehaviour<ClientPrefs>.Instance.optionKey.EffectSetting = ConstantValue.Menu.Option.OFF;
		}
	}
}
