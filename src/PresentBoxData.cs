/*
 * Holds present box state: received presents, the list info, result strings and selected IDs; the
 * empty constructor leaves every field at its default.
 */
using UnityEngine;

public class PresentBoxData {

    public UserPresents[] userPresents;					//!< 受け取ったプレゼント一覧
    public PresentBoxList presentBoxList;               //!< プレゼント一覧情報
    public string receivedItemString;					//!< 受け取ったアイテム名
    public string limitItemString;						//!< 受け取れなかったアイテム名
    public string[] sendPresentIds;                     //!< プレゼントを送る人のユーザーDBのID
    public int sendPresentId;							//!< 選択中のプレゼントID

    public bool SelectAllGetFlg;							//!< 「全てを受け取る」かそうでないかのフラグ

    public PresentBoxData() {
    }
}
