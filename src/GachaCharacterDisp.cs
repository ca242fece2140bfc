/*
 * Fills the gacha character detail screen for the result at gachaTransitionData.charaDispIndex,
 * then plays that character's voice. Start must run SetCharacterData before it builds the voice
 * coroutine, because that call sets voiceID. OnDestroy stops the voice and the coroutine if one
 * was started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**********************************************************************
 * Class Name    : GachaCharacterDisp
 * 
 **********************************************************************/
public class GachaCharacterDisp : MonoBehaviour
{
    // ステータスチャートの状態
    private const int stateNum = 5;

    // ポリゴンサイズ
    private const float polygonSize = 180f;
    // 中央寄せ調整
    private const float extraPosZ = -1f;

    [SerializeField] Image characterImage;
    [SerializeField] Image jobIcon;
    [SerializeField] Text jobName;
    [SerializeField] Text characterName;
    [SerializeField] Text characterDescription;
	[SerializeField] Text characterVoiceText;		// キャラ本ボイスの文
    [SerializeField] Image PotentialLevelImage;
    [SerializeField] UseStatusChart statusChart;

    private DataContainer dataContainer;
	private string voiceID;	//対象キャラのボイスファイル名

	private IEnumerator playCharaVoice;	//キャラボイス再生コルーチン



	//-------------------------------------------------------------------------
	// Method
	//-------------------------------------------------------------------------
	private void Start()
	{
        SetCharacterData();

		playCharaVoice = PlayCharaVoice(voiceID);
		StartCoroutine(playCharaVoice);
	}

	//コルーチンの中でシーン遷移終了時に落ちる可能性あるため
	private void OnDestroy()
	{
		// Checks that the AudioManager instance is not null before stopping the voice, then stops
		// the coroutine and clears the field.
		if(playCharaVoice != null)
		{
			if(SingletonMonoBehaviour<AudioManager>.Instance != null)
				SingletonMonoBehaviour<AudioManager>.Instance.StopVoice(null);
			StopCoroutine(playCharaVoice);
			playCharaVoice = null;
		}
	}

    private void SetCharacterData()
    {
        int charaIndex = SingletonMonoBehaviour<DataContainer>.Instance.gachaTransitionData.charaDispIndex;
        GachaChara data = SingletonMonoBehaviour<DataContainer>.Instance.gachaData.gachaCharaList[charaIndex];

		//キャラクターステータスを表示させるのに使用
		int[] stateList = new int[5];

		//キャラクターステータスを格納
		stateList[0] = data.hitpoint;
		// The chart order is hit points, attack, defense, heal, agility. The array goes to
		// CreateCharacterStatus with polygon size 180 and a z offset of -1.
		stateList[1] = data.attack;
		stateList[2] = data.defense;
		stateList[3] = data.heal;
		stateList[4] = data.agility;

		//キャラクターレベル格納
		int level = data.potentialLevelId;
		//キャラクターのボイスのファイル名を格納する。
		voiceID = data.sound4;

		characterName.text = data.characterName;
		characterDescription.text = data.description;
		characterImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(data.image1);
		jobIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(data.jobImage1);
		jobName.text = data.jobName;
		characterVoiceText.text = "CV: " + data.characterVoiceName;

		//キャラのステータス表示作る
		statusChart.CreateCharacterStatus(
			stateList,
			polygonSize,
			new Vector3(0f, 0f, extraPosZ),
			"CharacterData/CharacterStatus/Abillity",
			false);

		string cLevel = string.Empty;
		// Levels 1 to 6 map to E, D, C, B, A, S. For example, level 5 loads "PotensialLevelA" from
		// UI_Party. Any other level leaves cLevel empty, so the sprite name is just
		// "PotensialLevel".
		switch(level)
		{
			case 1:
				cLevel = "E";
				break;
			case 2:
				cLevel = "D";
				break;
			case 3:
				cLevel = "C";
				break;
			case 4:
				cLevel = "B";
				break;
			case 5:
				cLevel = "A";
				break;
			case 6:
				cLevel = "S";
				break;
		}
		PotentialLevelImage.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("UI_Party", "PotensialLevel" + cLevel);
    }

    /// <summary>
    /// Polls IsSEPlaying(null) once per frame and plays the character voice only after it returns
    /// false, so the voice does not start while that check still reports a sound effect playing.
    /// </summary>
    private IEnumerator PlayCharaVoice(string voiceID)
	{
		//PVが終わる前にガチャが動作待機
		while(SingletonMonoBehaviour<AudioManager>.Instance.IsSEPlaying(null))
			yield return null;

		SingletonMonoBehaviour<AudioManager>.Instance.playCharactorVoice(voiceID);
	}
}
