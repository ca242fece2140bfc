using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リリースフェイズ（マインスイーパ）のPhoton同期部
/// Sits with a PhotonView on the MineSweeper object that the master makes with
/// PhotonNetwork.Instantiate. The board is 7x7 panels kept in 9x9 arrays with a blank border, so
/// a panel at (x, y) with x and y in 1..7 has the index y * 9 + x and every panel has eight
/// neighbours in the arrays. Only the master holds where the mines, tiger's eyes and items are:
/// the players send PanelCheck to the master, which opens or flags the panels and sends the
/// result to everybody. In single play the room is offline and the RPCs run locally.
/// </summary>
public class ReleasePhasePhoton : Photon.PunBehaviour
{
	private const int PANEL_NUM_X = 7;						// 横のパネル数
	private const int PANEL_NUM_Y = 7;						// 縦のパネル数
	private const int ARRAY_X = PANEL_NUM_X + 2;			// 枠を含めた横の配列数
	private const int ARRAY_Y = PANEL_NUM_Y + 2;			// 枠を含めた縦の配列数
	private const int ARRAY_SIZE = ARRAY_X * ARRAY_Y;
	private const int PAD_OPEN = 0;							// PanelCheckのpadType：開く
	private const int PAD_TOGGLE_FLAG = 1;					// PanelCheckのpadType：フラグ切り替え

	[SerializeField]
	private GameObject panelPrefab;			// MineSweeperPanelを持つパネルのプレハブ
	[SerializeField]
	private float panelSpace = 1.0f;		// パネルの間隔

	/// <summary>
	/// パネルのゲームオブジェクト [x, y]（枠の位置はnull）
	/// </summary>
	[System.NonSerialized]
	public GameObject[,] panelArray;

	private bool[] isOpenArray;			// 開いたパネル
	private bool[] isMineArray;			// 地雷（マスターのみ）
	private bool[] isFlagArray;			// フラグ
	private bool[] isTigersEyeArray;	// 虎目石（マスターのみ）
	private bool[] isItemArray;			// アイテム（マスターのみ）
	private int[] mineNumArray;			// 周りの地雷の数（マスターのみ）
	private bool layoutMade = false;	// 配置が決まっているか
	private int openMineCount = 0;		// 開いた地雷の数

	private ReleasePhaseController releasePhaseController;
	private PhotonController photonController;
	private bool salvageHost = false;

	/// <summary>
	/// [O] 落ちた部屋の盤面から復帰する盤面ならtrue
	/// True after DoSalvageExec saved the board, until DoRestoreExec has put it back. The flag is
	/// kept on the PhotonController, which survives the offline reconnect.
	/// </summary>
	public bool DoRestore
	{
		get { return photonController != null && photonController.DoRestoreFlag; }
	}

	/// <summary>
	/// [O] 部屋が無くなった時に盤面を引き継ぐ（サルベージする）クライアントならtrue
	/// The master that made the board holds the whole layout, so it is the one that can go on alone.
	/// </summary>
	public bool DoSalvageHost
	{
		get { return salvageHost; }
	}

