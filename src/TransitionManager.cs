using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A persistent singleton that runs at most one screen or popup change at a time and blocks button
/// input while it does.
/// </summary>
public class TransitionManager : SingletonMonoBehaviour<TransitionManager>
{
	/// <summary>
	/// True from Prepare until Finish. While it is set, new requests are ignored.
	/// </summary>
	public bool IsTransitioning {
		get { 
			return this.isTransitioning;
		}
	}

	/// <summary>
	/// Extra seconds waited after a close animation before the next step.
	/// </summary>
	[SerializeField]
	private float transitionOffsetTime;
	/// <summary>
	/// Extra seconds waited after an open animation before input is unblocked.
	/// </summary>
	[SerializeField]
	private float operationOffsetTime;
	/// <summary>
	/// Passed as the Animation speed. Closing uses its negative to play backward.
	/// </summary>
	[SerializeField]
	private float animationSpeed = 1;

	// パネルの親
	private Transform root;
	// サブパネルの親
	private Transform Subroot;
	// ボタンのブロック
	private ButtonBlocker buttonBlocker;

	// 遷移中の状態管理フラグ
	private bool isTransitioning;
	// 現在の遷移モード
	private TransitionMode currentTransitionMode;

	//閉じたことの通知
	private bool closeNotification;

	/// <summary>
	/// Set true after a popup is destroyed and reset only by OpenPopup. Callers can poll it and
	/// clear it themselves.
	/// </summary>
	public bool CloseNotification {
		get {
			return closeNotification;
		}
		set {
			closeNotification = value;
		}
	}

	// パネルのロード用
	private PanelLoader panelLoader = new PanelLoader ();
	// パネルの更新用
	private PanelUpdater panelUpdater = new PanelUpdater ();
	// パネルのアニメーション用
	private PanelAnimator panelAnimator = new PanelAnimator ();

	// 開くパネルのリスト
	private List<GameObject> openPanelList = new List<GameObject> ();
	// 次に開くパネルのリスト
	private List<GameObject> nextPanelList = new List<GameObject>();
	// 閉じるパネルのリスト
	private List<GameObject> closePanelList = new List<GameObject> ();
	// 現在表示しているパネル
	private List<GameObject> currentPanelList = new List<GameObject> ();
	// 読み込み完了済みのパネル
	private List<GameObject> loadedPanelList = new List<GameObject> ();
	// 読み込みが必要なパスリスト
	private List<string> needLoadPathList = new List<string>();

