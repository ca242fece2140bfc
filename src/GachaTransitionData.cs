/*
 * Parameter bag handed to the gacha scene. It has no constructor, so the ints start at 0,
 * rareVoiceRoot at false and charaListBack at null until set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャシーンに遷移する際に使用するパラメータクラス
/// </summary>
public class GachaTransitionData
{
    public int gachaType;                               // ガチャ種
    public int gachaTimes;                              // ガチャ回数
    public int useSapphire;                             // ガチャでサファイアを消費することをUIに表示する為に使用
    public int charaDispIndex;                          // 所持キャラ表示位置
    public System.Action charaListBack;                 // 所持キャラ一覧画面へ戻る時に実行するコールバック
    public bool rareVoiceRoot;                          // 高レアキャラ取得ボイスを鳴らすかどうか
}
