/*
 * Holds deck contents, the selected deck and the multiple-selection arrays, plus callbacks for
 * deck changes. Only the selected deck number is persisted: it is loaded from or seeded into
 * PlayerPrefs under LastUseDeckNum and written back on every set.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// デッキに関するデータ一塊
/// </summary>
public class DeckData
{
	public UserDecks[]			userDecks;						//デッキ内容
	public UserDeckCharacters[]	userDeckCharacters;             // 無職含むデッキ情報
	public UseFriendCharacter	userFriendCharacter;            // フレンド(助っ人)データ
	public eShowDeckType		deckType;						//デッキの状態
	public int					selectDeckBaseNum;                      // 選択中のデッキ番号
	public int					selectDeckId;
	public int					selectedLength;

	public String[] multipleSelectChara;                   //マルチプルデッキのキャラユーザーID
	public String[] multipleSelectCharaImage;				//キャラ画像のID
	public String[] multipleSelectJobImage;					//職業画像のID
	public String[] multipleSelectCharaPotential;			//潜在能力のID
	public int[] multipleSelectCharaLevel;					//キャラレベル
	public Int32[] multipleSelectBaseJobId;					//ベースジョブID

	//＊_デッキ変更時呼び出し関数テーブル
	public UnityAction<int, String, String> CharaSelectAction;
	public UnityAction<int, int, int, int> CharaSelectAddAction;


	private int selectDeckNum;

	/// <summary>
	/// selectedLength starts at ConstantValue.Party.deckCharaMaxNum; the multiple-selection arrays
	/// are not allocated here and stay null.
	/// </summary>
	public DeckData()
	{
		if( PlayerPrefs.HasKey( "LastUseDeckNum" ) )
		{
			this.selectDeckNum = PlayerPrefs.GetInt( "LastUseDeckNum" );
		}
		else
		{
			this.selectDeckNum = 0;

			PlayerPrefs.SetInt( "LastUseDeckNum", this.SelectDeckNum );
		}

		this.deckType = eShowDeckType.None;
		this.selectDeckBaseNum = 0;
		this.selectDeckId = 0;
		this.selectedLength = ConstantValue.Party.deckCharaMaxNum;
	}

	/// <summary>
	/// Writes PlayerPrefs before the field, under the key the constructor reads.
	/// </summary>
	public int SelectDeckNum
	{
		get{ return this.selectDeckNum; }
		set{
			PlayerPrefs.SetInt( "LastUseDeckNum", value );
			this.selectDeckNum = value;
		}
	}
}