	/// <summary>
	/// 生成時処理
	/// </summary>
	private void Awake ()
	{
		// インスタンスが自身でない場合は破棄する
		if (this != SingletonMonoBehaviour<TransitionManager>.Instance) {
			// A duplicate instance from a reloaded scene destroys itself, so only one manager
			// keeps the panel lists.
			Destroy (this.gameObject);
			// Stops the duplicate from subscribing to sceneLoaded.
			return;
		}
		// シーンをまたいで保持する
		DontDestroyOnLoad (this.gameObject);
		// シーン読み込み時のコールバックを登録
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void Reset(){
		//コルーチンを止めて
		this.StopAllCoroutines();
		//フラグを解除
		this.isTransitioning=false;
        //ボタンブロックの強制解除
        this.ButtonBlock(false);
	}

	/// <summary>
	/// シーン読み込まれた時のコールバック
	/// </summary>
	/// <param name="scename">Scene.</param>
	/// <param name="SceneMode">Scene mode.</param>
	private void OnSceneLoaded (Scene scename, LoadSceneMode SceneMode)
	{
		// PanelRootのパネルの取り出し
		var panelRoot = GameObject.FindWithTag ("PanelRoot");
		// PanelRootが存在するとき
		if (panelRoot != null) {
			// PanelRootをrootにセットしておく
			root = panelRoot.GetComponent<Transform> ();
		}


		// SubPanelRootのパネルの取り出し
		var subPanelRoot = GameObject.FindWithTag ("SubPanelRoot");
		// SubPanelRootが存在するとき
		if (subPanelRoot != null) {
			// SubPanelRootをSubrootにセットしておく
			Subroot = subPanelRoot.GetComponent<Transform> ();
		}

		// ボタンブロックを取り出し
		var blocker = GameObject.FindWithTag ("ButtonBlocker");
		// The roots and blocker are found again in each new scene. When a tag is absent the old
		// reference is kept, and it may have been destroyed.
		if (blocker != null) {
			buttonBlocker = blocker.GetComponent<ButtonBlocker> ();
		}
	}

	/// <summary>
	/// 共通ポップアップを開く
	/// </summary>
	/// <param name="popupPath">Popup path.</param>
	public void OpenCommonPopup( string popupPath, GameObject obj, int popupNum){
		// 処理前の準備
		if (!this.Prepare ()) {
			// Input is already blocked by the running transition, so the call is dropped without
			// queuing.
			return;
		}

		// モード指定
		currentTransitionMode = TransitionMode.OpenPopup;
		// Does not reset closeNotification.
		OpenCommonPopupProc (popupPath, delegate {
			StartCoroutine (ContinueOpenPopup ());
		}, new Action(Failed), obj, popupNum);
	}

    /// <summary>
    /// ポップアップを開く
    /// </summary>
    /// <param name="path">Path.</param>
    public void OpenPopup (string path, GameObject obj)
	{
		// 処理前の準備
		if (!this.Prepare ()) {
			// A repeated tap while a change is running is dropped here.
			return;
		}
		// モード指定
		currentTransitionMode = TransitionMode.OpenPopup;
		// 閉じる通知フラグ初期化
		closeNotification = false;
		// The animation starts only after every loaded panel reports success. The popup goes to
		// sibling index 100 so it draws above panels loaded at 0.
		OpenPopupProc (path, delegate {
			// ポップアップを開く
			StartCoroutine (ContinueOpenPopup ());
		}, new Action(Failed),obj);
	}

    /// <summary>
    /// ポップアップを遷移させるクリックイベント
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="closePopup">Close popup.</param>
    public void TransitionPopup (string path, GameObject closePopup,GameObject obj)
	{
		// 処理前の準備
		if (!this.Prepare ()) {
			// A repeated tap while a change is running is dropped here.
			return;
		}
		// モードの指定
		currentTransitionMode = TransitionMode.TransitionPopup;
		// ポップアップのロード
		OpenPopupProc (path, delegate {
			// ポップアップを遷移
			StartCoroutine (ContinueTransitionPopup (closePopup));
		}, new Action(Failed),obj);
	}

    /// <summary>
    /// ポップアップを閉じて指定パネルに遷移する処理
    /// </summary>
    /// <param name="pathList">Path list.</param>
    public void ClosePopupAndTransition (List<string> pathList, GameObject closePopup, GameObject obj)
	{
		// 処理前の準備
		if (!this.Prepare ()) {
			// A repeated tap while a change is running is dropped here.
			return;
		}
		// モードの指定
		currentTransitionMode = TransitionMode.ClosePopupAndTransition;
		// 遷移へ続く
		_StartTransition (pathList, delegate {
			// The new panels are loaded and updated first. Only after that is the popup closed and
			// the screen swapped.
			StartCoroutine (ContinueClosePopupAndTransition (closePopup));
		}, new Action(Failed),obj);
	}

    /// <summary>
    /// ポップアップを閉じるクリックイベント
    /// </summary>
    public void ClosePopup (GameObject closePopup)
	{
		// 処理前の準備
		if (!this.Prepare ()) {
			// Finish runs when the close ends, because finish is passed as true.
			return;
		}
		// ポップアップを閉じる
		StartCoroutine (_ClosePopup (closePopup, true));
	}
	/// <summary>
	/// 指定パネルに遷移する
	/// </summary>
	public void StartTransition (List<string> pathList, GameObject obj)
	{
		// 遷移処理前準備
		if (!this.Prepare ()) {
			// A repeated tap while a change is running is dropped here.
			return;
		}
		// モードの指定
		currentTransitionMode = TransitionMode.Transition;
		// 開くパネルを新しくロード
		_StartTransition (pathList, delegate {
			// ContinueTransition closes the current panels, opens the new ones, and then unblocks
			// input.
			StartCoroutine (ContinueTransition ());
		}, new Action(Failed),obj);
	}
	/// <summary>
	/// パネルの遷移
	/// </summary>
	/// <param name="pathList">Path list.</param>
	private void _StartTransition(List<string> pathList, Action succeeded, Action failed, GameObject obj){
		// 初期化
		needLoadPathList.Clear();
		// Paths that already name a current panel reuse that panel instead of loading a copy.
		// Names must be unique per path for this to work.
		loadedPanelList.Clear();
		// リストの数だけ回す
		for (int i = 0; i < pathList.Count; i++) {
			// パスの取り出し
			string path = pathList [i];
			// すでにロードされているかの確認
			GameObject panel = panelLoader.CheckExist (currentPanelList, path);
			// もしパネルが存在したら
			if (panel != null) {
				// ロード済みリストに加える
				loadedPanelList.Add (panel);
			} else {
				// 一から読み込みが必要ということにする
				needLoadPathList.Add (path);
			}
		}

		// もし読み込みが必要なパスが存在しなければ
		if (needLoadPathList.Count == 0) {
			// 新たに開くパネルはなし
			openPanelList.Clear ();
			// 続きの処理へ
			succeeded ();
		} else {

			// 更新開始
			openPanelList.Clear ();
			// パネルのロード
			openPanelList = panelLoader.LoadPanels (needLoadPathList, this.root, this.Subroot, 0);
			// パネルの更新
			panelUpdater.UpdatePanels (openPanelList, succeeded, failed,obj);
		}
	}

	/// <summary>
	/// 処理実行前の準備
	/// </summary>
	private bool Prepare(){
		// コルーチン処理中だった場合は
		if (isTransitioning == true) {
			// 終了
			return false;
		}
		// コルーチン処理中フラグを立てる
		isTransitioning = true;
		// ボタンブロックをアクティブに
		this.ButtonBlock (true);
		// 実行成功
		return true;
	}

	/// <summary>
	/// 処理を実行成功したときのための処理
	/// </summary>
	private void Finish(){
		// コルーチン処理中フラグを下す
		isTransitioning = false;
		// ボタンブロックを非アクティブに
		this.ButtonBlock (false);
	}

	/// <summary>
	/// The failed argument is ignored; the manager's own Failed is always used. Loading at sibling
	/// 100 puts the popup in front of screen panels loaded at 0.
	/// </summary>
	private void OpenCommonPopupProc(string popupPath,Action succeeded, Action failed, GameObject obj, int popupNum)
	{
		// 開くパネル初期化
		openPanelList.Clear ();

		// ポップアップのロード
		var popup = panelLoader.LoadPanel (popupPath, this.root, this.Subroot, 100);

		// ポップアップロードに失敗したとき
		if (popup == null) {
			// 終了
			Finish ();
			// A load that fails on the name check releases the transition lock without any
			// animation.
			return;
		}
		// 開くパネルに加える
		openPanelList.Add (popup);

		// 処理開始
		panelUpdater.UpdateCommonPanel (openPanelList[0], succeeded, new Action(Failed),obj, popupNum);
	}

	/// <summary>
	/// ポップアップを開く処理を含むとき
	/// </summary>
	/// <param name="path">Path.</param>
	private void OpenPopupProc(string path, Action succeeded, Action failed,GameObject obj){
		// 開くパネル初期化
		openPanelList.Clear ();
		// ポップアップのロード
		var popup = panelLoader.LoadPanel (path, this.root, this.Subroot, 100);

		// ポップアップロードに失敗したとき
		if (popup == null) {
			// 終了
			Finish ();
			// Releases the lock; no callback runs.
			return;
		}
		// 開くパネルに加えて
		openPanelList.Add (popup);

		// 処理開始
		panelUpdater.UpdatePanel (openPanelList[0], succeeded, new Action(Failed),obj);
	}
	/// <summary>
	/// ポップアップが開き始めてから
	/// </summary>
	/// <returns>The start popup.</returns>
	private IEnumerator ContinueOpenPopup(){
		// ポップアップを表示する
		float time = panelAnimator.PanelAnimation (openPanelList, animationSpeed, true);
		// 一定時間待つ
		yield return new WaitForSeconds (time+operationOffsetTime);
		// 処理成功
		Finish ();
	}

	/// <summary>
	/// ポップアップの遷移が次に進む前に
	/// </summary>
	private IEnumerator ContinueTransitionPopup(GameObject closePopup){
		// コルーチン、ポップアップを閉じる
		yield return StartCoroutine (this._ClosePopup(closePopup,false));
		// ポップアップを開く
		StartCoroutine(ContinueOpenPopup());
	}
	/// <summary>
	/// ポップアップを閉じるのが始まってから
	/// </summary>
	/// <returns>The close popup.</returns>
	private IEnumerator _ClosePopup(GameObject closePopup , bool finish){
		// 閉じるパネル初期化
		closePanelList.Clear ();
		// 閉じるパネルに加える
		closePanelList.Add (closePopup);
		// アニメーションの取得
		float time = panelAnimator.PanelAnimation (closePanelList, animationSpeed, false);
		// 一定時間待つ
		yield return new WaitForSeconds (time+transitionOffsetTime);
		// ポップアップを破棄
		panelLoader.DeletePanels (closePanelList);
		//閉じたことをここで通知
        closeNotification = true;
        // 処理成功
        if (finish) {
			// Chained callers pass false so the lock stays held until their own follow-up step
			// finishes.
			Finish ();
		}
	}
	/// <summary>
	/// ポップアップを閉じて遷移するとき
	/// </summary>
	private IEnumerator ContinueClosePopupAndTransition(GameObject closePopup){
		// コルーチン、ポップアップを閉じる
		yield return StartCoroutine (this._ClosePopup(closePopup,false));
		// 遷移へ続く
		StartCoroutine (ContinueTransition ());
	}

	/// <summary>
	/// 遷移が次に進む前に
	/// </summary>
	private IEnumerator ContinueTransition(){
		// 前回失敗時にロードしたパネルを破棄する
		if( nextPanelList.Count>0){
			//nextpanelに入っていたら
			panelLoader.DeletePanels (nextPanelList);
			//next初期化
			nextPanelList.Clear();

		}

		// 閉じるパネルに現在のパネルのリストを加える
		if (currentPanelList != null || currentPanelList.Count == 0) {
			// The condition is true whenever the list is not null, so every current panel is
			// queued to close before reused ones are removed below.
			closePanelList = new List<GameObject> (currentPanelList);
		} else {
			//閉じるパネルリストを初期化
			closePanelList = new List<GameObject> ();
		}

		// 開くパネルが存在するとき
		if (openPanelList != null || openPanelList.Count == 0) {
			// 新たに開くパネルを、現在表示しているパネルに加える
			currentPanelList = new List<GameObject> (openPanelList);
		} else {
			//現在のパネルリストを初期化
			currentPanelList.Clear ();
		}

		// ロードしたパネルの数だけ回す
		for (int i = 0; i < loadedPanelList.Count; i++) {
			// パネルを抜き出す
			var panel = loadedPanelList [i];
			// 閉じるパネルから、今回ロードしたパネルを削除する
			closePanelList.Remove (panel);
			// 現在のパネルリストに、今回ロードしたパネルを加える
			currentPanelList.Add (panel);
		}

		// アニメーションの時間
		float time;
		// 閉じるパネルが存在するとき
		if (closePanelList.Count >= 1) {
			// アニメーションの取得
			time = panelAnimator.PanelAnimation (closePanelList, animationSpeed, false);

			// パネルが閉じるアニメーション開始
			yield return new WaitForSeconds (time + transitionOffsetTime);
		}

		// アニメーションの取得
		time = panelAnimator.PanelAnimation (openPanelList, animationSpeed, true);

		// パネルが開くアニメーション開始
		yield return new WaitForSeconds (time + operationOffsetTime);


		// 閉じるパネルを破棄
		panelLoader.DeletePanels (closePanelList);

		// 処理終了
		Finish ();
	}

	/// <summary>
	/// 処理失敗時に最後にする処理
	/// </summary>
	private void Failed ()
	{
		// 遷移は続く
		if (currentTransitionMode == TransitionMode.Transition || currentTransitionMode == TransitionMode.ClosePopupAndTransition) {
			// After a failed screen transition, the loaded panels are kept and destroyed by
			// the next ContinueTransition.
			nextPanelList = new List<GameObject> (openPanelList);
		}
		// The lock is released even on failure, so the user can retry.
		Finish ();
	}

	/// <summary>
	/// ボタンブロック処理
	/// </summary>
	private void ButtonBlock (bool active)
	{
		// ボタンブロックがnullの場合
		if (buttonBlocker == null) {
			// 終了
			return;
		}
		// ボタンブロックのアクティブ状態を変更
		buttonBlocker.ButtonBlock (active);
	}
}
