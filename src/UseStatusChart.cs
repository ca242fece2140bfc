using UnityEngine;

/// <summary>
/// ステータスチャート(レーダーチャート)
/// Draws the five status values (hitpoint, attack, defense, heal, agility) as a radar chart: a
/// mesh whose first vertex is the centre and whose next five are the points, the hitpoint straight
/// up and the others clockwise from it. A point lies size * value / limit from the centre, the
/// limits being the base ability limits of ConstantValue.CharaState (a larger value stays on the
/// edge). The chart is made beside the object at objectPath (a path below this object), at the
/// given local position, and moved onto the sub canvas, keeping its place, when asked. The values
/// passed in already hold the gains of the ability board: a second chart of those values is set
/// just behind the first, and the first is redrawn at the values less the gains, so that the
/// gains show as the band between the two.
/// </summary>
public class UseStatusChart : MonoBehaviour
{
	private const float upChartDepth = 0.5f;		// 上昇値チャートを後ろにずらす距離

	// 頂点ごとの上限値（ステータスの並び）
	private static readonly int[] statusLimits = {
		ConstantValue.CharaState.hitpointLimit,
		ConstantValue.CharaState.attackLimit,
		ConstantValue.CharaState.defenceLimit,
		ConstantValue.CharaState.healLimit,
		ConstantValue.CharaState.agilityLimit,
	};

	private int[] statusValues;			// ステータス値
	private float vertexSize;			// 頂点の長さ(半径)
	private Vector3 chartPosition;		// 表示位置
	private bool isShowSubCanvas;		// サブキャンバスに表示するか
	private GameObject chartObject;		// ステータスのチャート
	private GameObject upChartObject;	// 上昇値を乗せたチャート

	/// <summary>
	/// Makes the chart of the values, in place of any chart made before.
	/// </summary>
	public void CreateCharacterStatus(int[] status, float size, Vector3 position, string objectPath, bool showSubCanvas)
	{
		Debug.Log("UseStatusChart::CreateCharacterStatus() objectPath:" + objectPath);
		HideChart();
		this.statusValues = status;
		this.vertexSize = size;
		this.chartPosition = position;
		this.isShowSubCanvas = showSubCanvas;
		this.chartObject = CreateChart("StatusChart", status, objectPath, position);
	}

	/// <summary>
	/// Shows the gains held in the values of the chart made last.
	/// </summary>
	public void SetUpStatusValue(int[] upStatus, string objectPath)
	{
		Debug.Log("UseStatusChart::SetUpStatusValue() objectPath:" + objectPath);
		if (upChartObject != null)
		{
			Destroy(upChartObject);
		}
		int[] before = new int[statusLimits.Length];
		for (int i = 0; i < before.Length; i++)
		{
			before[i] = ValueAt(statusValues, i) - ValueAt(upStatus, i);
		}
		this.upChartObject = CreateChart("UpStatusChart", statusValues, objectPath, chartPosition + new Vector3(0f, 0f, upChartDepth));
		chartObject.GetComponent<MeshFilter>().mesh = ChartMesh(before);
	}

	/// <summary>
	/// Takes the charts away.
	/// </summary>
	public void HideChart()
	{
		Debug.Log("UseStatusChart::HideChart()");
		if (chartObject != null)
		{
			Destroy(chartObject);
			chartObject = null;
		}
		if (upChartObject != null)
		{
			Destroy(upChartObject);
			upChartObject = null;
		}
	}

	/// <summary>
	/// チャートのオブジェクト生成
	/// </summary>
	private GameObject CreateChart(string chartName, int[] values, string objectPath, Vector3 position)
	{
		Transform target = transform.Find(objectPath);
		GameObject chart = new GameObject(chartName, typeof(MeshFilter), typeof(MeshRenderer));
		chart.layer = target.gameObject.layer;
		chart.transform.SetParent(target.parent, false);
		chart.transform.localPosition = position;
		if (isShowSubCanvas)
		{
			chart.transform.SetParent(GameObject.FindWithTag("SubCanvas").transform, true);
		}
		chart.GetComponent<MeshFilter>().mesh = ChartMesh(values);
		return chart;
	}

	/// <summary>
	/// チャートのメッシュ生成
	/// </summary>
	private Mesh ChartMesh(int[] values)
	{
		Vector3[] vertices = new Vector3[statusLimits.Length + 1];
		int[] triangles = new int[statusLimits.Length * 3];
		vertices[0] = Vector3.zero;
		for (int i = 0; i < statusLimits.Length; i++)
		{
			float rate = Mathf.Clamp01((float)ValueAt(values, i) / statusLimits[i]);
			float angle = (90f - 360f * i / statusLimits.Length) * Mathf.Deg2Rad;
			vertices[i + 1] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f) * (vertexSize * rate);
			// Clockwise, so the face looks at the camera.
			triangles[i * 3] = 0;
			triangles[i * 3 + 1] = i + 1;
			triangles[i * 3 + 2] = (i + 1) % statusLimits.Length + 1;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		return mesh;
	}

	private static int ValueAt(int[] values, int index)
	{
		return (values != null && index < values.Length) ? values[index] : 0;
	}
}
