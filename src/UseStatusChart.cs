using UnityEngine;

/// <summary>
/// ステータスチャート(レーダーチャート)
/// Keeps the five status values (hitpoint, attack, defense, heal, agility), the values gained on
/// the ability board and where the chart is drawn. Drawing is left to the screen object found
/// at the given path; this component only holds what it was told.
/// </summary>
public class UseStatusChart : MonoBehaviour
{
	private int[] statusValues;			// ステータス値
	private int[] upStatusValues;		// 上昇値
	private float vertexSize;			// 頂点の長さ(半径)
	private Vector3 chartPosition;		// 表示位置
	private string chartObjectPath;		// 表示先オブジェクトのパス
	private bool isShowSubCanvas;		// サブキャンバスに表示するか
	private bool isShown;				// 表示中か

	/// <summary>
	/// Creates the chart for the given values. The values are copied, and any earlier up values
	/// are cleared.
	/// </summary>
	public void CreateCharacterStatus(int[] status, float size, Vector3 position, string objectPath, bool showSubCanvas)
	{
		this.statusValues = status == null ? new int[0] : (int[])status.Clone();
		this.upStatusValues = new int[this.statusValues.Length];
		this.vertexSize = size;
		this.chartPosition = position;
		this.chartObjectPath = objectPath;
		this.isShowSubCanvas = showSubCanvas;
		this.isShown = true;
	}

	/// <summary>
	/// Sets the gained values shown on top of the chart at objectPath.
	/// </summary>
	public void SetUpStatusValue(int[] upStatus, string objectPath)
	{
		this.upStatusValues = upStatus == null ? new int[0] : (int[])upStatus.Clone();
		this.chartObjectPath = objectPath;
	}

	/// <summary>
	/// Hides the chart; the values are kept.
	/// </summary>
	public void HideChart()
	{
		this.isShown = false;
	}
}
