/*
 * Holds which list window should be refreshed, whether a refresh should contact the server, and a
 * sort key for each of four lists: characters, friends, helpers and dice. Each sort key is
 * persisted in PlayerPrefs under its own key. The constructor loads each saved value or writes
 * None for a missing one, and each property setter writes to PlayerPrefs before updating the
 * field, so a chosen key is read back by the next instance.
 */
using UnityEngine;

/// <summary>
/// どのウィンドウを更新するかを管理する
/// </summary>
public class WindowUpdateData {

    /// <summary>
    /// リスト更新するかしないか
    /// </summary>
    public eUpdateListType updateListType;

    ///<summary>ソートする優先項目</summary>
    private eSortType charaSortType;
    ///<summary>ソートする優先項目</summary>
    private eSortType friendSortType;
    ///<summary>ソートする優先項目</summary>
    private eSortType helperSortType;
    ///<summary>ソートする優先項目</summary>
    private eSortType diceSortType;

    ///<summary>更新のタイミングで通信を行うかどうか</summary>
    public bool doConnect;

    ///<summary>リストにある更新内容</summary>
    public enum eUpdateListType {
        /// <summary> どれも更新しない </summary>
        None,
        /// <summary> キャラ一覧の更新 </summary>
        sellChara,
        /// <summary> 持ち物一覧の更新 </summary>
        sellIitem,
        /// <summary> 対象リストの更新 </summary>
        listWindow,
        /// <summary> パーティーの強化選択リストの更新 </summary>
        strengthening,
        /// <summary> パーティーの編成時のキャラの編成リスト </summary>
        charaSelect,
        /// <summary> ヘルパーの編成時のキャラの編成リスト </summary>
        multipleCharaSelect,
    }
    ///<summary>リストのソート順</summary>
    public enum eSortType : int {
        None = 0,   // 初期設定
        /// <summary>
        /// Members after None count up implicitly (HP is 1, ATK 2, up to FAVORITE at 14), and those
        /// integers are what PlayerPrefs stores, so inserting or reordering members changes what
        /// saved values mean.
        /// </summary>
        HP,
		ATK,
		DEF,
		HEAL,
		AGI,
		DATE,
		SPECIES,
		LEVEL,
		POTENTIAL,
		JOB,
		REGIST ,
		RANK,    // ランク
		TYPE,	 // 特性
		FAVORITE ,    // お気に入り
    }

    /// <summary>
    /// データロード時に、何の情報を整理するかを設定する
    /// </summary>
    public WindowUpdateData() {
        Debug.Log("WindowUpdateData::WindowUpdateData()");

        updateListType = eUpdateListType.None;
        // New instances start with no list to update and with connection enabled.
        doConnect = true;

        //キャラ一覧のソートキー読み取り
        charaSortType = eSortType.None;
        if(PlayerPrefs.HasKey("SortConditions")) {
            // The stored int is cast without a range check; e.g. a saved 12 reads back as RANK,
            // and a value outside 0 to 14 becomes an unnamed eSortType value.
            charaSortType = (eSortType)PlayerPrefs.GetInt("SortConditions");
        }
        else {
            charaSortType = eSortType.None;
            // A missing key is written immediately as 0 (None), so the next construction takes the
            // HasKey branch.
            PlayerPrefs.SetInt("SortConditions", (int)charaSortType);
        }

        //フレンド一覧のソートキー読み取り
        if (PlayerPrefs.HasKey("FriendSortConditions")) {
            friendSortType = (eSortType)PlayerPrefs.GetInt("FriendSortConditions");
        } else {
            friendSortType = eSortType.None;
            PlayerPrefs.SetInt("FriendSortConditions", (int)friendSortType);
        }

        //ヘルパー一覧のソートキー読み取り
        if (PlayerPrefs.HasKey("HelperSortConditions")) {
            helperSortType = (eSortType)PlayerPrefs.GetInt("HelperSortConditions");
        } else {
            helperSortType = eSortType.None;
            PlayerPrefs.SetInt("HelperSortConditions", (int)helperSortType);
        }

        //ダイス一覧のソートキー読み取り
        if (PlayerPrefs.HasKey("DiceSortConditions")) {
            diceSortType = (eSortType)PlayerPrefs.GetInt("DiceSortConditions");
        } else {
            diceSortType = eSortType.None;
            PlayerPrefs.SetInt("DiceSortConditions", (int)diceSortType);
        }
    }


    /// <summary>
    /// キャラ一覧のソートキー変更
    /// </summary>
    public eSortType CharaSortType {
        get {
            return charaSortType;
        }
        set { 
            // PlayerPrefs is written on every set, even when the value equals the current one; the
            // other three setters follow the same order under their own keys.
            PlayerPrefs.SetInt("SortConditions", (int)value);
            charaSortType = value;
        }
    }
    /// <summary>
    /// フレンド一覧のソートキー変更
    /// </summary>
    public eSortType FriendSortType {
        get {
            return friendSortType;
        }
        set {
            PlayerPrefs.SetInt("FriendSortConditions", (int)value);
            friendSortType = value;
        }
    }
    /// <summary>
    /// ヘルパー一覧のソートキー変更
    /// </summary>
    public eSortType HelperSortType {
        get {
            return helperSortType;
        }
        set {
            PlayerPrefs.SetInt("HelperSortConditions", (int)value);
            helperSortType = value;
        }
    }
    /// <summary>
    /// ダイス一覧のソートキー変更
    /// </summary>
    public eSortType DiceSortType {
        get {
            return diceSortType;
        }
        set {
            PlayerPrefs.SetInt("DiceSortConditions", (int)value);
            diceSortType = value;
        }
    }
}
