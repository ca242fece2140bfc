/*
 * Plays the viewed character's voice clip sound4 from charaStatusData, never during a screen
 * transition. StartVoice also writes the voice actor name and starts a coroutine that waits until
 * TransitionManager stops transitioning, then plays the clip without checking whether a voice is
 * already playing. PlayVoice skips playback both mid-transition and while a character voice is
 * still playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラ確認時の数値更新に伴う声再生
/// </summary>
public class VoicePlay : MonoBehaviour {
    /// <summary>
    /// ボイスを再生するキャラの名前を代入する
    /// </summary>
	[SerializeField]
	UnityEngine.UI.Text VoiceActerNameText;
    
    /// <summary>
    /// TransitionManagerに登録して声再生判定を実行する
    /// </summary>
    public void StartVoice()
    {
        //ボイスキャラの名前を代入
        VoiceActerNameText.text = SingletonMonoBehaviour<DataContainer>.Instance.charaStatusData.charaData.characterVoiceName;
        //遷移が終わるのを待ってボイスを再生する
        StartCoroutine(PlayStartVoice());
    }

    /// <summary>
    /// 直ボイスを再生する
    /// </summary>
    public void PlayVoice()
    {
        TransitionManager transitionManager = SingletonMonoBehaviour<TransitionManager>.Instance;
        if (transitionManager.IsTransitioning)
        {
            //なにもしない
            return;
        }

        if (!SingletonMonoBehaviour<AudioManager>.Instance.IsCharactorVoicePlayingState())
        {
            SingletonMonoBehaviour<AudioManager>.Instance.playCharactorVoice(SingletonMonoBehaviour<DataContainer>.Instance.charaStatusData.charaData.sound4);
        }
    }
    /// <summary>
    /// ボイスを再生するコルーチン
    /// </summary>
    IEnumerator PlayStartVoice()
    {
        TransitionManager transitionManager = SingletonMonoBehaviour<TransitionManager>.Instance;
        // Checked once per frame; the coroutine belongs to this MonoBehaviour, so deactivating or
        // destroying the object before the transition ends drops the pending playback.
        while (transitionManager.IsTransitioning)
        {
            yield return null;
        }

        //ボイス再生
        SingletonMonoBehaviour<AudioManager>.Instance.playCharactorVoice(SingletonMonoBehaviour<DataContainer>.Instance.charaStatusData.charaData.sound4);
    }
}
