using System;
using UnityEngine;

/// <summary>
/// ログイン中のユーザー情報
/// Filled by SetData from the "user" response; Uid, Uuid and AccessToken are also written by the
/// login and data transfer flows. Every value starts empty or 0 until the first response.
/// </summary>
public class UserData
{
	public string UserName { get; set; }			//ユーザー名
	public string Uid { get; set; }					//ユーザーID
	public string Uuid { get; set; }				//端末固有ID
	public string AccessToken { get; set; }			//アクセストークン
	public string MigrationCode { get; set; }		//引き継ぎコード

	public int Level { get; set; }					//ランク
	public int Coin { get; set; }					//コイン
	public int Sapphire { get; set; }				//サファイア
	public int AbilityStone { get; set; }			//アビリティストーン

	public int Stamina { get; set; }				//スタミナ
	public int MaxStamina { get; set; }				//最大スタミナ
	public int UntilResetStamina { get; set; }		//スタミナ回復までの秒数
	public int ResetStaminaTime { get; set; }		//スタミナ回復時刻(UNIX時間)
	public int BeforeStamina { get; set; }			//回復前スタミナ
	public int AfterStamina { get; set; }			//回復後スタミナ

	public int Exp { get; set; }					//経験値
	public int CurrentRankExp { get; set; }			//現在ランクの最低経験値
	public int NextRankExp { get; set; }			//次のランクの経験値
	public int UntilNextRankExp { get; set; }		//次のランクまでの経験値

	public int MaxDeck { get; set; }				//最大デッキ数
	public int MaxCharacter { get; set; }			//最大キャラ所持数
	public int MaxFriend { get; set; }				//最大フレンド数
	public int MaxItem { get; set; }				//最大アイテム所持数
	public int UserCharacterCount { get; set; }		//所持キャラ数

	public int Status { get; set; }					//ユーザー状態
	public int FriendCode { get; set; }				//フレンドコード

	public UserData()
	{
		this.UserName = string.Empty;
		this.Uid = string.Empty;
		this.Uuid = string.Empty;
		this.AccessToken = string.Empty;
		this.MigrationCode = string.Empty;
	}
}
