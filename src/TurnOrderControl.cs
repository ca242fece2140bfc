using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ターン順制御部
/// Keeps the order in which the units of the boss battle act and shows it as a row of icons.
/// Unit ids are the unit indices of BattleControl: heroes 0..PlayerMaxNum-1, then the enemies.
/// A round lets every unit still in the order act once. The units of a round act by agility
/// (base agility plus the AgilityUp and minus the AgilityDown buffs held in unitBuffs, as
/// BattleControl.GetTotalUnitParam counts it), highest first; equal agility goes to the lower unit
/// id, so every client of a room builds the same order. Units given as first attackers to
/// InitTurnOrder act before all others in the first round. The units still waiting in a round are
/// sorted again each time the turn moves on, so a speed buff given this turn counts at once.
/// Removed (dead) units leave the order until InitTurnOrder builds it again.
/// </summary>
public class TurnOrderControl : MonoBehaviour
{
	[SerializeField]
	private float iconSpace = 110.0f;		// アイコンの間隔
	[SerializeField]
	private float sortTime = 0.3f;			// 並び替え演出の時間（秒）

	private readonly Color ParalysisColor = new Color(0.5f, 0.5f, 0.5f, 1f);	// 麻痺で行動できないユニット

	private BattleControl.FieldData fieldData;
	private int unitCount = 0;
	private bool[] removed;					// 除去済みユニット
	private int currentUnitId = -1;			// 行動中のユニット
	private bool currentRemoved = false;	// 行動中のユニットが除去され、次のユニットへの交代待ち
	private List<int> waitingOrder = new List<int>();	// このラウンドでまだ行動していないユニット（行動順）
	private List<int> priorityUnits = new List<int>();	// このラウンドで先に行動するユニット（先制攻撃）

	private Image[] icons;
	private bool isSorting = false;
	private Coroutine sortCoroutine;

	/// <summary>
	/// [O] 並び替え演出中ならtrue
	/// </summary>
	public bool IsSorting
	{
		get { return isSorting; }
	}

	/// <summary>
	/// [O] 現在行動するユニットID
	/// When the acting unit was removed during its own turn, the turn passes here to the next unit
	/// of the order.
	/// </summary>
	public int CurrentTurnUnitId
	{
		get
		{
			if (currentRemoved) {
				AdvanceTurn();
				StartSort();
			}
			return currentUnitId;
		}
	}

	/// <summary>
	/// [O] 次に行動するユニットID（現在のユニットの次。残りが1体ならそのユニット、いなければ-1）
	/// </summary>
	public int NextTurnUnitId
	{
		get
		{
			// The display order starts with the unit whose turn it is (or with its successor when
			// the acting unit was removed), so the next unit is the second entry.
			List<int> order = GetDisplayOrder();
			if (order.Count > 1) {
				return order[1];
			}
			if (order.Count == 1) {
				return order[0];
			}
			return -1;
		}
	}

	/// <summary>
	/// ターン順の初期化
	/// </summary>
	/// <param name="allUnitCnt">全ユニット数</param>
	/// <param name="argsFieldData">戦闘データ（HP・素早さ・バフ）</param>
	/// <param name="firstAttackList">先制攻撃するユニットIDのリスト</param>
	public void InitTurnOrder(int allUnitCnt, BattleControl.FieldData argsFieldData, List<int> firstAttackList)
	{
		Debug.Log("TurnOrderControl::InitTurnOrder() allUnitCnt:" + allUnitCnt + " firstAttack:" + firstAttackList.Count);
		fieldData = argsFieldData;
		unitCount = allUnitCnt;
		removed = new bool[unitCount];
		for (int i = 0; i < unitCount; i++) {
			// Units already at 0 HP (enemies beaten before a continue) stay out of the order.
			removed[i] = (fieldData.unitHitpoint[i] <= 0);
		}

		priorityUnits = new List<int>();
		foreach (int unitId in firstAttackList) {
			if (0 <= unitId && unitId < unitCount && !removed[unitId] && !priorityUnits.Contains(unitId)) {
				priorityUnits.Add(unitId);
			}
		}

		currentRemoved = false;
		currentUnitId = -1;
		StartNewRound();
		AdvanceTurn();

		CreateIcons();
		StartSort();
	}

