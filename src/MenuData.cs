using UnityEngine;

public class MenuData
{
    //1時的に退避させたもの
    #region TemporarilyMembers
    public int bgm;             //!< 音量
    public int se;              //!< 効果音
    public int vibrate;         //!< バイブ on:1 off:0
    /// <summary>
    /// skill and effect use 0 for on, the reverse of vibrate.
    /// </summary>
    public int skill;           //!< スキル演出on/off on:0 off:1
    public int effect;          //!< エフェクト演出　on:0 off:1
    public bool isOpen;         //!< メニューの開始フラグ
    #endregion

    //現状でデータ化できたもの(ここにまとめていく)
    #region DataMembers
    public float bgmVolume;     //!< BGM音量調整度
    public float seVolume;      //!< SoundEffect音量調整度
    public float voiceVolume;   //!< Voice音量調整度
    #endregion

    public MenuData()
    {
        // -1 means not yet loaded, which is different from a real setting of 0.
        this.bgm = -1;
        this.se = -1;
        this.vibrate = -1;
        this.skill = -1;
        this.effect = -1;
        this.isOpen = false;
        this.bgmVolume = -1f;
        this.seVolume = -1f;
        this.voiceVolume = -1f;
    }
}
