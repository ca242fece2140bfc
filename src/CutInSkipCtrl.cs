using UnityEngine;

/// <summary>
/// カットインスキップ機能を制御
/// </summary>
public class CutInSkipCtrl : MonoBehaviour
{
    private bool skipFlag;          //　スキップするか

    /// <summary>
    /// フラグを立てる
    /// </summary>
    public void TouchCutIn()
    {
        // Once set, the flag stays set for the life of this component.
        skipFlag = true;
    }

    /// <summary>
    /// フラグを取得する
    /// </summary>
    public bool GetSkipFlag()
    {
        return skipFlag;
    }
}