	/// <summary>
	/// 現在のユニットの行動終了、次のユニットへターンを進める
	/// </summary>
	public void UpdateNextOrder()
	{
		Debug.Log("TurnOrderControl::UpdateNextOrder() current:" + currentUnitId);
		if (unitCount == 0) { return; }

		AdvanceTurn();
		StartSort();
	}

	/// <summary>
	/// ユニットをターン順から除去する
	/// </summary>
	/// <param name="unitId">ユニット識別ID</param>
	public void RemoveContent(int unitId)
	{
		Debug.Log("TurnOrderControl::RemoveContent() unitId:" + unitId);
		if (unitId < 0 || unitId >= unitCount || removed[unitId]) { return; }

		removed[unitId] = true;
		waitingOrder.Remove(unitId);
		priorityUnits.Remove(unitId);
		if (unitId == currentUnitId) {
			// The unit loses the rest of its turn: the next UpdateNextOrder, or the next read of
			// CurrentTurnUnitId, hands the turn to the unit after it without skipping that one.
			currentRemoved = true;
		}
		StartSort();
	}

	/// <summary>
	/// 除去済みユニットか判定
	/// </summary>
	/// <returns>除去済みならtrue</returns>
	public bool checkRemovedCharaIndex(int chkIndex)
	{
		if (removed == null || chkIndex < 0 || chkIndex >= unitCount) { return false; }
		return removed[chkIndex];
	}

	/// <summary>
	/// 生死確認済み（ターン順から除去済み）のユニットか判定
	/// Returns false while the unit is still in the turn order, so callers remove a dead unit once.
	/// </summary>
	/// <returns>除去済みならtrue</returns>
	public bool IsAliveCheckChara(int unitIndex)
	{
		return checkRemovedCharaIndex(unitIndex);
	}

	/// <summary>
	/// アイコンの色を状態に合わせて更新する
	/// </summary>
	public void SetIconColor()
	{
		if (icons == null || fieldData == null) { return; }

		for (int i = 0; i < icons.Length; i++) {
			if (icons[i] == null) { continue; }
			bool paralysis = fieldData.unitDebuffs[i].buffList.Exists(x => x.buffType == BattleControl.eBuffType.Paralysis);
			// A paralysed unit will lose its action, so its icon is dimmed.
			icons[i].color = paralysis ? ParalysisColor : Color.white;
		}
	}

	/// <summary>
	/// ターンを次のユニットへ進める（ラウンドが終わっていれば新しいラウンドを作る）
	/// </summary>
	private void AdvanceTurn()
	{
		currentRemoved = false;
		if (waitingOrder.Count == 0) {
			StartNewRound();
		} else {
			SortWaitingOrder();
		}

		if (waitingOrder.Count == 0) {
			// Nobody is left to act.
			currentUnitId = -1;
			return;
		}
		currentUnitId = waitingOrder[0];
		waitingOrder.RemoveAt(0);
		priorityUnits.Remove(currentUnitId);
	}

	/// <summary>
	/// 新しいラウンドの行動順を作る（残っている全ユニット）
	/// </summary>
	private void StartNewRound()
	{
		waitingOrder = new List<int>();
		for (int i = 0; i < unitCount; i++) {
			if (!removed[i]) {
				waitingOrder.Add(i);
			}
		}
		SortWaitingOrder();
	}

	/// <summary>
	/// 待機中ユニットを先制攻撃、素早さ（高い順）、ユニットID（小さい順）で並べる
	/// </summary>
	private void SortWaitingOrder()
	{
		SortUnits(waitingOrder, true);
	}

	/// <summary>
	/// ユニットを行動順に並べる
	/// </summary>
	/// <param name="units">並べるユニットID</param>
	/// <param name="usePriority">先制攻撃ユニットを先頭にする（このラウンドのみ）</param>
	private void SortUnits(List<int> units, bool usePriority)
	{
		units.Sort((a, b) => {
			if (usePriority) {
				bool priorityA = priorityUnits.Contains(a);
				bool priorityB = priorityUnits.Contains(b);
				if (priorityA != priorityB) {
					return priorityA ? -1 : 1;
				}
			}
			int agilityA = GetAgility(a);
			int agilityB = GetAgility(b);
			if (agilityA != agilityB) {
				return agilityB.CompareTo(agilityA);
			}
			return a.CompareTo(b);
		});
	}

