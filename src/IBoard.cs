/*
 * Internal contract for anything whose text can be set and read back.
 */
using UnityEngine;

internal interface IBoard
{
    void SetText(string str); //文字を設定
    string GetText(); //文字列を取得
}
