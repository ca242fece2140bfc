using System;

/// <summary>
/// 相棒(メイト)の状態
/// Filled by SetData.SetMateStatus from "user_mate"; MateActionResult comes from a separate
/// response. Strings start empty and numbers at 0.
/// </summary>
public class MateStatusData
{
	public int Id { get; set; }						//ユーザーメイトID
	public int MateId { get; set; }					//メイトID
	public int ActionedFlag { get; set; }			//行動中フラグ
	public int MateActionId { get; set; }			//行動ID
	public string ActionedAt { get; set; }			//行動開始日時
	public string ActionEnd { get; set; }			//行動終了日時
	public int Stamina { get; set; }				//スタミナ
	public int Intellect { get; set; }				//知力
	public int ExploreLevel { get; set; }			//探索レベル
	public string MateActionResult { get; set; }	//行動結果

	public MateStatusData()
	{
		this.ActionedAt = string.Empty;
		this.ActionEnd = string.Empty;
		this.MateActionResult = string.Empty;
	}
}