	/// <summary>
	/// バフを含めた素早さ
	/// </summary>
	private int GetAgility(int unitId)
	{
		int agility = fieldData.unitParams[unitId].agility;
		foreach (BattleControl.FieldData.UnitState.BuffsInfo buff in fieldData.unitBuffs[unitId].buffList) {
			switch (buff.buffType) {
			case BattleControl.eBuffType.AgilityUp:
				agility += buff.buffValue;
				break;
			case BattleControl.eBuffType.AgilityDown:
				agility -= buff.buffValue;
				break;
			default:
				break;
			}
		}
		return agility;
	}

	/// <summary>
	/// 表示する順番（行動中、このラウンドの残り、次のラウンド）
	/// The waiting units are shown in the order they would act now, with the buffs as they are.
	/// </summary>
	private List<int> GetDisplayOrder()
	{
		List<int> order = new List<int>();
		if (removed == null) { return order; }
		if (currentUnitId >= 0 && !currentRemoved) {
			order.Add(currentUnitId);
		}
		List<int> waiting = new List<int>(waitingOrder);
		SortUnits(waiting, true);
		order.AddRange(waiting);

		// The units that already acted this round come again in the next round.
		List<int> nextRound = new List<int>();
		for (int i = 0; i < unitCount; i++) {
			if (!removed[i] && !order.Contains(i)) {
				nextRound.Add(i);
			}
		}
		SortUnits(nextRound, false);
		order.AddRange(nextRound);
		return order;
	}

	/// <summary>
	/// ユニット毎のアイコン作成
	/// </summary>
	private void CreateIcons()
	{
		if (icons != null) {
			foreach (Image icon in icons) {
				if (icon != null) {
					Destroy(icon.gameObject);
				}
			}
		}

		icons = new Image[unitCount];
		for (int i = 0; i < unitCount; i++) {
			GameObject iconObj = new GameObject("TurnOrderIcon" + i, typeof(RectTransform), typeof(Image));
			iconObj.transform.SetParent(transform, false);
			icons[i] = iconObj.GetComponent<Image>();
			icons[i].sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(fieldData.unitParams[i].imageId);
		}
		SetIconColor();
	}

	/// <summary>
	/// アイコンを新しい順番の位置へ動かす。動き終わるまでIsSortingがtrue
	/// </summary>
	private void StartSort()
	{
		if (icons == null) { return; }

		if (sortCoroutine != null) {
			StopCoroutine(sortCoroutine);
			sortCoroutine = null;
		}

		if (!gameObject.activeInHierarchy || sortTime <= 0f) {
			// No animation can run: the icons are placed at once.
			PlaceIcons(1.0f);
			isSorting = false;
			return;
		}

		isSorting = true;
		sortCoroutine = StartCoroutine(SortAnimation());
	}

	private IEnumerator SortAnimation()
	{
		Vector3[] fromPositions = new Vector3[icons.Length];
		for (int i = 0; i < icons.Length; i++) {
			if (icons[i] != null) {
				fromPositions[i] = icons[i].transform.localPosition;
			}
		}

		float elapsed = 0f;
		while (elapsed < sortTime) {
			elapsed += Time.deltaTime;
			PlaceIcons(Mathf.Clamp01(elapsed / sortTime), fromPositions);
			yield return null;
		}
		PlaceIcons(1.0f);
		isSorting = false;
		sortCoroutine = null;
	}

	private void PlaceIcons(float rate)
	{
		PlaceIcons(rate, null);
	}

	/// <summary>
	/// 表示順に左から並べる。除去済みユニットのアイコンは非表示
	/// </summary>
	private void PlaceIcons(float rate, Vector3[] fromPositions)
	{
		List<int> order = GetDisplayOrder();
		for (int i = 0; i < icons.Length; i++) {
			if (icons[i] == null) { continue; }
			int position = order.IndexOf(i);
			if (position < 0) {
				icons[i].gameObject.SetActive(false);
				continue;
			}
			icons[i].gameObject.SetActive(true);
			Vector3 target = new Vector3(iconSpace * position, 0f, 0f);
			if (fromPositions != null && rate < 1.0f) {
				icons[i].transform.localPosition = Vector3.Lerp(fromPositions[i], target, rate);
			} else {
				icons[i].transform.localPosition = target;
			}
		}
	}
}
