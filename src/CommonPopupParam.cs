/*
 * Serializable settings for one popup, edited in the inspector as an element of
 * CommonPopupController's array: message, width, offset, three margins and the buttons. A width of
 * 0 means unset and becomes 850 at initialization.
 */
using System;
using UnityEngine;

using UnityEngine.Events;





[Serializable]
public class CommonPopupParam
{

    [SerializeField, Header("======== ウィンドウ設定 ========"), Space(5), Multiline(3), Tooltip("ポップアップに表示する文章")]
    public string message = string.Empty;	// ポップアップに表示するメッセージ

    [SerializeField, Range(0, 1080), Tooltip("ウィンドウ横幅")]
    public int width;     // ポップアップの横幅

    [SerializeField, Tooltip("中心からのオフセット量")]
	public Vector2 windowOffset = new Vector2 (0, 0);

    [SerializeField, Range(0, 400), Tooltip("ウィンドウ上段のマージン")]
	public int marginTop;

    [SerializeField, Range(0, 400), Tooltip("ウィンドウ中段のマージン")]
    public int marginMiddle;

    [SerializeField, Range(0, 400), Tooltip("ウィンドウ下段のマージン")]
    public int marginBottom;

    /// <summary>
    /// Not serialized, so it is false after loading until PopupInitialize sets it.
    /// </summary>
    [NonSerialized]
    public bool available;

    public CommonButtonParam[] commonButtonParam;	// ボタン情報の配列
}
