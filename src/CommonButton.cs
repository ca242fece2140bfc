using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CommonButton : MonoBehaviour
{
    /// <summary>
    /// ボタン
    /// </summary>
    [SerializeField]
    private Button button;

    /// <summary>
    /// 座標系
    /// </summary>
    [SerializeField]
    private RectTransform rectTransform;

    /// <summary>
    /// 表示テキスト
    /// </summary>
    [SerializeField]
    private Text text;

    /// <summary>
    /// ボタンID
    /// </summary>
    [NonSerialized]
    public int id;

    /// <summary>
    /// ボタンアクション
    /// </summary>
    [NonSerialized]
    public UnityEvent unityEvent;

    /// <summary>
    /// ボタン情報登録にて使用
    /// </summary>
    /// <param name="commonButtonParam">ボタン情報</param>
    /// <param name="idNum">ボタンID</param>
    public void InitializeButton(CommonButtonParam commonButtonParam, int idNum)
    {
        text.text = commonButtonParam.name;
        // A zero size keeps the default size, as the tooltip says.
        rectTransform.sizeDelta = commonButtonParam.size;
        rectTransform.localPosition = commonButtonParam.offset;
        // The event is shared with the param object; a click that changes it affects both.
        unityEvent = commonButtonParam.unityEvent;
        // The id is only stored here; callers use it to tell buttons apart.
        id = idNum;
    }
}

/// <summary>
/// 冒険結果ボタン情報
/// </summary>
[Serializable]
public class CommonButtonParam
{
    /// <summary>
    /// ボタン名称
    /// </summary>
    [Header("-------- ボタン設定 --------")]
    [Tooltip("ボタン名称")]
    [SerializeField, Space(5)]
    public string name;

    /// <summary>
    /// サイズ情報
    /// </summary>
    [SerializeField, Tooltip("サイズ(0の場合デフォルトサイズで作成されます。)")]
    public Vector2 size = new Vector2(0,0);

    /// <summary>
    /// 位置情報
    /// </summary>
    [Tooltip("位置")]
    [SerializeField]
    public Vector2 offset = new Vector2(0,0);

    /// <summary>
    /// アクション情報：デバッグ情報
    /// </summary>
    [Header("未設定は[閉じる]ボタン")]
    [Tooltip("オンクリックイベント")]
    [SerializeField]
    public UnityEvent unityEvent;

    /// <summary>
    /// 有効情報
    /// </summary>
    [NonSerialized]
    public bool available;
}