	void Awake()
	{
		Debug.Log("ReleasePhasePhoton::Awake() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		photonController = GameObject.FindWithTag("PhotonController").GetComponent<PhotonController>();
		releasePhaseController = GameObject.FindWithTag("ReleasePhase").GetComponent<ReleasePhaseController>();
		salvageHost = PhotonNetwork.isMasterClient;
		ClearBoard();

		releasePhaseController.MineSweeperObject = gameObject;
		releasePhaseController.ReleasePhaseReady(this);
		if (releasePhaseController.InitState == ReleasePhaseController.releasePhaseInitState.started)
		{
			releasePhaseController.InitState = ReleasePhaseController.releasePhaseInitState.PhotonObjectInstantiated;
		}
	}

	/// <summary>
	/// マインスイーパの地盤作成（パネル生成、マスターは配置も決める）
	/// </summary>
	public void MakePanels()
	{
		Debug.Log("ReleasePhasePhoton::MakePanels() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		CreatePanelObjects();
		if (PhotonNetwork.isMasterClient)
		{
			MakeLayout(releasePhaseController.mineNum, releasePhaseController.tigersEyeNum, releasePhaseController.dropItemNum);
		}
		releasePhaseController.InitState = ReleasePhaseController.releasePhaseInitState.PhotonRPCSyncronized;
	}

	/// <summary>
	/// 配置を固定パターンにする（チュートリアル用）
	/// </summary>
	/// <param name="bombs">地雷の位置（枠を含めた配列の並び）</param>
	/// <param name="tigersEyeIndex">虎目石の位置（枠を含めた配列のインデックス）</param>
	public void SetFixedPattern(bool[] bombs, int[] tigersEyeIndex)
	{
		Debug.Log("ReleasePhasePhoton::SetFixedPattern()");
		ClearLayout();
		for (int i = 0; i < bombs.Length && i < ARRAY_SIZE; i++)
		{
			isMineArray[i] = bombs[i] && IsInside(i % ARRAY_X, i / ARRAY_X);
		}
		foreach (int index in tigersEyeIndex)
		{
			if (0 <= index && index < ARRAY_SIZE && IsInside(index % ARRAY_X, index / ARRAY_X) && !isMineArray[index])
			{
				isTigersEyeArray[index] = true;
			}
		}
		CalcMineNumbers();
		layoutMade = true;
	}

	/// <summary>
	/// 指定パネルが開けられるか（フラグが付いておらず、まだ開いていない）
	/// </summary>
	/// <returns>開けられるならtrue</returns>
	public bool CheckPanelIsFlag(int x, int y)
	{
		if (!IsInside(x, y))
		{
			return false;
		}
		int index = Index(x, y);
		return !isOpenArray[index] && !isFlagArray[index];
	}

	/// <summary>
	/// スタートカウント終了。マスターが全員のタイマーと操作を開始させる
	/// </summary>
	public void StartCountEnd()
	{
		Debug.Log("ReleasePhasePhoton::StartCountEnd() PhotonNetwork.isMasterClient:" + PhotonNetwork.isMasterClient);
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("PhotonStartCountEnd", PhotonTargets.AllViaServer);
		}
	}

	/// <summary>
	/// 盤面の保存（部屋が無くなった時、シングルで続けるため）
	/// </summary>
	public void DoSalvageExec(ref bool[] isOpenArraySalvaged, ref bool[] isMineArraySalvaged, ref bool[] isFlagArraySalvaged, ref bool[] isTigersEyeArraySalvaged, ref bool[] isItemArraySalvaged, ref int[] mineNumArraySalvaged)
	{
		Debug.Log("ReleasePhasePhoton::DoSalvageExec()");
		isOpenArraySalvaged = (bool[])isOpenArray.Clone();
		isMineArraySalvaged = (bool[])isMineArray.Clone();
		isFlagArraySalvaged = (bool[])isFlagArray.Clone();
		isTigersEyeArraySalvaged = (bool[])isTigersEyeArray.Clone();
		isItemArraySalvaged = (bool[])isItemArray.Clone();
		mineNumArraySalvaged = (int[])mineNumArray.Clone();
		photonController.DoRestoreFlag = true;
	}

	/// <summary>
	/// 保存した盤面の復帰（演出なしで開いた状態に戻す）
	/// </summary>
	public void DoRestoreExec(bool[] isOpenArraySalvaged, bool[] isMineArraySalvaged, bool[] isFlagArraySalvaged, bool[] isTigersEyeArraySalvaged, bool[] isItemArraySalvaged, int[] mineNumArraySalvaged)
	{
		Debug.Log("ReleasePhasePhoton::DoRestoreExec()");
		if (isOpenArraySalvaged == null || isMineArraySalvaged == null || isFlagArraySalvaged == null ||
			isTigersEyeArraySalvaged == null || isItemArraySalvaged == null || mineNumArraySalvaged == null)
		{
			Debug.LogError("ReleasePhasePhoton::DoRestoreExec() no salvaged board");
			return;
		}

		if (panelArray == null)
		{
			CreatePanelObjects();
		}
		isOpenArray = (bool[])isOpenArraySalvaged.Clone();
		isMineArray = (bool[])isMineArraySalvaged.Clone();
		isFlagArray = (bool[])isFlagArraySalvaged.Clone();
		isTigersEyeArray = (bool[])isTigersEyeArraySalvaged.Clone();
		isItemArray = (bool[])isItemArraySalvaged.Clone();
		mineNumArray = (int[])mineNumArraySalvaged.Clone();
		layoutMade = true;
		openMineCount = 0;
		for (int i = 0; i < ARRAY_SIZE; i++)
		{
			if (isOpenArray[i] && isMineArray[i])
			{
				openMineCount++;
			}
		}
		photonController.DoRestoreFlag = false;

		StartCoroutine(RestorePanelView());
	}

	/// <summary>
	/// パネル操作の受付（マスターのみ処理）
	/// </summary>
	/// <param name="x">パネルのx</param>
	/// <param name="y">パネルのy</param>
	/// <param name="pid">操作したプレイヤー</param>
	/// <param name="padType">0:開く 1:フラグ切り替え</param>
	[PunRPC]
	void PanelCheck(int x, int y, int pid, int padType)
	{
		Debug.Log("ReleasePhasePhoton::PanelCheck() x:" + x + " y:" + y + " pid:" + pid + " padType:" + padType);
		if (!PhotonNetwork.isMasterClient || !layoutMade || !IsInside(x, y))
		{
			return;
		}

		switch (padType)
		{
			case PAD_OPEN:
				OpenPanelMaster(x, y, pid);
				break;
			case PAD_TOGGLE_FLAG:
				ToggleFlagMaster(x, y);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// パネルが開いたことの通知（全員）
	/// </summary>
	[PunRPC]
	void PhotonPanelOpen(int x, int y, int state, int num, int pid, int mineCount)
	{
		Debug.Log("ReleasePhasePhoton::PhotonPanelOpen() x:" + x + " y:" + y + " state:" + (PanelState)state + " pid:" + pid);
		if (!IsInside(x, y))
		{
			return;
		}
		int index = Index(x, y);
		isOpenArray[index] = true;
		isFlagArray[index] = false;

		MineSweeperPanel panel = GetPanel(x, y);
		if (panel != null)
		{
			panel.ChangePanel((PanelState)state, num);
		}

		switch ((PanelState)state)
		{
			case PanelState.Mine:
				releasePhaseController.UpdateEnemyGauge(mineCount);
				break;
			case PanelState.TigersEye:
				releasePhaseController.UpdateTigersEye(pid, panelArray[x, y].transform);
				break;
			case PanelState.Item:
				releasePhaseController.UpdateItemGet();
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// フラグ切り替えの通知（全員）
	/// </summary>
	[PunRPC]
	void PhotonPanelFlag(int x, int y, bool flagOn)
	{
		Debug.Log("ReleasePhasePhoton::PhotonPanelFlag() x:" + x + " y:" + y + " flagOn:" + flagOn);
		if (!IsInside(x, y))
		{
			return;
		}
		isFlagArray[Index(x, y)] = flagOn;

		MineSweeperPanel panel = GetPanel(x, y);
		if (panel != null)
		{
			panel.ChangePanel(flagOn ? PanelState.FlagOn : PanelState.FlagOff, 0);
		}
	}

	/// <summary>
	/// スタートカウント終了の通知（全員）
	/// </summary>
	[PunRPC]
	void PhotonStartCountEnd()
	{
		Debug.Log("ReleasePhasePhoton::PhotonStartCountEnd()");
		releasePhaseController.StartCountEndSync();
	}

	/// <summary>
	/// パネルを開く（マスター）。周りに地雷の無いパネルは、周りのパネルも続けて開く
	/// </summary>
	private void OpenPanelMaster(int x, int y, int pid)
	{
		int index = Index(x, y);
		if (isOpenArray[index] || isFlagArray[index])
		{
			return;
		}

		if (isMineArray[index])
		{
			isOpenArray[index] = true;
			openMineCount++;
			photonView.RPC("PhotonPanelOpen", PhotonTargets.AllViaServer, x, y, (int)PanelState.Mine, 0, pid, openMineCount);
			return;
		}

		Queue<int> openQueue = new Queue<int>();
		openQueue.Enqueue(index);
		while (openQueue.Count > 0)
		{
			int target = openQueue.Dequeue();
			if (isOpenArray[target] || isFlagArray[target] || isMineArray[target])
			{
				continue;
			}
			isOpenArray[target] = true;
			int targetX = target % ARRAY_X;
			int targetY = target / ARRAY_X;
			photonView.RPC("PhotonPanelOpen", PhotonTargets.AllViaServer, targetX, targetY, (int)GetOpenState(target), mineNumArray[target], pid, openMineCount);

			if (mineNumArray[target] != 0)
			{
				continue;
			}
			for (int dy = -1; dy <= 1; dy++)
			{
				for (int dx = -1; dx <= 1; dx++)
				{
					if ((dx != 0 || dy != 0) && IsInside(targetX + dx, targetY + dy))
					{
						int neighbour = Index(targetX + dx, targetY + dy);
						if (!isOpenArray[neighbour])
						{
							openQueue.Enqueue(neighbour);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// フラグ切り替え（マスター）。開いたパネルには付けられない
	/// </summary>
	private void ToggleFlagMaster(int x, int y)
	{
		int index = Index(x, y);
		if (isOpenArray[index])
		{
			return;
		}
		isFlagArray[index] = !isFlagArray[index];
		photonView.RPC("PhotonPanelFlag", PhotonTargets.AllViaServer, x, y, isFlagArray[index]);
	}

	private PanelState GetOpenState(int index)
	{
		if (isMineArray[index])
		{
			return PanelState.Mine;
		}
		if (isTigersEyeArray[index])
		{
			return PanelState.TigersEye;
		}
		if (isItemArray[index])
		{
			return PanelState.Item;
		}
		return PanelState.Number;
	}

	/// <summary>
	/// 復帰した盤面の表示。パネルのStartが済んでから状態を入れる
	/// </summary>
	private IEnumerator RestorePanelView()
	{
		yield return null;

		releasePhaseController.ResetOpenTigersEyeCount();
		for (int y = 1; y <= PANEL_NUM_Y; y++)
		{
			for (int x = 1; x <= PANEL_NUM_X; x++)
			{
				int index = Index(x, y);
				MineSweeperPanel panel = GetPanel(x, y);
				if (isOpenArray[index])
				{
					if (panel != null)
					{
						panel.NoEffectedChangePanel(GetOpenState(index), mineNumArray[index]);
					}
					// The tiger's eyes found before the room was lost count again.
					if (isTigersEyeArray[index] && !isMineArray[index])
					{
						releasePhaseController.UpdateTigersEye(releasePhaseController.playerPId, panelArray[x, y].transform);
					}
				}
				else if (isFlagArray[index] && panel != null)
				{
					panel.NoEffectedChangePanel(PanelState.FlagOn, 0);
				}
			}
		}
		if (openMineCount > 0)
		{
			releasePhaseController.UpdateEnemyGauge(openMineCount);
		}
		releasePhaseController.InitState = ReleasePhaseController.releasePhaseInitState.done;
	}

	/// <summary>
	/// パネルのゲームオブジェクト生成（全員）
	/// </summary>
	private void CreatePanelObjects()
	{
		if (panelPrefab == null)
		{
			Debug.LogError("ReleasePhasePhoton::CreatePanelObjects() panelPrefab is not set");
		}

		panelArray = new GameObject[ARRAY_X, ARRAY_Y];
		float centerX = (ARRAY_X - 1) * 0.5f;
		float centerY = (ARRAY_Y - 1) * 0.5f;
		for (int y = 1; y <= PANEL_NUM_Y; y++)
		{
			for (int x = 1; x <= PANEL_NUM_X; x++)
			{
				GameObject panelObj;
				if (panelPrefab != null)
				{
					panelObj = (GameObject)Instantiate(panelPrefab, transform);
				}
				else
				{
					panelObj = new GameObject();
					panelObj.transform.SetParent(transform, false);
				}
				panelObj.name = "MineSweeperPanel_" + x + "_" + y;
				// The board lies flat: x runs to the right and y runs away from the top row.
				panelObj.transform.localPosition = new Vector3((x - centerX) * panelSpace, 0f, (centerY - y) * panelSpace);

				MineSweeperPanel panel = panelObj.GetComponent<MineSweeperPanel>();
				if (panel != null)
				{
					panel.SetPos(x, y);
				}
				panelArray[x, y] = panelObj;
			}
		}
	}

	/// <summary>
	/// 地雷・虎目石・アイテムをランダムに配置する（マスター）
	/// </summary>
	private void MakeLayout(int mineCount, int tigersEyeCount, int itemCount)
	{
		Debug.Log("ReleasePhasePhoton::MakeLayout() mine:" + mineCount + " tigersEye:" + tigersEyeCount + " item:" + itemCount);
		ClearLayout();

		List<int> cells = new List<int>();
		for (int y = 1; y <= PANEL_NUM_Y; y++)
		{
			for (int x = 1; x <= PANEL_NUM_X; x++)
			{
				cells.Add(Index(x, y));
			}
		}
		for (int i = cells.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int work = cells[i];
			cells[i] = cells[j];
			cells[j] = work;
		}

		// Mines first, then tiger's eyes and items on the cells left; each count is cut to the
		// cells there are.
		int next = 0;
		for (int i = 0; i < mineCount && next < cells.Count; i++)
		{
			isMineArray[cells[next++]] = true;
		}
		for (int i = 0; i < tigersEyeCount && next < cells.Count; i++)
		{
			isTigersEyeArray[cells[next++]] = true;
		}
		for (int i = 0; i < itemCount && next < cells.Count; i++)
		{
			isItemArray[cells[next++]] = true;
		}
		CalcMineNumbers();
		layoutMade = true;
	}

	/// <summary>
	/// 各パネルの周り８マスの地雷の数
	/// </summary>
	private void CalcMineNumbers()
	{
		for (int y = 1; y <= PANEL_NUM_Y; y++)
		{
			for (int x = 1; x <= PANEL_NUM_X; x++)
			{
				int count = 0;
				for (int dy = -1; dy <= 1; dy++)
				{
					for (int dx = -1; dx <= 1; dx++)
					{
						if ((dx != 0 || dy != 0) && isMineArray[Index(x + dx, y + dy)])
						{
							count++;
						}
					}
				}
				mineNumArray[Index(x, y)] = count;
			}
		}
	}

	private void ClearBoard()
	{
		isOpenArray = new bool[ARRAY_SIZE];
		isFlagArray = new bool[ARRAY_SIZE];
		openMineCount = 0;
		ClearLayout();
	}

	private void ClearLayout()
	{
		isMineArray = new bool[ARRAY_SIZE];
		isTigersEyeArray = new bool[ARRAY_SIZE];
		isItemArray = new bool[ARRAY_SIZE];
		mineNumArray = new int[ARRAY_SIZE];
		layoutMade = false;
	}

	private MineSweeperPanel GetPanel(int x, int y)
	{
		if (panelArray == null || panelArray[x, y] == null)
		{
			return null;
		}
		return panelArray[x, y].GetComponent<MineSweeperPanel>();
	}

	private static bool IsInside(int x, int y)
	{
		return 1 <= x && x <= PANEL_NUM_X && 1 <= y && y <= PANEL_NUM_Y;
	}

	private static int Index(int x, int y)
	{
		return y * ARRAY_X + x;
	}
}
